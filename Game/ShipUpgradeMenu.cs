/*
 * Shows one ship's current and next-level stats and handles its level-ups. ShowMenuWithShipID,
 * reached from ShowMenu with the player's current ship or from a blueprint item, stores shipData,
 * and every action then works on it. Upgrade pays coins, fish or blueprints for one level;
 * RequestUpgradeMax spends fish or goes through a shop purchase to reach max level;
 * RequestEvolveWithFish pays fish in place of blueprints. Each successful change saves the
 * database and calls RefreshMenu, which rebuilds the preview and shows the next level's cost.
 */
using UnityEngine;
using System;
using Boo.Lang;

using System.Security.Cryptography;

[Serializable]
public class ShipUpgradeMenu : BasePanel
{
	//Member
	public ShipDetailPanel originShipDetail;
	public ShipDetailPanel upgradedShipDetail;
	public GameObject upgradeArrow;
	
	//primary upgrade
	public exSprite upgradeCoin;
	public exSprite upgradeFish;
	public exSpriteFont upgradeText;
	
	public exSpriteFont textBuyPrice;
	
	//blueprint upgrade
	public GameObject upgradeBlueprint;
	public exSprite upgradeBlueprintSprite;
	public exSpriteFont upgradeBlueprintText;
	
	//evolve with fish
	public exSpriteFont textEvolveWithFish;
	
	public GameObject upgradeFree;
	public GameObject payUpgradePay, payUpgradeFish;
	public CustomButton upgradeBtn;
	public CustomButton payUpgradeBtn;
	public CustomButton evolveWithFishBtn;
	public Transform shipPreviewPos;
	/// <summary>
	/// Preview instance owned by this menu; RefreshMenu destroys the old one before making a new
	/// one.
	/// </summary>
	GameObject shipPreview;
	
	/// <summary>
	/// Flat fish price for the max upgrade once the ship present is got. It is also the amount
	/// passed to the not-enough-fish panel.
	/// </summary>
	int UPGRADE_TO_MAX_FISH = 150;
	
	/// <summary>
	/// Null until ShowMenuWithShipID runs, so the actions need the menu shown first.
	/// </summary>
	private ShipData shipData;

	//Function
	public override void Start()
	{
	    base.Start();
		upgradeBtn.releaseFunc = Upgrade;
		payUpgradeBtn.releaseFunc = RequestUpgradeMax;
		evolveWithFishBtn.releaseFunc = RequestEvolveWithFish;
		
		// China Mobile and China Unicom show the shop price of the max upgrade; other carriers
		// show a fixed text.
		if (SmsBillingAndroid.GetMobileType() == (int)MobileType.China_Mobile || SmsBillingAndroid.GetMobileType() == (int)MobileType.China_Unicom)
			textBuyPrice.text = string.Format("{0}元", ShopManager.Instance().GetPrice("ShipUpgradeToMax"));
		else
			textBuyPrice.text = "省10元";
	}
	
	public override void Update()
	{
	
	}
	
	override public void ShowMenu()
	{
		ShowMenuWithShipID(Database.Instance().player.curShip);
	}
	
	virtual public void ShowMenuWithItemID(string _itemID)
	{
		// Only blueprint items carry a ship id. A missing or other item logs a line and leaves the
		// menu closed.
		var itemData = Database.Instance().GetItemData(_itemID);
		
		if (itemData == null)
			Debug.Log("Invalid Item ID");
		else if (itemData.item.type != ItemType.Blueprint)
			Debug.Log("Not a ship item id");
		else
		{
			ShowMenuWithShipID(itemData.item.shipID);
		}
			
	}

	virtual public void ShowMenuWithShipID(int _shipID)
	{
		base.ShowMenu();
		
		// Every upgrade on this screen acts on shipData, the ship shown.
		shipData = Database.Instance().GetShipByID(_shipID);
		RefreshMenu();
		
		TutorialManager.Instance().ShowMenu();
	}

	override public void HideMenu()
	{
		base.HideMenu();
		gameObject.SetActive(false);
		var menuSystem = MenuSystem.Instance();
		
		// These checks are independent ifs, so every open screen among ready, countdown and result
		// gets updated.
		if (menuSystem.readyMenu.gameObject.activeInHierarchy)
			menuSystem.readyMenu.shipSelectBoard.SelectShip();
		if (menuSystem.countDownMenu.gameObject.activeInHierarchy)
			PlayerController.Instance().ResumeCountDown();
		if (menuSystem.resultMenu.gameObject.activeInHierarchy)
		    menuSystem.resultMenu.UpdateLevelUpTimes();
	}
	
