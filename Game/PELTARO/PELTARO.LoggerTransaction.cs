using System;

namespace PELTARO{
	/// <summary>
	/// A purchase record; paygrid is the time from opening the purchase screen to the purchase
	/// success.
	/// </summary>
	[Serializable]
	public class PELTARO_LoggerTransaction : PELTARO_Logger
	{
		public float paygrid;
		public PELTARO_LoggerTransaction ()
		{
		}
	}
}
