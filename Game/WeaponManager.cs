using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class WeaponManager : MonoBehaviour
{
	[NonSerialized]
	private static WeaponManager instance;

	/// <summary>Indexed by (int)WeaponType.</summary>
	public Weapon[] weapons;
	/// <summary>The cats taken into the current run.</summary>
	public List<WeaponType> equippedWeapons = new List<WeaponType>();
	/// <summary>Set when a game finishes; Database.UpdateCatsMood then lowers the team's mood.</summary>
	public bool catsMoodOn;

	public static WeaponManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(WeaponManager)) as WeaponManager;
		return instance;
	}

	/// <summary>
	/// Reads Weapons.json unless Database.Awake already set the saved weapons.
	/// </summary>
	public virtual void Awake()
	{
		if(weapons == null)
			weapons = Database.LoadTable<Weapon[]>("Weapons");
	}

	public virtual ItemState GetState(WeaponType _type)
	{
		return weapons[(int)_type].itemState;
	}

	/// <summary>
	/// The number of cats owned.
	/// </summary>
	public virtual int GetCatCount()
	{
		return weapons.Count(w => w.itemState == ItemState.Bought);
	}

	public virtual bool CheckNew()
	{
		return weapons.Any(w => w.newGet == 1);
	}

	/// <summary>
	/// Counts the run in the player's play times.
	/// </summary>
	public virtual void GameStart()
	{
		Database.Instance().player.playTimes++;
	}

	public virtual void GameOver()
	{
		equippedWeapons.Clear();
	}
}
