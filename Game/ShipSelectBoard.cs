using System;
using UnityEngine;

/// <summary>
/// The ready menu's ship board: a bought ship it shows becomes the player's ship, and
/// changedFunc hears of every change.
/// </summary>
[Serializable]
public class ShipSelectBoard : ShipBoard
{
	public Action<int> changedFunc;

	/// <summary>
	/// Shows the player's ship again after a ship was bought.
	/// </summary>
	public virtual void GetShip()
	{
		Show();
		changedFunc(index);
	}

	/// <summary>
	/// Makes the shown ship, if bought, the player's ship and shows it again.
	/// </summary>
	public virtual void SelectShip()
	{
		ShipData ship = GetCurShip();
		if(ship.itemState == ItemState.Bought)
		{
			Database.Instance().player.curShip = ship.id;
			Database.Instance().Save();
		}
		RefreshShips();
	}

	protected override void MoveTo(int _index)
	{
		base.MoveTo(_index);
		SelectShip();
		changedFunc(index);
	}
}
