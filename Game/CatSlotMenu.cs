/*
 * Runs the cat slot screen. It shows the price of three kinds of draw, charges the player, rolls
 * and grants rewards, and queues them for display. Each button goes through a cost step (a
 * confirmation message, then PlayerPrefs tickets, coins, fish or a shop purchase) to a method that
 * sets slotType, starts the slot machine for the current language and calls GetCat. GetCat picks
 * rewards by weighted random draw from fixed ID lists and applies them at once to the database,
 * weapon and item managers. It adds one SlotInfo per reward to slotInfos, which ShowGetCat shows
 * one at a time, and RefreshMenu rebuilds the price labels after these steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class CatSlotMenu : GameMenu
{
	public CustomButton backBtn;
	public CustomButton normalSlotBtn;
	public CustomButton advanceSlotBtn;
	public CustomButton crazySlotBtn;
	public CustomButton freeBtn;
	public CustomButton freeSlotBtn;
	/// <summary>
	/// Coin price of a normal draw. RefreshMenu resets it from NORMAL_SLOT_COIN (4000) on every
	/// call, so the constant alone sets the price.
	/// </summary>
	int normalCoins = 0;
	/// <summary>
	/// Fish price of an advance draw. RefreshMenu sets it from ADVANCE_SLOT_FISH (6), or to 0 while
	/// the SlotCat tutorial runs, which makes that draw free.
	/// </summary>
	int advanceFish = 0;
	public exSpriteFont tNormalFish;
	public exSpriteFont tAdvanceFish;
	public exSpriteFont tCrazyFish;
	public exSprite uiFish;
	public exSpriteFont tNormalTimeCount;
	public exSpriteFont tCrazyTextForSMS;
	List<Weapon> slotWeapons;
	AudioManager am;
	public SlotPanel slotPanel;
	
	/// <summary>
	/// Each draw method sets this to 1 before calling GetCat, and GetCat sets it back to 0 on its
	/// first line. SlideToCatsMenu leaves the screen only when it is 0.
	/// </summary>
	int stage = 0;
	public CatSlotMachine slotMachine;
	public CatSlotMachineChina slotMachineChina;
	public GameObject normalBtnInfo;
	public exSpriteFont normalFreeText;
	/// <summary>
	/// Chooses the reward table in GetCat: 0 is normal, 1 is advance and 2 is the eleven-reward
	/// crazy draw. It must be set before GetCat runs.
	/// </summary>
	public int slotType = 0;
	
	/// <summary>
	/// Prices: an advance draw costs 6 fish, a normal draw 4000 coins, and a crazy draw 240 fish on
	/// the fish payment path.
	/// </summary>
	int ADVANCE_SLOT_FISH = 6;
	int NORMAL_SLOT_COIN = 4000;
	int CRAZY_SLOT_FISH = 240;
	
	public GameObject advanceFX;
	public exSpriteFont textFree;
	/// <summary>
	/// Level passed to SetLevel for any cat unlocked in GetCat. Every assignment in this class sets
	/// it to 0.
	/// </summary>
	int catLevel =0 ;
	
	//==============
	// New Get Stuff
	//==============
	Database data;
	/// <summary>
	/// When true, a normal draw skips the coin confirmation and the charge, and records the time of
	/// the free draw instead.
	/// </summary>
	bool canFreeNormalSlot = false;
	
	/// <summary>
	/// Tells ShowGetCat which slotPanel method displays a queued reward.
	/// </summary>
	[Serializable]
	public enum SlotItemType
	{
		Cat,
		Ship,
		Fish,
		Item,
		Coin
	}
	
	/// <summary>
	/// One granted reward waiting to be shown: its itemID, an amount (coins, fish or item copies)
	/// and its kind. Every reward built in this class passes false for showText.
	/// </summary>
	[Serializable]
	public class SlotInfo
	{
		public string itemID;
		public int num;
		public bool showText;
		public SlotItemType type;
	
		public SlotInfo()
		{
			itemID = string.Empty;
			num = 0;
			showText = false;
			type = SlotItemType.Item;
		}
	
		public SlotInfo(string _itemID, int _num, bool _showText, SlotItemType _type)
		{
			itemID = _itemID;
			num = _num;
			showText = _showText;
			type = _type;
		}
	}
	
	/// <summary>
	/// Queue of rewards from the last GetCat, read from the front by ShowGetCat. It is null until
	/// GetCat first runs.
	/// </summary>
	List<SlotInfo> slotInfos;

	/// <summary>
	/// Caches the AudioManager that plays the error sound when the player can't pay.
	/// </summary>
	public override void Awake( )
	{
		am = AudioManager.Instance();
	}

	/// <summary>
	/// Wires the three draw buttons to their handlers and hides the free slot button. slotWeapons
	/// is created here, so the draw methods that clear it need Start to have run first.
	/// </summary>
	public override void Start( )
	{
		RefreshMenu();
		freeSlotBtn.gameObject.SetActive( false );
		normalSlotBtn.releaseFunc = NormalSlot;
		advanceSlotBtn.releaseFunc = AdvanceSlot;
		crazySlotBtn.releaseFunc = CrazySlot;
		slotWeapons = new List<Weapon>();
	}

	public override void Update( )
	{
	}
	
	/// <summary>
	/// Refreshes the labels before showing and replaces the back key handler with SlideToCatsMenu.
	/// It shows only one of the two machines: the China one for Simplified Chinese and the other
	/// for every other language. The draw methods pick their machine by the same test.
	/// </summary>
	public override void ShowMenu()
	{
		RefreshMenu();
		base.ShowMenu();
		InputManager.Instance().ClearBackFunction();
		InputManager.Instance().AddBackFunction(SlideToCatsMenu);
		if( Language.CurrentLanguage() == LanguageCode.ChineseSimplified )
		{
			slotMachine.gameObject.SetActive(false);
			slotMachineChina.gameObject.SetActive(true);
		}
		else
		{
			slotMachine.gameObject.SetActive(true);
			slotMachineChina.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds prices and free markers from the constants, the tutorial state and the ticket
	/// counts in PlayerPrefs. Its only state is normalCoins and advanceFish, so repeated calls give
	/// the same result.
	/// </summary>
	public virtual void RefreshMenu()
	{
		advanceFish = ADVANCE_SLOT_FISH;
		normalCoins = NORMAL_SLOT_COIN;
		
		// During the SlotCat tutorial the advance draw is free, which matches ConfirmAdvanceSlot
		// charging nothing then.
		if(TutorialManager.Instance().InTutorial(TutorialStage.SlotCat))
			advanceFish = 0;
		
		if( advanceFish == 0 )
		{
			textFree.gameObject.SetActive(true);
			tAdvanceFish.gameObject.SetActive(false);
			uiFish.gameObject.SetActive(false);
		}
		else
		{
			textFree.gameObject.SetActive(false);
			tAdvanceFish.gameObject.SetActive(true);
			uiFish.gameObject.SetActive(true);
			tAdvanceFish.text = string.Format("x{0}", advanceFish.ToString());
		}
		advanceFX.SetActive(true);
		advanceSlotBtn.gameObject.SetActive(true);
		
		// Sets ADVANCE_SLOT_FISH*10, that is 60. The branches below either hide this label or
		// replace its text with CRAZY_SLOT_FISH (240).
		tCrazyFish.text = string.Format("x{0}", (ADVANCE_SLOT_FISH*10).ToString() );
		tNormalFish.text = string.Format("x{0}", normalCoins.ToString() );
		
		crazySlotBtn.gameObject.SetActive( true );
		
		// A stored advance ticket shows the free marker even outside the tutorial.
		// ConfirmAdvanceSlot spends such a ticket before any fish.
		if(PlayerPrefs.GetInt("ITEM_ADVANCESLOT", 0) > 0)
		{
			textFree.gameObject.SetActive(true);
			tAdvanceFish.gameObject.SetActive(false);
			uiFish.gameObject.SetActive(false);
		}
		
		
		// The crazy label follows the same order as RequestCrazySlot: first a ticket, then fish
		// payment when GetMobileType returns 2, and otherwise a shop purchase. Both text strings
		// are shown as they stand.
		if(PlayerPrefs.GetInt("ITEM_CRAZYSLOT", 0) > 0)
		{
			tCrazyTextForSMS.text = "免费";
			tCrazyTextForSMS.gameObject.SetActive(true);
			tCrazyFish.gameObject.SetActive(false);
		}
		else if(SmsBillingAndroid.GetMobileType() == 2)
		{
			tCrazyTextForSMS.gameObject.SetActive(false);
			tCrazyFish.gameObject.SetActive(true);
			tCrazyFish.text = "x" + CRAZY_SLOT_FISH.ToString();
		}
		else
		{
			tCrazyTextForSMS.text = "十送一";
			tCrazyTextForSMS.gameObject.SetActive(true);
			tCrazyFish.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Asks for confirmation first; only the message's confirm callback goes on to
	/// RequestCrazySlot.
	/// </summary>
	public virtual void CrazySlot()
	{
		string tip1 = Language.Get( "CrazySlotTip1", "Tip" );
		MessageManager.Instance().AddMessage( Language.Get( "Message", "Menu" ), tip1, RequestCrazySlot );
	}
	
	/// <summary>
	/// Pays for a crazy draw in order of preference: one ITEM_CRAZYSLOT ticket, then 240 fish when
	/// GetMobileType is 2, and otherwise a shop purchase through BuyCrazySlotCat. On the fish path,
	/// a player with 239 fish gets the not-enough-fish panel and is charged nothing.
	/// </summary>
	public virtual void RequestCrazySlot()
	{
		int crazyAmount = 0;
		crazyAmount = PlayerPrefs.GetInt("ITEM_CRAZYSLOT", 0);
		
		
		if(crazyAmount > 0)
		{
			PlayerPrefs.SetInt("ITEM_CRAZYSLOT", crazyAmount -1);
			PerformCrazySlot();
		}
		else if(SmsBillingAndroid.GetMobileType() == 2)
		{
			if( Database.Instance().player.GetFish() < CRAZY_SLOT_FISH )
			{
				am.PlaySound( am.errorClip );
				MenuSystem.Instance().notEnoughFishPanel.ShowNotEnoughFishPanel( CRAZY_SLOT_FISH );
			}
			else
			{
				// Fish are taken before the draw, and the spend is logged under SlotCrazy.
				Database.Instance().AddFish( -CRAZY_SLOT_FISH );
				Stats.Analytics.LogEventCount("SpendFish", CRAZY_SLOT_FISH, "Item", "SlotCrazy");
				catLevel = 0;//brand new cat
				PerformCrazySlot();
			}
		}
		else
		{
			// When the shop wants confirmation, a BUY/NO message calls BuyCrazySlotCat; otherwise
			// the purchase starts at once. This path draws nothing itself.
			if( !ShopManager.Instance().NotShowPurchaseMessage )
			{
				MessageManager.Instance().AddMessage( Language.Get( "Message", "Menu" ), ShopManager.Instance().PurchaseMessage( "CrazySlot" ), BuyCrazySlotCat );
				MessageManager.Instance().SetYNDisplay( Language.Get( "BUY", "Menu" ), Language.Get( "NO", "Menu" ) );
			}
			else
			{
				BuyCrazySlotCat();
			}
		}
	}
	
	/// <summary>
	/// Resets catLevel and hands the purchase to ShopManager.CrazySlotCat.
	/// </summary>
	public virtual void BuyCrazySlotCat()
	{
		catLevel = 0;//brand new cat
		ShopManager.Instance().CrazySlotCat();
	}

	/// <summary>
	/// Entry point for a normal draw. Unless the draw is free, it first asks the player to confirm
	/// the coin price; UseCoinsToNormalSlot does the paying.
	/// </summary>
	public virtual void NormalSlot()
	{
		if(canFreeNormalSlot == false)
		{
			string tip1 = string.Format(Language.Get("NormalSlotTipCoin1", "Tip"), normalCoins);
			MessageManager.Instance().AddMessage(Language.Get("Message","Menu"), tip1,UseCoinsToNormalSlot);
		}
		else
		{
			UseCoinsToNormalSlot();
		}
		catLevel = 0;//brand new cat
	}
	
	/// <summary>
	/// Inside the SlotCat tutorial the draw runs at once with no message. Otherwise the message
	/// shows advanceFish, and its confirm runs ConfirmAdvanceSlot.
	/// </summary>
	public virtual void AdvanceSlot()
	{
		if(TutorialManager.Instance().InTutorial(TutorialStage.SlotCat))
			ConfirmAdvanceSlot();
		else
		{
			string tip1 = string.Format( Language.Get( "AdvanceSlotTipFish1", "Tip" ), advanceFish );
			MessageManager.Instance().AddMessage( Language.Get( "Message", "Menu" ), tip1, ConfirmAdvanceSlot );
		}
		catLevel = 0;//brand new cat
	}
	
	/// <summary>
	/// Charges the normal draw price. For a free draw it records the draw and clears
	/// canFreeNormalSlot, so the next draw costs coins again. Too few coins returns early with a
	/// message whose confirm opens the coin panel, so no draw happens.
	/// </summary>
	public virtual void UseCoinsToNormalSlot()
	{
		if(canFreeNormalSlot == false)
		{
			if( Database.Instance().player.GetCoins() < normalCoins )
			{
				am.PlaySound( am.errorClip );
				MessageManager.Instance().AddMessage( Language.Get( "Message", "Menu" ), Language.Get("Insufficient coins.", "Menu"), MenuSystem.Instance().coinPanel.ShowMenu);
				MessageManager.Instance().SetYNDisplay( Language.Get("GET NOW", "Menu"), Language.Get("I SEE", "Menu"));
				return;
			}
			Database.Instance().AddCoins( -normalCoins );
		}
		else
		{
			//RECORD TIME
			DateTime time = DateTime.UtcNow;
			// Saved as comma-separated year, month, day, hour and minute with no zero padding,
			// then written out with PlayerPrefs.Save.
			PlayerPrefs.SetString("SignT", time.Year + "," + time.Month + "," + time.Day + "," + time.Hour + "," + time.Minute);
			PlayerPrefs.Save();
			
			// Restores the paid price display now that the free draw is spent.
			normalBtnInfo.SetActive(true);
			normalFreeText.gameObject.SetActive(false);
			canFreeNormalSlot = false;
		}
		
		//perfrom slot
		ConfirmNormalSlot();
	}
	
	/// <summary>
	/// Runs a normal draw once it is paid: starts the machine in mode 0, sets slotType to 0 and
	/// calls GetCat, which grants the reward at once.
	/// </summary>
	public virtual void ConfirmNormalSlot()
	{
		Stats.Analytics.LogEventCount("SpendFish", normalCoins, "Item", "SlotNormal");
		
		WeaponManager weaponManager = WeaponManager.Instance();
		slotWeapons.Clear();
		for( int i = 0; i < weaponManager.weapons.Length; i++ )
		{
			slotWeapons.Add( weaponManager.weapons[i] );
		}
		if( Language.CurrentLanguage() == LanguageCode.ChineseSimplified )
			slotMachineChina.SlotCat(0);
		else
			slotMachine.SlotCat( 0 );
		
		slotType = 0;
		
		stage = 1;
		GetCat();
	}

	/// <summary>
	/// Runs an advance draw once it is paid. It builds slotWeapons and starts the machine in mode
	/// 1. In the tutorial it advances and saves the tutorial before GetCat, which also checks the
	/// current tutorial flow.
	/// </summary>
	public virtual void PerformAdvanceSlot()
	{
		RefreshMenu();
		WeaponManager weaponManager = WeaponManager.Instance();
		int catCount = weaponManager.GetCatCount();
		
		slotWeapons.Clear();
		// With exactly three cats the list holds fixed weapons at indexes 0, 2, 7 and 8, so
		// weapons needs at least nine entries. Otherwise it holds each weapon not yet bought.
		if( catCount == 3 )// final slot
		{
			slotWeapons.Add(weaponManager.weapons[0]);
			slotWeapons.Add(weaponManager.weapons[2]);
			slotWeapons.Add(weaponManager.weapons[7]);
			slotWeapons.Add(weaponManager.weapons[8]);
		}
		else
		{
			for( int i = 0; i < weaponManager.weapons.Length; i++ )
			{
				if(weaponManager.weapons[i].itemState != ItemState.Bought )
					slotWeapons.Add( weaponManager.weapons[i] );
			}
		}
		if( Language.CurrentLanguage() == LanguageCode.ChineseSimplified )
			slotMachineChina.SlotCat(1);
		else
			slotMachine.SlotCat( 1 );
		slotType = 1;
		stage = 1;
		if(TutorialManager.Instance().InTutorial(TutorialStage.SlotCat))
		{
			TutorialManager.Instance().curTutorial.NextStage();
			TutorialManager.Instance().curTutorial.SaveFinish();
		}
		GetCat();
	}

	/// <summary>
	/// Charges for an advance draw unless the SlotCat tutorial runs. A stored ITEM_ADVANCESLOT
	/// ticket is used first, then advanceFish fish. Too few fish returns before PerformAdvanceSlot,
	/// so nothing is drawn.
	/// </summary>
	public virtual void ConfirmAdvanceSlot()
	{
		if( !TutorialManager.Instance().InTutorial( TutorialStage.SlotCat ) )
		{
			int advanceCount = 0;
			
			advanceCount = PlayerPrefs.GetInt("ITEM_ADVANCESLOT", 0);
			if(advanceCount > 0)
				PlayerPrefs.SetInt("ITEM_ADVANCESLOT", advanceCount -1);
			else
			{
			
				// advanceFish is the value from the last RefreshMenu, normally 6.
				if( Database.Instance().player.GetFish() < advanceFish )
				{
					am.PlaySound( am.errorClip );
					MenuSystem.Instance().notEnoughFishPanel.ShowNotEnoughFishPanel( advanceFish );
					return;
				}
				
				Database.Instance().AddFish( -advanceFish );
				Stats.Analytics.LogEventCount("SpendFish", advanceFish, "Item", "SlotAdvance");
			}
		}
		
		PerformAdvanceSlot();
	}

	/// <summary>
	/// Crazy draw: sets slotPanel.times to 11, the same count as the rewards GetCat rolls for
	/// slotType 2. It then starts the machine in mode 2 and grants everything at once.
	/// </summary>
	public virtual void PerformCrazySlot()
	{
		slotPanel.times = 11;
		if( Language.CurrentLanguage() == LanguageCode.ChineseSimplified )
			slotMachineChina.SlotCat(2);
		else
			slotMachine.SlotCat( 2 );
		
		slotType = 2;
		
		stage = 1;
		GetCat();
	}
	
	
	/// <summary>
	/// Picks one ID from _itemPool at an index in [_randomLeft, _randomRight); the int overload of
	/// Random.Range excludes the upper bound. For example, bounds 2 and 5 give index 2, 3 or 4. It
	/// adds _times copies to the bag and queues one SlotInfo with num set to _times. slotInfos must
	/// already exist, so GetCat has to have run.
	/// </summary>
	public virtual void GetSpecialGift(int _randomLeft, int _randomRight, string[] _itemPool, int _times)
	{
		int poolIndex = UnityEngine.Random.Range(_randomLeft,_randomRight);
		ItemData itemData = Database.Instance().GetItemData(_itemPool[poolIndex]);
		for(int i = 0; i< _times; i ++)
			ItemManager.Instance().AddItemToBag( itemData.item);
		slotInfos.Add(new SlotInfo(_itemPool[poolIndex], _times, false, SlotItemType.Item));
		Database.Instance().Save();
	}
		
	/// <summary>
	/// Rolls and grants rewards for the current slotType, then queues them in a new slotInfos list
	/// for ShowGetCat. Every reward is applied and saved before any is shown.
	/// </summary>
	public virtual void GetCat()
	{
		// Clears the in-progress flag set by the callers, so the back key can leave the screen
		// again.
		stage = 0;
		
		WeaponManager weaponManager = WeaponManager.Instance();
		
		ItemData itemData = null;
		float total = 0;
		int i =0;
		int catIndex = 0;
		float rnd = 0;
		float addUp = 0;
		string itemID = "";
		// A new list on each call drops any rewards from an earlier draw that were still queued.
		slotInfos = new List<SlotInfo>();
		
		// ShowGetCat is handed to slotPanel as its function for showing new items.
		slotPanel.showNewItemFunc = ShowGetCat;
		
		if(slotType == 0)
		{			
			itemID = "";

			string[] normalItemIDs = {
										"ITEM_100", "ITEM_101", "ITEM_102", 				//mag, cpu, cub
										"ITEM_300", "ITEM_301", "ITEM_302", "ITEM_303", 	//normoal cat 1 2 3 4
										"ITEM_304", "ITEM_305", "ITEM_306", "ITEM_307",		//normoal cat 5 6 7 8
										"ITEM_308", "ITEM_309", "ITEM_310", "ITEM_311",		//normoal cat 9 10 11 12
										"ITEM_312", "ITEM_313", "ITEM_314", 				//normoal cat 13 14 15
										"ITEM_200", "ITEM_201", "ITEM_202", "ITEM_203",	 	//truck, tesla, inoctane, rc car
										"ITEM_COIN","ITEM_2","ITEM_3" //coins + libierty gun x 2
			};
			
			// Indexes 3 to 17 (the fifteen cat IDs) weigh 3.6 and the other ten entries weigh 4.5,
			// so total is 15*3.6 + 10*4.5 = 99.
			for( i = 0; i < normalItemIDs.Length; i++)
			{
				if( i >= 3 && i <= 17 )
				{
					total += 3.6f;
				}
				else
				{
					total += 4.5f;
				}
			}
			// The float Random.Range includes both ends, so rnd lies in [0, total]. The scan below
			// adds the same weights in the same order, so addUp reaches total at the last entry
			// and an ID is always chosen. For example, rnd 10.0 passes 4.5 and 9.0 and stops at
			// index 2 with addUp 13.5.
			rnd = UnityEngine.Random.Range(0, total);
			Debug.Log( rnd );
			
			for( i = 0; i < normalItemIDs.Length; i++ )
			{
				if( i >= 3 && i <= 17 )
				{
					addUp += 3.6f;
				}
				else
				{
					addUp += 4.5f;
				}
				
				if( addUp >= rnd )
				{
					itemID = normalItemIDs[i];
					break;
				}
			}
			
			// These listed IDs go to the bag once each; ITEM_COIN adds 5000 coins instead.
			if( itemID == "ITEM_COIN" || itemID == "ITEM_100" || itemID == "ITEM_101" || itemID == "ITEM_102" || itemID == "ITEM_2" || itemID == "ITEM_3")
			{
				if( itemID != "ITEM_COIN" )
				{
					itemData = Database.Instance().GetItemData( itemID );
					slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Item ) );
					
					ItemManager.Instance().AddItemToBag( itemData.item );
					Database.Instance().Save();
				}
				else
				{
					slotInfos.Add( new SlotInfo( itemID, 5000, false, SlotItemType.Coin ) );
					Database.Instance().AddCoins( 5000 );
					Database.Instance().Save();
				}
			}
			else
			{
				//its mats
				itemData = Database.Instance().GetItemData( itemID );
				// Any other ID is granted only when its item type is Fossil or Blueprint. For
				// other types nothing is granted or queued, and ShowGetCat then finds an empty
				// list.
				if( itemData.item.type == ItemType.Fossil )
				{
 					slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Item ) );
					ItemManager.Instance().AddItemToBag( itemData.item );
					Database.Instance().Save();
				}
				else if( itemData.item.type == ItemType.Blueprint )
				{
 					slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Item ) );
					ItemManager.Instance().AddItemToBag( itemData.item );
					Database.Instance().Save();
				}
			}
		}
		else if(slotType == 1)
		{
			itemID = "";
			
			string[] advanceItemIDs = { 	"ITEM_300", "ITEM_301", "ITEM_302", "ITEM_303", 	//normoal cat 1 2 3 4
											"ITEM_304", "ITEM_305", "ITEM_306", "ITEM_307",		//normoal cat 5 6 7 8
											"ITEM_308", "ITEM_309", "ITEM_310", "ITEM_311",		//normoal cat 9 10 11 12
											"ITEM_312", "ITEM_313", "ITEM_314", 				//normoal cat 13 14 15
										    "ITEM_204", "ITEM_205", "ITEM_FISH",// black, rc car, fish
											"ITEM_0","ITEM_1","ITEM_NEWCAT","ITEM_BLACKSHIP" //journal barrel //bullets new cat // black ship
			};
			
			// Both tests apply to indexes 0 to 14, so each of those fifteen cat IDs adds 4.24 +
			// 5.3 = 9.54. Indexes 15 to 19 add 5.3 and the last two add 5, so total = 143.1 + 26.5
			// + 10 = 179.6.
			for( i = 0; i < advanceItemIDs.Length; i++ )
			{
				if( i >=0 && i <=14 )
				{
					total += 4.24f;
				}
				if( i == advanceItemIDs.Length-2 || i == advanceItemIDs.Length-1)
				{
					total += 5f;
				}
				else
				{
					total += 5.3f;
				}
			}
			// rnd lies in [0, 179.6]. For example, rnd 20 passes 9.54 and 19.08 and stops at index
			// 2 with addUp 28.62.
			rnd = UnityEngine.Random.Range(0, total);
			Debug.Log( rnd );
			
			for( i = 0; i < advanceItemIDs.Length; i++ )
			{
				if( i >=0 && i <=14 )
				{
					addUp += 4.24f;
				}
				if( i == advanceItemIDs.Length-2 || i == advanceItemIDs.Length-1)
				{
					addUp += 5f;
				}
				else
				{
					addUp += 5.3f;
				}
				
				if( addUp >= rnd )
				{
					itemID = advanceItemIDs[i];
					break;
				}
			}

			// While tutorial flow 2 is current, the roll is discarded and the new cat branch runs.
			if( TutorialManager.Instance().curTutorial == TutorialManager.Instance().flows[2] )
				itemID = "ITEM_NEWCAT";
			
			if( itemID == "ITEM_FISH" || itemID == "ITEM_NEWCAT" || itemID == "ITEM_BLACKSHIP" || itemID == "ITEM_0"|| itemID == "ITEM_1")
			{
				if( itemID == "ITEM_FISH")
				{
					slotInfos.Add( new SlotInfo( itemID, 25, false, SlotItemType.Fish ) );
					Database.Instance().AddFish( 25 );
					Database.Instance().Save();
				}
				else if(itemID == "ITEM_0"|| itemID == "ITEM_1")
				{
					itemData = Database.Instance().GetItemData( itemID );
					slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Item ) );
					ItemManager.Instance().AddItemToBag( itemData.item );
					Database.Instance().Save();
				}
				else if( itemID == "ITEM_BLACKSHIP" )
				{
					// The black ship entry stands for ITEM_204. If that ship is already owned, it
					// becomes 50 fish, queued as a Fish reward.
					itemID = "ITEM_204";
					if(Database.Instance().ItemIsOwned(itemID))
					{
						slotInfos.Add( new SlotInfo( itemID, 50, false, SlotItemType.Fish ) );
						Database.Instance().AddFish( 50 );
						Database.Instance().Save();
					}
					else
					{
						itemData = Database.Instance().GetItemData( itemID );
						slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Ship ) );
						Database.Instance().ShipUnlock( itemData.item.shipID );
						Database.Instance().Save();
					}
				}
				else if( itemID == "ITEM_NEWCAT" )
				{
					//newly first slot get
					if( TutorialManager.Instance().curTutorial == TutorialManager.Instance().flows[2] )
					{
						// The tutorial always gives this cat. It is unlocked through CatUnlock,
						// not by setting itemState as the other cat branches do.
						itemID = "ITEM_303";//里皇冠猫
						itemData = Database.Instance().GetItemData( itemID );
						slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Cat ) );
						WeaponManager.Instance().weapons[(int)itemData.item.catType].SetLevel(catLevel );
						Database.Instance().CatUnlock( itemData.item.catType );
						WeaponManager.Instance().weapons[(int)itemData.item.catType].newGet = 1;
						MenuSystem.Instance().catsMenu.SetCat( itemData.item.catType );
						Database.Instance().Save();
					}
					else
					{
						// Int arguments select the int overload, so catIndex is 0 to 14, one of
						// the fifteen cat IDs at the front of the list.
						rnd = UnityEngine.Random.Range(0, 15);//normal catttype
						catIndex = (int)rnd;
						itemID = advanceItemIDs[catIndex];
						// An owned cat gives seven copies of its item when its type is Fossil,
						// queued as one entry with num 7. For any other type nothing is granted.
						if(Database.Instance().ItemIsOwned(itemID))
						{
							itemData = Database.Instance().GetItemData( itemID );
							if( itemData.item.type == ItemType.Fossil)
							{
 								slotInfos.Add( new SlotInfo( itemID, 7, false, SlotItemType.Item ) );
								ItemManager.Instance().AddItemToBag( itemData.item, 7);
								Database.Instance().Save();
							}
						}
						else
						{
							itemData = Database.Instance().GetItemData( itemID );
							slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Cat ) );
							// weapons is indexed by catType cast to int, so catType values must
							// line up with weapon positions.
							WeaponManager.Instance().weapons[(int)itemData.item.catType].SetLevel(catLevel );
							WeaponManager.Instance().weapons[(int)itemData.item.catType].itemState = ItemState.Bought;
							WeaponManager.Instance().weapons[(int)itemData.item.catType].newGet = 1;
							MenuSystem.Instance().catsMenu.SetCat( itemData.item.catType );
							Database.Instance().Save();
						}
					}
				}
			}
			else
			{
				itemData = Database.Instance().GetItemData( itemID );
				if( itemData.item.type == ItemType.Fossil )
				{
 					slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Item ) );
					ItemManager.Instance().AddItemToBag( itemData.item );
					Database.Instance().Save();
				}
				else if( itemData.item.type == ItemType.Blueprint )
				{
 					slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Item ) );
					ItemManager.Instance().AddItemToBag( itemData.item );
					Database.Instance().Save();
				}
			}
		}
		else if(slotType == 2)
		{
			slotPanel.isTenGacha = true;
			
			string[] advanceItemIDs = { 	"ITEM_300", "ITEM_301", "ITEM_302", "ITEM_303", 	//normoal cat 1 2 3 4
											"ITEM_304", "ITEM_305", "ITEM_306", "ITEM_307",		//normoal cat 5 6 7 8
											"ITEM_308", "ITEM_309", "ITEM_310", "ITEM_311",		//normoal cat 9 10 11 12
											"ITEM_312", "ITEM_313", "ITEM_314", 				//normoal cat 13 14 15
										    "ITEM_204", "ITEM_205", "ITEM_FISH",// black, rc car, fish
											"ITEM_0","ITEM_1","ITEM_NEWCAT","ITEM_BLACKSHIP" //journal barrel //bullets new cat // black ship
			};
			
			// Eleven rewards: ten weighted rolls like the advance draw, plus a fixed bonus when n
			// is 10.
			for( int n = 0; n < 11; n++ )
			{
				// Bonus: ITEM_204 as a ship if it is not owned. Otherwise it gives the first
				// unowned cat in list order among the first fifteen IDs. If every cat is owned, it
				// gives seven copies of a random cat's item when that item is a Fossil.
				if( n == 10 )
				{
					itemID = "ITEM_204";
					if(Database.Instance().ItemIsOwned(itemID))
					{
						bool foundUnownedCat = false;
						
						for( int j = 0; j < 15; j ++)
						{
							if( !Database.Instance().ItemIsOwned( advanceItemIDs[j] ))
							{
								itemID = advanceItemIDs[j];
								foundUnownedCat = true;
								break;
							}
						}
						
						if( foundUnownedCat )
						{
							itemData = Database.Instance().GetItemData( itemID );
							slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Cat ) );
							WeaponManager.Instance().weapons[(int)itemData.item.catType].SetLevel(catLevel );
							WeaponManager.Instance().weapons[(int)itemData.item.catType].itemState = ItemState.Bought;
							WeaponManager.Instance().weapons[(int)itemData.item.catType].newGet = 1;
							MenuSystem.Instance().catsMenu.SetCat( itemData.item.catType );
							Database.Instance().Save();
						}
						else
						{
							catIndex = UnityEngine.Random.Range(0, 15);//normal catttype
							itemID = advanceItemIDs[catIndex];
							itemData = Database.Instance().GetItemData( itemID );
							
							if( itemData.item.type == ItemType.Fossil)
							{
								slotInfos.Add( new SlotInfo( itemID, 7, false, SlotItemType.Item ) );
								ItemManager.Instance().AddItemToBag( itemData.item, 7);
								Database.Instance().Save();
							}
						}
					}
					else
					{
						itemData = Database.Instance().GetItemData( itemID );
						slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Ship ) );
						Database.Instance().ShipUnlock( itemData.item.shipID );
						Database.Instance().Save();
					}
				}
				else
				{
					// total and addUp are reset for each roll; without this the next roll would
					// start from the previous sums.
					itemID = "";
					total = 0;
					addUp = 0;
				
					for( i = 0; i < advanceItemIDs.Length; i++ )
					{
						if( i >=0 && i <=14 )
						{
							total += 4.24f;
						}
						if( i == advanceItemIDs.Length-2 || i == advanceItemIDs.Length-1)
						{
							total += 5f;
						}
						else
						{
							total += 5.3f;
						}
					}
					rnd = UnityEngine.Random.Range(0, total);
					Debug.Log( rnd );
					
					for( i = 0; i < advanceItemIDs.Length; i++ )
					{
						if( i >=0 && i <=14 )
						{
							addUp += 4.24f;
						}
						if( i == advanceItemIDs.Length-2 || i == advanceItemIDs.Length-1)
						{
							addUp += 5f;
						}
						else
						{
							addUp += 5.3f;
						}
						
						if( addUp >= rnd )
						{
							itemID = advanceItemIDs[i];
							break;
						}
					}
					Debug.Log( itemID );
					// Same reward rules as the advance draw, but without the tutorial override,
					// which only slotType 1 applies.
					if( itemID == "ITEM_FISH" || itemID == "ITEM_NEWCAT" || itemID == "ITEM_BLACKSHIP" || itemID == "ITEM_0"|| itemID == "ITEM_1")
					{
						if( itemID == "ITEM_FISH")
						{
							slotInfos.Add( new SlotInfo( itemID, 25, false, SlotItemType.Fish ) );
							Database.Instance().AddFish( 25 );
							Database.Instance().Save();
						}
						else if(itemID == "ITEM_0"|| itemID == "ITEM_1")
						{
							itemData = Database.Instance().GetItemData( itemID );
							slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Item ) );
							ItemManager.Instance().AddItemToBag( itemData.item );
							Database.Instance().Save();
						}
						else if( itemID == "ITEM_BLACKSHIP" )
						{
							itemID = "ITEM_204";
							if(Database.Instance().ItemIsOwned(itemID))
							{
								slotInfos.Add( new SlotInfo( itemID, 50, false, SlotItemType.Fish ) );
								Database.Instance().AddFish( 50 );
								Database.Instance().Save();
							}
							else
							{								itemData = Database.Instance().GetItemData( itemID );
								slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Ship ) );
								Database.Instance().ShipUnlock( itemData.item.shipID );
								Database.Instance().Save();
							}
						}
						else if( itemID == "ITEM_NEWCAT" )
						{
							catIndex = UnityEngine.Random.Range(0, 15);//normal catttype
							itemID = advanceItemIDs[catIndex];
							
							if(Database.Instance().ItemIsOwned(itemID))
							{
								itemData = Database.Instance().GetItemData( itemID );
								if( itemData.item.type == ItemType.Fossil)
								{
		 							slotInfos.Add( new SlotInfo( itemID, 7, false, SlotItemType.Item ) );
									ItemManager.Instance().AddItemToBag( itemData.item, 7);
									Database.Instance().Save();
								}
							}
							else
							{
								itemData = Database.Instance().GetItemData( itemID );
								slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Cat ) );
								WeaponManager.Instance().weapons[(int)itemData.item.catType].SetLevel(catLevel );
								WeaponManager.Instance().weapons[(int)itemData.item.catType].itemState = ItemState.Bought;
								WeaponManager.Instance().weapons[(int)itemData.item.catType].newGet = 1;
								MenuSystem.Instance().catsMenu.SetCat( itemData.item.catType );
								Database.Instance().Save();
							}
						}
					}
					else
					{
						itemData = Database.Instance().GetItemData( itemID );
						if( itemData.item.type == ItemType.Fossil )
						{
		 					slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Item ) );
							ItemManager.Instance().AddItemToBag( itemData.item );
							Database.Instance().Save();
						}
						else if( itemData.item.type == ItemType.Blueprint )
						{
		 					slotInfos.Add( new SlotInfo( itemID, 1, false, SlotItemType.Item ) );
							ItemManager.Instance().AddItemToBag( itemData.item );
							Database.Instance().Save();
						}
					}
				}
			}
		}
		
		// Refreshes the labels, reports the draw to the daily mission check and saves once more
		// after all the grants.
		RefreshMenu();
		DailyMissionManager.Instance().DailyMissionCheck_GetCat();
		Database.Instance().Save();
	}

	/// <summary>
	/// Shows the front entry of slotInfos through the matching slotPanel method and removes it.
	/// Each call handles one reward, and an empty queue does nothing. Item and Cat entries are
	/// looked up again by itemID.
	/// </summary>
	public virtual void ShowGetCat()
	{
		if( slotInfos.Count == 0 )
		{
			return;
		}
		
		string itemID = slotInfos[0].itemID;
		int num = slotInfos[0].num;
		bool showText = slotInfos[0].showText;
		SlotItemType itemType = slotInfos[0].type;
		ItemData itemData = null;
		
		if( itemType == SlotItemType.Item )
		{
			itemData = Database.Instance().GetItemData( itemID );
			slotPanel.ShowNewItem( itemData, num );
		}
		else if( itemType == SlotItemType.Cat )
		{
			itemData = Database.Instance().GetItemData( itemID );
			slotPanel.ShowNewCat( itemData.item.catType, showText );
		}
		else if( itemType == SlotItemType.Coin )
		{
			slotPanel.ShowNewCoins( num );
		}
		else if( itemType == SlotItemType.Fish )
		{
			slotPanel.ShowNewFish( num );
		}
		else if( itemType == SlotItemType.Ship )
		{
			// Ship rewards always call ShowNewShip with 4, whatever itemID was granted.
			slotPanel.ShowNewShip( 4 );
		}
		
		slotInfos.RemoveAt( 0 );
		
		// Labels are refreshed after each shown reward.
		RefreshMenu();
	}
	
	public override void SlideToReadyMenu()
	{
		SlideTo( MenuSystem.Instance().readyMenu );
	}

	/// <summary>
	/// Back key handler: goes to the cats menu when stage is 0. Otherwise it registers itself again
	/// so that the next back press is handled too.
	/// </summary>
	public virtual void SlideToCatsMenu()
	{
		if( stage == 0 )
		{
			SlideTo( MenuSystem.Instance().catsMenu );
		}
		else
		{
			InputManager.Instance().ClearBackFunction();
			InputManager.Instance().AddBackFunction( SlideToCatsMenu );
		}
	}
}
