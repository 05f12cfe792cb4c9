using System;
using UnityEngine;

/// <summary>
/// A ship's name and level, plus levelOffset levels (0: now, 1: after the upgrade).
/// </summary>
[Serializable]
public class ShipDetailPanel : MonoBehaviour
{
	public exSpriteFont detailText;

	public virtual void UpdateDetail(ShipData _ship, int _levelOffset)
	{
		detailText.text = string.Format("{0} Lv.{1}", _ship.name, _ship.GetLevel() + _levelOffset + 1);
	}
}
