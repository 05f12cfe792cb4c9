/*
 * Records queued and uploaded by AnalyticsManager, which sends every public instance field,
 * inherited ones included, so each new public field is uploaded too.
 */
using UnityEngine;
using System;

namespace PELTARO{
	[Serializable]
	public class PELTARO_LoggerBase
	{
		public string userId;
		public string version;
		public string deviceType;
		public float fps;
		public DateTime timeStamp;
		
		public PELTARO_LoggerBase ()
		{
		}
	}
	
	[Serializable]
	public class PELTARO_Logger : PELTARO_LoggerBase
	{
		
		public string content;
		public PELTARO_Logger ()
		{
		}
	}
}