	virtual public void Upgrade()
	{
		var database = Database.Instance();
		var itemManager = ItemManager.Instance();
		var audioManager = AudioManager.Instance();
		
		var curShip = shipData;
		// Fetched before the checks because the blueprint branch needs its item and id.
		var draw = database.GetBlueprintData(curShip.id);
		// 如果未购买
		if (curShip.itemState != ItemState.Bought) return;
		// 如果等级已经满级
		if (curShip.GetLevel() >= curShip.GetMaxLevel()) return;
       
		// Each kind with a positive cost is checked, then spent, in turn: coins, then fish, then
		// blueprints. The method returns at the first shortfall.
		int requireCoins = curShip.GetLevelupCost().coins;
		int requireFish = curShip.GetLevelupCost().fish;
		int requireItemNum = curShip.GetLevelupCost().blueprint; 
        
		if (requireCoins > 0)
		{
			if (database.player.GetCoins() < requireCoins)
			{
				// not enough coins 
				audioManager.PlaySound(audioManager.errorClip);
				// The message's yes action opens the coin panel, and its buttons are relabelled
				// GET NOW and I SEE.
				MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"),
				Language.Get("Insufficient coins.", "Menu"),
				MenuSystem.Instance().coinPanel.ShowMenu);
				MessageManager.Instance().SetYNDisplay(Language.Get("GET NOW", "Menu"), Language.Get("I SEE", "Menu"));
				return;
			}
			else
			{
				database.AddCoins(-requireCoins);
				Stats.Analytics.LogEventCount("SpendCoins", requireCoins, "Item", "UpgradeShip");
			}
		}
		
		if (requireFish > 0)
		{
			if (database.player.GetFish() < requireFish)
			{
				// not enough fish 
				audioManager.PlaySound(audioManager.errorClip);
				MenuSystem.Instance().notEnoughFishPanel.ShowNotEnoughFishPanel(requireFish);
				return;
			}
			else
			{
				database.AddFish(-requireFish);
				Stats.Analytics.LogEventCount("SpendFish", requireFish, "Item", "UpgradeShip");
			}
		}
		
