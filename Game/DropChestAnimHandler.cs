using System;
using UnityEngine;

/// <summary>
/// A dropped chest flies to the chest count on the in-game UI, which then counts it.
/// </summary>
[Serializable]
public class DropChestAnimHandler : MonoBehaviour
{
	private float FLY_TIME = 1f;

	public virtual void SetTextTransform(Transform _target)
	{
		iTween.MoveTo(gameObject, iTween.Hash("x", _target.position.x, "y", _target.position.y, "time", FLY_TIME, "oncomplete", "Arrive"));
	}

	private void Arrive()
	{
		MenuSystem.Instance().inGameUI.SendMessage("SetChestNum");
	}
}
