using System;
using UnityEngine;

/// <summary>
/// The top bar: the player's stamina, and the discount button while a discount pack is held.
/// </summary>
[Serializable]
public class InfoMenu : MonoBehaviour
{
	public exSpriteFont staminaText;

	public virtual void UpdateStaminaText()
	{
		staminaText.text = Database.Instance().player.infiniteStamina ? "∞" : StaminaManager.Instance().GetStamina().ToString();
	}

	/// <summary>
	/// After the discount check: the ready menu's discount button, which opens the discount
	/// panel, shows while a discount pack is held.
	/// </summary>
	public virtual void GetDiscountCallback()
	{
		ReadyMenu readyMenu = MenuSystem.Instance().readyMenu;
		readyMenu.discountBtn.releaseFunc = readyMenu.discountPanel.ShowMenu;
		readyMenu.discountBtn.gameObject.SetActive(ProfileManager.Instance().getDiscountCount() > 0);
	}
}
