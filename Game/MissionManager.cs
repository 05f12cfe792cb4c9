using UnityEngine;
using System.Collections;

/// <summary>
/// How many story levels must be cleared (MissionManager.curMissionIndex) to unlock a feature.
/// </summary>
public enum StoryUnlockKind
{
	Cats = 1,
	SlotCat = 3,
	Ships = 4,
	Item = 4
}

/// <summary>
/// The missions of the level being played. The Report/Init hooks record the run's facts; a
/// mission's type is the name of the hook that records its fact (Report/Init left off), and
/// CheckMissionFinished clears every mission of the level whose fact meets its value.
/// </summary>
[System.Serializable]
public class MissionManager : MonoBehaviour
{
	[System.NonSerialized]
	private static MissionManager instance;
	
	public Level curLevel;
	
	private bool running;
	private bool finished;
	private float healthPercentLeft;
	private int shipLevel;
	private int shipID;
	private bool newCat;
	private int catsLevel;
	private Hashtable team;
	private bool weaponUsed;
	private int enemyCrash;
	private int enemyRun;
	private int canonFired;
	private int catDie;
	
	public static MissionManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(MissionManager)) as MissionManager;
		return instance;
	}
	
	/// <summary>
	/// Story levels cleared so far (first mission clear); features unlock as it grows.
	/// </summary>
	public int curMissionIndex
	{
		get { return Database.Instance().GetPlayerLevel(); }
	}
	
	public virtual void LoadMission(Level _level)
	{
		curLevel = _level;
	}
	
	public virtual void OnGameStart()
	{
		running = true;
		finished = false;
		healthPercentLeft = 0;
	}
	
	/// <summary>
	/// The skill items bought for this run count for it only.
	/// </summary>
	public virtual void onGameEnd()
	{
		running = false;
		ItemManager.Instance().itemsUsedInLevel.Clear();
	}
	
	public virtual void ReportShipLevel()
	{
		shipLevel = GameManager.Instance().GetCurShipLevel();
	}
	
	public virtual void ReportSpecificShip()
	{
		shipID = GameManager.Instance().GetCurShipID();
	}
	
	/// <summary>
	/// A new cat is any cat besides the two every player starts with.
	/// </summary>
	public virtual void ReportNewCat()
	{
		newCat = false;
		foreach(DictionaryEntry pair in GameManager.Instance().catConfig)
			if((string)pair.Key != WeaponType.Calico.ToString() && (string)pair.Key != WeaponType.Persian.ToString())
				newCat = true;
	}
	
	/// <summary>
	/// The lowest level among the team's cats.
	/// </summary>
	public virtual void ReportCatsLevel()
	{
		catsLevel = int.MaxValue;
		foreach(DictionaryEntry pair in GameManager.Instance().catConfig)
			catsLevel = System.Math.Min(catsLevel, (int)pair.Value);
	}
	
	public virtual void ReportSpecificCat()
	{
		team = GameManager.Instance().catConfig;
	}
	
	/// <summary>
	/// The ship's weapons are the cannons and shields bought for this level.
	/// </summary>
	public virtual void ReportNotUseWeapon()
	{
		weaponUsed = ItemManager.Instance().itemsUsedInLevel.Count > 0;
	}
	
	public virtual void InitLessEnemyCrash()
	{
		enemyCrash = 0;
	}
	
	public virtual void InitEnemyRun()
	{
		enemyRun = 0;
	}
	
	public virtual void InitNoFireCanon()
	{
		canonFired = 0;
	}
	
	public virtual void InitNoCatDie()
	{
		catDie = 0;
	}
	
	public virtual void ReportFireCanon()
	{
		if(running)
			canonFired++;
	}
	
	public virtual void ReportFinishLevel()
	{
		finished = true;
		CheckMissionFinished();
	}
	
	public virtual void ReportFinishLevelHealthPercentLeft(float _percent)
	{
		healthPercentLeft = _percent * 100;
		CheckMissionFinished();
	}
	
	public virtual void CheckMissionFinished()
	{
		bool changed = false;
		foreach(Mission mission in EnemyManager.Instance().GetCurLevel().missionList)
		{
			if(!mission.IsClear() && IsMet(mission))
			{
				mission.SetClear(true);
				changed = true;
			}
		}
		if(changed)
			Database.Instance().Save();
	}
	
	private bool IsMet(Mission _mission)
	{
		switch(_mission.type)
		{
		case "FinishLevel": return finished;
		case "FinishLevelHealthPercentLeft": return finished && healthPercentLeft >= _mission.value;
		case "ShipLevel": return shipLevel >= _mission.value;
		case "SpecificShip": return shipID == _mission.value;
		case "NewCat": return newCat;
		case "CatsLevel": return catsLevel >= _mission.value;
		case "SpecificCat": return team.ContainsKey(((WeaponType)_mission.value).ToString());
		case "NotUseWeapon": return !weaponUsed;
		case "LessEnemyCrash": return enemyCrash <= _mission.value;
		case "EnemyRun": return enemyRun <= _mission.value;
		case "NoFireCanon": return canonFired == 0;
		case "NoCatDie": return catDie == 0;
		}
		return false;
	}
}
