using System;
using UnityEngine;

/// <summary>
/// The price of the next ship level; 0 means that currency is not charged.
/// </summary>
[Serializable]
public class LevelupCost
{
	public int coins;
	public int fish;
	public int blueprint;
}

[Serializable]
public class ShipData
{
	public int id;
	public string name;
	/// <summary>Cats the ship needs to depart.</summary>
	public int cats;
	public ItemState itemState;
	/// <summary>0-based, shown plus one.</summary>
	public int level;
	public int useTimes;
	/// <summary>Max HP and armor at level 0, and what each level adds.</summary>
	public float hp;
	public float hpPerLevel;
	public float armor;
	public float armorPerLevel;
	/// <summary>costs[i] takes the ship from level i to i + 1, so its length is the max level.</summary>
	public LevelupCost[] costs;

	public virtual int GetLevel()
	{
		return level;
	}

	public virtual int GetMaxLevel()
	{
		return costs.Length;
	}

	public virtual LevelupCost GetLevelupCost()
	{
		return costs[level];
	}

	public virtual void Levelup()
	{
		level++;
	}

	public virtual void LevelupMax()
	{
		level = GetMaxLevel();
	}

	public virtual float GetHP(int _level)
	{
		return hp + hpPerLevel * _level;
	}

	public virtual float GetArmor(int _level)
	{
		return armor + armorPerLevel * _level;
	}

	public virtual void AddUseTimes()
	{
		useTimes++;
	}

	public virtual UnityEngine.Object GetPreview()
	{
		return Database.Instance().shipPreviews[id - ShipBoard.FIRST_SHIP_ID];
	}
}
