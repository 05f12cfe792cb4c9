using System;
using UnityEngine;

/// <summary>
/// The stamina spent on a departure, shown for a moment.
/// </summary>
[Serializable]
public class StaminaDisplay : MonoBehaviour
{
	private float SHOW_TIME = 1f;

	public virtual void Display()
	{
		gameObject.SetActive(true);
		Invoke("Hide", SHOW_TIME);
	}

	private void Hide()
	{
		gameObject.SetActive(false);
	}
}
