using System;

/// <summary>
/// The 15 cats (0-14), each value its index in WeaponManager.weapons, then the tutorial's
/// MachineGun and RepairRobot, which are no player's cats. None marks an empty team slot.
/// </summary>
public enum WeaponType
{
	None = -1,
	Tabby,
	Calico,
	Siamese,
	Crown,
	Persian,
	Sphynx,
	Bengal,
	Ragdoll,
	Manx,
	Shorthair,
	MaineCoon,
	Bombay,
	Birman,
	Korat,
	Havana,
	MachineGun,
	RepairRobot
}

[Serializable]
public class Weapon
{
	public WeaponType type;
	public ItemState itemState;
	public int level;
	public int maxLevel = 9;
	/// <summary>1 while the cat is newly obtained, cleared on its first departure.</summary>
	public int newGet;
	public int useTimes;
	/// <summary>0 to 1: lowered after games, raised by feeding.</summary>
	public float mood = 1f;

	public virtual int GetLevel()
	{
		return level;
	}

	public virtual void SetLevel(int _level)
	{
		level = _level;
	}

	public virtual void LevelupMax()
	{
		level = maxLevel;
	}

	public virtual void AddUseTimes()
	{
		useTimes++;
	}
}
