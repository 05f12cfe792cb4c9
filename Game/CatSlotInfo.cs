/*
 * Pairs a revealed cat's weapon type with whether it was already owned.
 */
using System;

[Serializable]
public class CatSlotInfo
{
	public WeaponType weaponType;

	public bool isOwned;

	public CatSlotInfo(WeaponType _weaponType, bool _isOwned)
	{
		this.weaponType = _weaponType;
		this.isOwned = _isOwned;
	}
}
