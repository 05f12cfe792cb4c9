using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Tells the loading screen when the game's configuration is loaded, asks the server's date for
/// the daily missions and opens the daily level.
/// </summary>
[Serializable]
public class ConfigHelper : MonoBehaviour
{
	[NonSerialized]
	private static ConfigHelper instance;
	
	// PlayerPrefs key of the date (yyyy-MM-dd) the daily missions were last reset on.
	private const string DAILY_MISSION_DATE = "DailyMissionDate";
	
	public bool loaded;
	public bool checkDateTimeDone;
	public bool canResetDailyMission;
	
	public static ConfigHelper Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(ConfigHelper)) as ConfigHelper;
		return instance;
	}
	
	/// <summary>
	/// Every table is read in its holder's Awake, so by Start the configuration is loaded.
	/// </summary>
	public virtual void Start()
	{
		loaded = true;
	}
	
	/// <summary>
	/// Asks the server's date; on a new day since the last reset the daily missions may reset, and
	/// that day is saved so they reset once a day. Without an answer nothing resets.
	/// checkDateTimeDone is set either way.
	/// </summary>
	public virtual IEnumerator DoRequestDateTime()
	{
		ParseInstance pi = new ParseClass("/functions/GetDateTime").RunCloudCode(new Hashtable(), null);
		while(!pi.isDone)
			yield return null;
		canResetDailyMission = false;
		if(pi.error == null)
		{
			string today = DateTime.Parse(pi.json["result"] as string).ToString("yyyy-MM-dd");
			if(PlayerPrefs.GetString(DAILY_MISSION_DATE, "") != today)
			{
				canResetDailyMission = true;
				PlayerPrefs.SetString(DAILY_MISSION_DATE, today);
			}
		}
		checkDateTimeDone = true;
	}
	
	/// <summary>
	/// Opens the ready panel on the daily level.
	/// </summary>
	public virtual void CallRequestDailyLevel()
	{
		foreach(Level level in EnemyManager.Instance().levels)
		{
			if(level.mode == GameMode.Daily)
			{
				MenuSystem.Instance().readyPanel.SetLevel(level);
				MenuSystem.Instance().readyPanel.ShowMenu();
				return;
			}
		}
	}
}
