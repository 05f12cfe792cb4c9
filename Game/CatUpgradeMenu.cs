using System;
using UnityEngine;

/// <summary>
/// The cat upgrade screen; UpgradeCatToMax grants a bought "cat to max".
/// </summary>
[Serializable]
public class CatUpgradeMenu : BasePanel
{
	public virtual void UpgradeCatToMax(WeaponType _weaponType)
	{
		WeaponManager.Instance().weapons[(int)_weaponType].LevelupMax();
		Database.Instance().Save();
	}
}
