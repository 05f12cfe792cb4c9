using System;
using UnityEngine;

/// <summary>
/// Shows one ship at a time (ids FIRST_SHIP_ID to FIRST_SHIP_ID + SHIP_NUM - 1); the left and
/// right buttons step through them.
/// </summary>
[Serializable]
public class ShipBoard : MonoBehaviour
{
	public const int FIRST_SHIP_ID = 100000;
	public const int SHIP_NUM = 6;

	public CustomButton leftBtn;
	public CustomButton rightBtn;
	public exSpriteFont shipText;
	/// <summary>
	/// Shown on a ship not bought yet.
	/// </summary>
	public GameObject lockedMark;

	protected int index;

	public virtual void Start()
	{
		leftBtn.releaseFunc = Left;
		rightBtn.releaseFunc = Right;
	}

	/// <summary>
	/// Opens on the player's current ship.
	/// </summary>
	public virtual void Show()
	{
		index = Database.Instance().player.curShip - FIRST_SHIP_ID;
		RefreshShips();
	}

	public virtual void RefreshShips()
	{
		ShipData ship = GetCurShip();
		shipText.text = string.Format("{0} Lv.{1}", ship.name, ship.GetLevel() + 1);
		lockedMark.SetActive(ship.itemState != ItemState.Bought);
	}

	/// <summary>
	/// The ship shown.
	/// </summary>
	public virtual ShipData GetCurShip()
	{
		return Database.Instance().GetShipByID(FIRST_SHIP_ID + index);
	}

	protected virtual void MoveTo(int _index)
	{
		index = Mathf.Clamp(_index, 0, SHIP_NUM - 1);
		RefreshShips();
	}

	private void Left()
	{
		MoveTo(index - 1);
	}

	private void Right()
	{
		MoveTo(index + 1);
	}
}
