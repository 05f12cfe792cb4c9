using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// A daily mission (element of MissionConfig.configData): clear once it has been done value times
/// today. type names its check: FinishOnceEndlessLevel, GetCat or UpgradeShip.
/// </summary>
[Serializable]
public class MissionDetail : Mission
{
	public int times;
	public int activePoint;
}

[Serializable]
public class DailyMissionRewardItem
{
	public ItemData item;
	public int num;
}

/// <summary>
/// A reward chest: opens at ap activity points and gives itemID x num once a day.
/// </summary>
[Serializable]
public class DailyMissionRewardData
{
	public int ap;
	public string itemID;
	public int num;
	public bool clear;

	public virtual bool IsClear()
	{
		return clear;
	}

	public virtual void SetClear(bool _clear)
	{
		clear = _clear;
	}

	/// <summary>
	/// Adds the chest's items to the bag and returns them; the caller marks the chest and saves.
	/// </summary>
	public virtual DailyMissionRewardItem GetReward()
	{
		DailyMissionRewardItem reward = new DailyMissionRewardItem();
		reward.item = Database.Instance().GetItemData(itemID);
		reward.num = num;
		ItemManager.Instance().AddItemToBag(reward.item.item, num);
		return reward;
	}
}

[Serializable]
public class DailyMissionRewardConfig
{
	public DailyMissionRewardData[] configData;
}

/// <summary>
/// Daily mission progress; DailyMissionPanel only shows it.
/// </summary>
[Serializable]
public class DailyMissionManager : MonoBehaviour
{
	[NonSerialized]
	private static DailyMissionManager instance;

	public MissionDetail[] missionList;
	public DailyMissionRewardConfig dailyMissionRewardConfig;

	public static DailyMissionManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(DailyMissionManager)) as DailyMissionManager;
		return instance;
	}

	/// <summary>
	/// Reads the tables unless Database.Awake already set the saved missions and chests.
	/// </summary>
	public virtual void Awake()
	{
		if(missionList == null)
			missionList = Database.LoadTable<MissionConfig>("DailyMissions").configData;
		if(dailyMissionRewardConfig == null)
			dailyMissionRewardConfig = Database.LoadTable<DailyMissionRewardConfig>("DailyMissionRewards");
	}

	/// <summary>
	/// The activity points of the missions cleared today.
	/// </summary>
	public virtual int GetActionPoint()
	{
		return missionList.Where(m => m.IsClear()).Sum(m => m.activePoint);
	}

	public virtual void DailyMissionCheck_FinishOnceEndlessLevel()
	{
		Check("FinishOnceEndlessLevel");
	}

	public virtual void DailyMissionCheck_GetCat()
	{
		Check("GetCat");
	}

	public virtual void DailyMissionCheck_UpgradeShip()
	{
		Check("UpgradeShip");
	}

	private void Check(string _type)
	{
		foreach(MissionDetail mission in missionList)
		{
			if(mission.type == _type && !mission.IsClear())
			{
				mission.times++;
				mission.SetClear(mission.times >= mission.value);
			}
		}
		Database.Instance().Save();
	}
}
