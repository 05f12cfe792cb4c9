using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's profile beyond the game data: the discount packs held (their end times, saved by
/// Database.Save) and the saving of seen enemies and of the profile after each game.
/// </summary>
[Serializable]
public class ProfileManager : MonoBehaviour
{
	[NonSerialized]
	private static ProfileManager instance;

	public List<DateTime> discounts = new List<DateTime>();

	private Action discountCheckDone;

	public static ProfileManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
		return instance;
	}

	public virtual void setDiscountCheckDoneCallback(Action _func)
	{
		discountCheckDone = _func;
	}

	/// <summary>
	/// Drops the discounts that have ended, then calls the registered callback.
	/// </summary>
	public virtual void CheckSavedDiscount()
	{
		discounts.RemoveAll(d => d <= DateTime.Now);
		discountCheckDone();
	}

	public virtual int getDiscountCount()
	{
		return discounts.Count;
	}

	public virtual DateTime getDiscountEndTimeByIndex(int _index)
	{
		return discounts[_index];
	}

	public virtual void SaveEnemyStatus()
	{
		Database.Instance().Save();
	}

	public virtual void LaunchSyncTask()
	{
		Database.Instance().Save();
	}
}
