using System;
using UnityEngine;

/// <summary>
/// The cats menu: the shown cat, whose mood feeding raises, and the food picked for it.
/// </summary>
[Serializable]
public class CatsMenu : GameMenu
{
	public bool hasFood;
	public SelectFoodPanel selectFoodPanel;
	public exSpriteFont catName;

	private WeaponType curCat;
	/// <summary>
	/// The bag items of the foods, in FoodSlotMenu's food order.
	/// </summary>
	private string[] FOOD_ITEM_IDS = { "ITEM_100", "ITEM_101", "ITEM_102" };

	public virtual void SetCat(WeaponType _type)
	{
		curCat = _type;
		catName.text = Language.Get(_type.ToString(), "Cats");
	}

	/// <summary>
	/// The picked food is at hand while the bag holds its item.
	/// </summary>
	public virtual void CheckHasFood()
	{
		hasFood = ItemManager.Instance().GetItemNumInBag(FOOD_ITEM_IDS[selectFoodPanel.selectIndex]) > 0;
	}

	public virtual void AddMoodPoint(float _point)
	{
		WeaponManager.Instance().weapons[(int)curCat].mood += _point;
		Database.Instance().Save();
	}

	/// <summary>
	/// Leaves the current menu (and the story ready panel) for the cat slot menu, whose back
	/// button then leads here.
	/// </summary>
	public virtual void SlideToSlotMenu()
	{
		MenuSystem ui = MenuSystem.Instance();
		ui.catSlotMenu.backBtn.releaseFunc = ui.catSlotMenu.SlideToCatsMenu;
		ui.readyPanel.HideImmediately();
		ui.curMenu.SlideTo(ui.catSlotMenu);
	}
}