		if (requireItemNum > 0)
		{
			if (itemManager.GetItemNumInBag(draw.item) < requireItemNum)
			{
				// not enough draw
				audioManager.PlaySound(audioManager.errorClip);
				MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"),
				Language.Get("Insufficient blueprints.", "Menu") + Language.Get(draw.id + "_Draw", "Item"));
				MessageManager.Instance().SetYNDisplay(Language.Get("GET NOW", "Menu"), Language.Get("I SEE", "Menu"));
				return;
			}
			else
				itemManager.DeleteMultiItemsFromBag(draw.item, requireItemNum);
		}
		
		// do the upgrade
		Stats.Analytics.LogShipLevelUp(curShip.id, curShip.GetLevel());
		curShip.Levelup();
		
		// A separate sound marks reaching max level.
		if (curShip.GetLevel() == curShip.GetMaxLevel()) 
			audioManager.PlaySound(audioManager.upgradeMaxClip);
		else
			audioManager.PlaySound(audioManager.upgradeClip);
		
		// Saves, then refreshes, so the displayed cost belongs to the new level.
		database.Save();
		RefreshMenu();
		
		Stats.Analytics.LogEvent("UpgradeShip", "Ship", curShip.name);
		DailyMissionManager.Instance().DailyMissionCheck_UpgradeShip();
		
		// Advances the tutorial only while UpgradeShip is the running stage.
		if (TutorialManager.Instance().InTutorial(TutorialStage.UpgradeShip)) 
			TutorialManager.Instance().curTutorial.NextStage();
	}
	
	virtual public void GoBack()
	{
		
	}
	
	virtual public void GoToSlotCat()
	{
		SlideToCatsSlotMenu();
	}
	
	virtual public void SlideToCatsSlotMenu()
	{
		var menuSystem = MenuSystem.Instance();
		
		// If the SlotCat tutorial flag is nonzero and that tutorial is not running, shows an
		// unlock tip formatted with (int)StoryUnlockKind.SlotCat minus the current mission index;
		// for example, 7 - 3 shows 4. Otherwise hides this menu and slides from the ready menu to
		// the cat slot menu, whose back button is set to slide back.
		if (Database.Instance().tutorials[(int)TutorialStage.SlotCat] != 0 &&
		!TutorialManager.Instance().InTutorial(TutorialStage.SlotCat))
		{
			var nowMissionIndex = MissionManager.Instance().curMissionIndex;
			var nextMissionIndex = (int)StoryUnlockKind.SlotCat;
			var message = Language.Get("UnlockTip", "Tip");
			MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(message, nextMissionIndex - nowMissionIndex));
		}
		else
		{
			HideMenu();
			menuSystem.catSlotMenu.backBtn.releaseFunc = menuSystem.catSlotMenu.SlideToReadyMenu;
			menuSystem.readyMenu.SlideTo(menuSystem.catSlotMenu);
		}
	}
	
	virtual public void RequestUpgradeMax()
	{
		var menuSystem = MenuSystem.Instance();
		var database = Database.Instance();
		var audioManager = AudioManager.Instance();
		// Once the ship present is got, the max upgrade costs UPGRADE_TO_MAX_FISH fish instead of
		// a purchase. UpgradeToFull runs before that fish is deducted.
		if (PresentManager.Instance().GetShipPresentGot())
		{
			if (database.player.GetFish() < UPGRADE_TO_MAX_FISH)
			{
				// not enough fish
				audioManager.PlaySound(audioManager.errorClip);
				MenuSystem.Instance().notEnoughFishPanel.ShowNotEnoughFishPanel(UPGRADE_TO_MAX_FISH);
			}
			else
			{
				UpgradeToFull();
				database.AddFish(-UPGRADE_TO_MAX_FISH);
			}
		}
		else
		{
			// Purchase path: a confirm message with BuyUpgradeMax as its yes action, or a direct
			// purchase when the shop says to skip the message.
			if (!ShopManager.Instance().NotShowPurchaseMessage)
			{
				MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), ShopManager.Instance().PurchaseMessage("ShipUpgradeToMax"), BuyUpgradeMax);
				MessageManager.Instance().SetYNDisplay("购买", "否");
			}
			else
				BuyUpgradeMax();
		}
		
	}

	virtual public void BuyUpgradeMax()
	{
		var shipId = shipData.id;
		ShopManager.Instance().UpgradeShipToMax(shipId);
	}
	
	/// <summary>
	/// Raises the ship with this id to max level, plays the max sound and advances the UpgradeShip
	/// tutorial if it is running, then saves. RefreshMenu redraws shipData, not the ship with
	/// _shipID.
	/// </summary>
	virtual public void UpgradeToFull(int _shipID)
	{
		var ship = Database.Instance().GetShipByID(_shipID);
		
		ship.LevelupMax();
		
		var audioManager = AudioManager.Instance();
		audioManager.PlaySound(audioManager.upgradeMaxClip);
		if (TutorialManager.Instance().InTutorial(TutorialStage.UpgradeShip)) 
			TutorialManager.Instance().curTutorial.NextStage();
		
		Database.Instance().Save();
		RefreshMenu();
	}
	
	private void RefreshMenu()
	{
		var database = Database.Instance();
		var menuSystem = MenuSystem.Instance();
		var itemManager = ItemManager.Instance();
		
		var requireDraw = database.GetBlueprintData(shipData.id);
		// A ship not bought leaves the screen as it was. requireDraw is fetched for the blueprint
		// cost branch.
		if (shipData.itemState != ItemState.Bought) return;
		
		// reload shippreview
		if (shipPreview != null) UnityEngine.Object.Destroy(shipPreview);
		// A fresh copy of the ship's preview, placed at shipPreviewPos, parented to it, and scaled
		// by half in x and y.
		shipPreview = (GameObject)UnityEngine.Object.Instantiate(shipData.GetPreview());
		shipPreview.transform.position = shipPreviewPos.position;
		shipPreview.transform.parent = shipPreviewPos;
		shipPreview.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		// display
		originShipDetail.UpdateDetail(shipData, 0);
		// if reach max level
		if (shipData.GetLevel() >= shipData.GetMaxLevel())
		{
			upgradeBtn.gameObject.SetActive(false);
			payUpgradeBtn.gameObject.SetActive(false);
			upgradedShipDetail.gameObject.SetActive(false);
			upgradeArrow.gameObject.SetActive(false);
			evolveWithFishBtn.gameObject.SetActive(false);
		}
		else
		{
			upgradeBtn.gameObject.SetActive(true);
			payUpgradeBtn.gameObject.SetActive(true);
			upgradedShipDetail.gameObject.SetActive(true);
			upgradeArrow.gameObject.SetActive(true);
			
			upgradedShipDetail.UpdateDetail(shipData, 1);
			
			int requireCoins = shipData.GetLevelupCost().coins;
			int requireFish = shipData.GetLevelupCost().fish;
			int requireItemNum = shipData.GetLevelupCost().blueprint; 
			
			// Only the first positive cost is displayed, checked in the order coins, fish,
			// blueprints; with none, the free marker shows. For example, 0 coins and 30 fish shows
			// the fish icon with 30.
			if (requireCoins > 0)
			{
				upgradeText.gameObject.SetActive(true);
				upgradeText.text = requireCoins.ToString();
				upgradeCoin.gameObject.SetActive(true);
				upgradeFish.gameObject.SetActive(false);
				upgradeBlueprint.SetActive(false);
				upgradeFree.SetActive(false);
			}
			else if (requireFish > 0)
			{
				upgradeText.gameObject.SetActive(true);
				upgradeText.text = requireFish.ToString();
				upgradeCoin.gameObject.SetActive(false);
				upgradeFish.gameObject.SetActive(true);
				upgradeBlueprint.SetActive(false);
				upgradeFree.SetActive(false);
			}
			else if (requireItemNum > 0)
			{
				upgradeText.gameObject.SetActive(false);
				upgradeCoin.gameObject.SetActive(false);
				upgradeFish.gameObject.SetActive(false);
				upgradeBlueprint.SetActive(true);
				upgradeBlueprintSprite.SetSprite(requireDraw.graphics.atlas, requireDraw.graphics.index, true);
				// Shows the needed count with the bag count after the localized STORAGE label; for
				// example, 5 needed with 3 held reads 5(STORAGE 3), with STORAGE localized.
				upgradeBlueprintText.text = string.Format("{0}(" + Language.Get("STORAGE", "Menu") + "{1})", requireItemNum, itemManager.GetItemNumInBag(requireDraw.item).ToString());
				upgradeFree.SetActive(false);
			}
			else
			{
				upgradeText.gameObject.SetActive(false);
				upgradeCoin.gameObject.SetActive(false);
				upgradeFish.gameObject.SetActive(false);
				upgradeBlueprint.SetActive(false);
				upgradeFree.SetActive(true);
			}
			// The pay button shows its fish variant once the ship present is got, in line with
			// RequestUpgradeMax.
			if (PresentManager.Instance().GetShipPresentGot())
			{
				payUpgradePay.SetActive(false);
				payUpgradeFish.SetActive(true);
			}
			else
			{
				payUpgradePay.SetActive(true);
				payUpgradeFish.SetActive(false);
			}
			
			// The evolve button stays hidden here whatever the cost.
			evolveWithFishBtn.gameObject.SetActive(false);
		}
	}
	
	private void UpgradeToFull()
	{
		UpgradeToFull(shipData.id);
	}
	
	private void RequestEvolveWithFish()
	{
		var database = Database.Instance();
		var weaponManager = WeaponManager.Instance();
		var audioManager = AudioManager.Instance();
		var itemManager = ItemManager.Instance();
		
		// A price of 0 means an unbought or maxed ship, or no blueprint cost, and nothing happens.
		var fishNumNeed = GetEvolveFishPrice();
		if (fishNumNeed == 0)
			return;
		
		if (database.player.GetFish() < fishNumNeed)
		{
			// not enough fish
			audioManager.PlaySound(audioManager.errorClip);
			MenuSystem.Instance().notEnoughFishPanel.ShowNotEnoughFishPanel(fishNumNeed);
		}
		else
		{
			// Fish replaces the blueprints; no blueprint is taken from the bag.
			database.AddFish(-fishNumNeed);
			// do the upgrade
			Stats.Analytics.LogShipLevelUp(shipData.id, shipData.GetLevel());
			shipData.Levelup();
			
			if (shipData.GetLevel() == shipData.GetMaxLevel())
				audioManager.PlaySound(audioManager.upgradeMaxClip);
			else
				audioManager.PlaySound(audioManager.upgradeClip);
				
			database.Save();
			RefreshMenu();
					  	
			Stats.Analytics.LogEvent("UpgradeShip", "Ship", shipData.name);
			DailyMissionManager.Instance().DailyMissionCheck_UpgradeShip();
		}
	}
	
	
	/// <summary>
	/// Fish price of the next level when its blueprint cost is paid in fish.
	/// </summary>
	private int GetEvolveFishPrice()
	{
		var database = Database.Instance();
		var weaponManager = WeaponManager.Instance();
		var audioManager = AudioManager.Instance();
		var itemManager = ItemManager.Instance();
		
		var curShip = shipData;
		
		// 如果未购买
		if (curShip.itemState != ItemState.Bought)
			return 0;
		// 如果等级已经满级
		if (curShip.GetLevel() >= curShip.GetMaxLevel())
			return 0;
			
		var requireItemNum = curShip.GetLevelupCost().blueprint;
		
		var requireFish = 0;
		
		if (requireItemNum != 0)
			requireFish = requireItemNum * 2743 / 2000;
		
		return requireFish;
	}
}
