using System;
using System.Collections;
using UnityEngine;

public enum ERewardType
{
	Coins,
	Fish,
	Item,
	Stamina
}

public enum ShipSkillType
{
	None,
	Boost,
	Shield,
	Fossil,
	Blueprint
}

/// <summary>
/// One day's login reward; item and itemInfo matter only for Item rewards.
/// </summary>
[Serializable]
public class CReward
{
	public ERewardType rewardType;
	public int amount;
	public ShipSkillType item;
	public ItemInfo itemInfo;
}

/// <summary>
/// The login reward: one reward a day, following LoginRewards.json day by day while the player
/// comes back on consecutive days.
/// </summary>
[Serializable]
public class DailyRewardManager : MonoBehaviour
{
	[NonSerialized]
	private static DailyRewardManager instance;

	/// <summary>0-based day of the login streak (shown plus one).</summary>
	public int currentRewardLevel;
	/// <summary>Server date of the last reward.</summary>
	public DateTime lastRewardDate;
	private CReward[] rewards;

	public static DailyRewardManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(DailyRewardManager)) as DailyRewardManager;
		return instance;
	}

	public virtual void Awake()
	{
		rewards = Database.LoadTable<CReward[]>("LoginRewards");
	}

	public virtual CReward GetRewardInfo()
	{
		return rewards[currentRewardLevel];
	}

	/// <summary>
	/// By the device clock, a day has begun since the last reward.
	/// </summary>
	public virtual bool LocalCheckDailyReward()
	{
		return DateTime.Now.Date > lastRewardDate;
	}

	public virtual void RequestDateTime()
	{
		StartCoroutine(CheckDate());
	}

	/// <summary>
	/// On a new server day the streak goes on (or starts again at day 1 after a missed day), the
	/// panel shows the day and its reward is granted. Without a server date nothing happens.
	/// </summary>
	private IEnumerator CheckDate()
	{
		ParseInstance pi = new ParseClass("/functions/GetDateTime").RunCloudCode(new Hashtable(), null);
		while(!pi.isDone)
			yield return null;
		if(pi.error != null)
			yield break;
		DateTime today = DateTime.Parse(pi.json["result"] as string).Date;
		if(today > lastRewardDate)
		{
			currentRewardLevel = lastRewardDate == today.AddDays(-1) ? (currentRewardLevel + 1) % rewards.Length : 0;
			lastRewardDate = today;
			MenuSystem.Instance().dailyRewardPanel.ShowMenu();
			MenuSystem.Instance().dailyRewardPanel.GetReward();
		}
	}
}
