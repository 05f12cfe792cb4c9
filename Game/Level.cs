using System;
using System.Linq;
using UnityEngine;

public enum GameMode
{
	Story,
	Endless,
	Daily,
	Tutorial
}

/// <summary>
/// An item a story level gives.
/// </summary>
[Serializable]
public class LevelReward
{
	public string itemID;
}

/// <summary>
/// One of a level's missions, and the base of the daily missions. type names the MissionManager
/// hook that decides it (FinishLevel, FinishLevelHealthPercentLeft, ShipLevel, NewCat, CatsLevel,
/// NotUseWeapon, LessEnemyCrash, EnemyRun, NoFireCanon, NoCatDie, SpecificCat, SpecificShip);
/// value is its threshold or target.
/// </summary>
[Serializable]
public class Mission
{
	public string type;
	public int value;
	public string description;
	public bool clear;

	public virtual bool IsClear()
	{
		return clear;
	}

	public virtual void SetClear(bool _clear)
	{
		clear = _clear;
	}
}

[Serializable]
public class Level
{
	public string name;
	public GameMode mode;
	public int background;
	public int dayTime;
	public Mission[] missionList = new Mission[0];
	public LevelReward[] rewards = new LevelReward[0];
	/// <summary>A fixed ship for the level as JSON {"shipID":level}; empty means the player's ship.</summary>
	public string shipInfo = string.Empty;
	/// <summary>Fixed cats as JSON {"WeaponType name":level}; empty means the player's team.</summary>
	public string catInfo = string.Empty;

	public virtual string GetShipInfo()
	{
		return shipInfo;
	}

	public virtual string GetCatInfo()
	{
		return catInfo;
	}

	public virtual int GetMissionCompleteNum()
	{
		return missionList.Count(m => m.IsClear());
	}

	public virtual UnityEngine.Object GetPreview()
	{
		return Database.Instance().levelPreviews[background];
	}
}
