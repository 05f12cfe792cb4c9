/*
 * Reads and spends the stamina held in the player's saved data. A departure is allowed while
 * stamina is infinite or above zero.
 */
using System;
using UnityEngine;

/// <summary>
/// Stamina: one point per departure, unless the player has infinite stamina.
/// </summary>
[Serializable]
public class StaminaManager : MonoBehaviour
{
	[NonSerialized]
	private static StaminaManager instance;

	public static StaminaManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(StaminaManager)) as StaminaManager;
		return instance;
	}

	public virtual int GetStamina()
	{
		return Database.Instance().player.stamina;
	}

	public virtual bool StaminaCheck()
	{
		return Database.Instance().player.infiniteStamina || GetStamina() > 0;
	}

	public virtual void DecreaseStamina()
	{
		// Spends one point and saves at once, so the spent point persists.
		Database.Instance().AddStamina(-1);
		Database.Instance().Save();
	}
}
