using UnityEngine;
using System;

/// <summary>
/// Debug output: Log prints only while IsOn. LogError always prints and raises
/// DebugShowMessageEvent, which MessageManager shows to the player.
/// </summary>
public class DebugMgr : MonoBehaviour
{
	public static bool IsOn;
	private static DebugMgr instance;
	
	public event Action<string> DebugShowMessageEvent;
	
	public static DebugMgr Instance
	{
		get
		{
			if(instance == null)
				instance = FindObjectOfType(typeof(DebugMgr)) as DebugMgr;
			return instance;
		}
	}
	
	public static void Log(string _message)
	{
		if(IsOn)
			Debug.Log(_message);
	}
	
	public static void LogError(string _message)
	{
		Debug.LogError(_message);
		if(Instance != null && Instance.DebugShowMessageEvent != null)
			Instance.DebugShowMessageEvent(_message);
	}
}
