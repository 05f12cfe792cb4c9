using System;
using UnityEngine;

/// <summary>
/// The cat slot menu's machine. A draw spins for a moment, holding the back key; then the slot
/// panel reveals the first prize through its showNewItemFunc.
/// </summary>
[Serializable]
public class CatSlotMachine : MonoBehaviour
{
	public bool spinning;

	private float SPIN_TIME = 1f;

	/// <summary>
	/// _slotType: 0 normal, 1 advance, 2 crazy.
	/// </summary>
	public virtual void SlotCat(int _slotType)
	{
		spinning = true;
		InputManager.Instance().AddBackFunction(HoldBack);
		Invoke("StopSpin", SPIN_TIME);
	}

	/// <summary>
	/// The back key does nothing while the reels spin.
	/// </summary>
	private void HoldBack()
	{
	}

	private void StopSpin()
	{
		spinning = false;
		InputManager.Instance().RemoveBackFunction(HoldBack);
		MenuSystem.Instance().slotPanel.showNewItemFunc();
	}
}
