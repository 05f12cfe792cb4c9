using System;

/// <summary>
/// The cats that depart together; WeaponType.None marks an empty slot.
/// </summary>
[Serializable]
public class CatTeam
{
	public WeaponType[] weapons;
}
