using System;
using UnityEngine;

/// <summary>
/// The cats menu: the shown cat, which upgradeBtn levels up and feedBtn feeds (foodSlotMenu) to
/// cheer it up, and the food picked for it.
/// </summary>
[Serializable]
public class CatsMenu : GameMenu
{
	public bool hasFood;
	public SelectFoodPanel selectFoodPanel;
	public exSpriteFont catName;
	public CustomButton upgradeBtn;
	public CustomButton feedBtn;
	public FoodSlotMenu foodSlotMenu;

	private WeaponType curCat;
	/// <summary>
	/// The bag items of the foods, in FoodSlotMenu's food order.
	/// </summary>
	private string[] FOOD_ITEM_IDS = { "ITEM_100", "ITEM_101", "ITEM_102" };

	public override void Start()
	{
		base.Start();
		upgradeBtn.releaseFunc = UpgradeCat;
		feedBtn.releaseFunc = Feed;
	}

	/// <summary>
	/// Opens on a cat the player has.
	/// </summary>
	public override void ShowMenu()
	{
		base.ShowMenu();
		Weapon[] weapons = WeaponManager.Instance().weapons;
		if(weapons[(int)curCat].itemState != ItemState.Bought)
			SetCat(Array.Find(weapons, w => w.itemState == ItemState.Bought).type);
	}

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

	/// <summary>
	/// Feeds the shown cat the picked food while the bag holds it, else a food of chance.
	/// </summary>
	public virtual void Feed()
	{
		CheckHasFood();
		foodSlotMenu.SlotFood();
	}

	/// <summary>
	/// The shown cat goes up a level, up to its max; this is the UpgradeCat tutorial's step.
	/// </summary>
	public virtual void UpgradeCat()
	{
		Weapon weapon = WeaponManager.Instance().weapons[(int)curCat];
		if(weapon.GetLevel() >= weapon.maxLevel)
			return;
		weapon.SetLevel(weapon.GetLevel() + 1);
		Database.Instance().Save();
		if(TutorialManager.Instance().InTutorial(TutorialStage.UpgradeCat))
			TutorialManager.Instance().curTutorial.NextStage();
	}

	public virtual void AddMoodPoint(float _point)
	{
		Weapon weapon = WeaponManager.Instance().weapons[(int)curCat];
		weapon.mood = Mathf.Clamp01(weapon.mood + _point);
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
