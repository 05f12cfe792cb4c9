/*
 * Shows the stamina count, or ∞ once infinite stamina is owned, and hands its buttons to the game
 * and shop managers.
 */
using System;
using UnityEngine;

/// <summary>
/// Offers stamina: buyBtn restores it, infiniteBtn (gone once bought) buys infinite stamina.
/// </summary>
[Serializable]
public class StaminaPanel : BasePanel
{
	public CustomButton buyBtn;
	public CustomButton infiniteBtn;
	public exSpriteFont staminaText;

	public override void Start()
	{
		base.Start();
		buyBtn.releaseFunc = GameManager.Instance().RequestStamina;
		infiniteBtn.releaseFunc = ShopManager.Instance().InfiniteStamina;
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		// Refreshes on each opening, so a purchase made since the last view shows.
		RefreshMenu();
	}

	public override void RefreshMenu()
	{
		bool infinite = Database.Instance().player.infiniteStamina;
		// Hides the infinite offer once bought.
		infiniteBtn.gameObject.SetActive(!infinite);
		staminaText.text = infinite ? "∞" : StaminaManager.Instance().GetStamina().ToString();
	}
}
