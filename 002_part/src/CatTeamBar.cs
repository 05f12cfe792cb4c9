using System;
using UnityEngine;

/// <summary>
/// The team's cats, one per slot (an empty slot shows nothing), and whether the team is locked.
/// </summary>
[Serializable]
public class CatTeamBar : MonoBehaviour
{
	public exSpriteFont[] catTexts;
	public GameObject lockMark;

	public virtual void UpdateTeam(CatTeam _team)
	{
		for(int i = 0; i < catTexts.Length; i++)
		{
			bool cat = i < _team.weapons.Length && _team.weapons[i] != WeaponType.None;
			catTexts[i].text = cat ? Language.Get(_team.weapons[i].ToString(), "Cats") : string.Empty;
		}
	}

	public virtual void SetLock(bool _lock)
	{
		lockMark.SetActive(_lock);
	}
}
