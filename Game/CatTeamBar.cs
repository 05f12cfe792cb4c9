using System;
using UnityEngine;

/// <summary>
/// The team's cats, one per slot (an empty slot shows nothing), and whether the team is locked.
/// While it is not, a tap on a slot puts the next cat the player owns that no other slot holds
/// into it.
/// </summary>
[Serializable]
public class CatTeamBar : MonoBehaviour
{
	public exSpriteFont[] catTexts;
	public CustomButton[] slotBtns;
	public GameObject lockMark;
	private bool locked;

	public virtual void Start()
	{
		for(int i = 0; i < slotBtns.Length; i++)
		{
			int slot = i;
			slotBtns[i].releaseFunc = () => NextCat(slot);
		}
	}

	public virtual void UpdateTeam(CatTeam _team)
	{
		for(int i = 0; i < catTexts.Length; i++)
		{
			bool hasCat = i < _team.weapons.Length && _team.weapons[i] != WeaponType.None;
			catTexts[i].text = hasCat ? Language.Get(_team.weapons[i].ToString(), "Cats") : string.Empty;
		}
	}

	public virtual void SetLock(bool _lock)
	{
		locked = _lock;
		lockMark.SetActive(_lock);
	}

	/// <summary>
	/// The cats are tried in WeaponType order after the slot's own, wrapping round; MachineGun and
	/// RepairRobot are no player's cats. With none free the slot keeps its cat.
	/// </summary>
	private void NextCat(int _slot)
	{
		CatTeam team = Database.Instance().GetCurTeam();
		if(locked || _slot >= team.weapons.Length)
			return;
		Weapon[] weapons = WeaponManager.Instance().weapons;
		int cats = (int)WeaponType.MachineGun;
		for(int step = 1; step <= cats; step++)
		{
			WeaponType type = (WeaponType)(((int)team.weapons[_slot] + step + cats) % cats);
			if(weapons[(int)type].itemState == ItemState.Bought && Array.IndexOf(team.weapons, type) < 0)
			{
				team.weapons[_slot] = type;
				break;
			}
		}
		Database.Instance().Save();
		UpdateTeam(team);
	}
}
