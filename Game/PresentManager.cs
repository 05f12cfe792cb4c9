/*
 * Tracks which of seven presents the player has claimed and grants their rewards. Claim flags live
 * in Database.player.presentInfo as a bitmask, where bit i set means present i is claimed;
 * LoadPresentInfo rebuilds presentGot from it, SavePresentInfo writes it back, and the getters
 * reload before reading. GetPresent grants index 0 directly through PresentGot and sends the
 * others to ShopManager.BuySpecialPack. The cat presents draw three cats, mark them bought and
 * feed them one at a time to the slot panel through ShowCatSlot. A one-hour window, started by
 * InitPresent and stored in PlayerPrefs, is checked by CheckPresent and GetPresentTimeLeft.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class PresentManager : MonoBehaviour
{
	[NonSerialized]
	private static PresentManager instance;

	[HideInInspector]
	public int MAX_PRESENT_NUM;

	[HideInInspector]
	public int FREE_PRESENT_INDEX;

	[HideInInspector]
	public int NEWBIE_PRESENT_INDEX;

	[HideInInspector]
	public int CAT_PRESENT_INDEX;

	[HideInInspector]
	public int SHIP_PRESENT_INDEX;

	[HideInInspector]
	public int DEFAULT_CAT_LEVEL;

	private bool[] presentGot;

	private List<CatSlotInfo> catSlotInfoList;

	private int catSlotIndex;

	public string[] presentText;

	public bool PopUpAtStart;

	public bool PopUpInLevel;

	public bool ShowInResult;

	public string TextShow;

	public DateTime presentStartTime;

	public PresentManager()
	{
		this.TextShow = string.Empty;
	}

	/// <summary>
	/// Finds the scene's PresentManager on the first call and caches it; returns null if there is
	/// none.
	/// </summary>
	public static PresentManager Instance()
	{
		if (PresentManager.instance == null)
		{
			PresentManager.instance = (UnityEngine.Object.FindObjectOfType(typeof(PresentManager)) as PresentManager);
		}
		return PresentManager.instance;
	}

	/// <summary>
	/// The index constants are assigned here, not in the constructor, so MAX_PRESENT_NUM is zero
	/// until Start runs, and every loop and clamp on it depends on that.
	/// </summary>
	public virtual void Start()
	{
		this.MAX_PRESENT_NUM = 7;
		this.FREE_PRESENT_INDEX = 0;
		this.NEWBIE_PRESENT_INDEX = 1;
		this.CAT_PRESENT_INDEX = 2;
		this.SHIP_PRESENT_INDEX = 4;
		this.DEFAULT_CAT_LEVEL = 0;
		// If the key is missing or the text does not parse, presentStartTime stays at
		// DateTime.MinValue, so the elapsed time is huge and CheckPresent returns false outside
		// debug mode.
		string @string = PlayerPrefs.GetString("PresentStartTime");
		if (@string != string.Empty)
		{
			DateTime.TryParse(@string, out this.presentStartTime);
		}
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Reloads from the database, then counts the set flags, e.g. presentInfo 5 (binary 101) gives
	/// 2.
	/// </summary>
	public virtual int GetPresentGotNum()
	{
		int gotNum = 0;
		LoadPresentInfo();
		int i = 0;
		while (i < this.MAX_PRESENT_NUM)
		{
			if (this.presentGot[i])
			{
				gotNum++;
			}
			i++;
		}
		return gotNum;
	}

	/// <summary>
	/// Complement of GetPresentGotNum within MAX_PRESENT_NUM.
	/// </summary>
	public virtual int GetPresentNotGotNum()
	{
		int notGotNum = 0;
		LoadPresentInfo();
		int i = 0;
		while (i < this.MAX_PRESENT_NUM)
		{
			if (!this.presentGot[i])
			{
				notGotNum++;
			}
			i++;
		}
		return notGotNum;
	}

	/// <summary>
	/// Out-of-range types are clamped to the nearest valid index, e.g. a value of 9 reads present
	/// 6.
	/// </summary>
	public virtual bool GetPresentGot(PresentType _type)
	{
		this.LoadPresentInfo();
		int num = Mathf.Clamp((int)_type, 0, this.MAX_PRESENT_NUM - 1);
		return this.presentGot[num];
	}

	public virtual bool GetShipPresentGot()
	{
		return this.GetPresentGot((PresentType)this.SHIP_PRESENT_INDEX);
	}

	public virtual bool GetCatPresentGot()
	{
		return this.GetPresentGot((PresentType)this.CAT_PRESENT_INDEX);
	}

	public virtual void GetPresent(PresentType _type)
	{
		int num = Mathf.Clamp((int)_type, 0, this.MAX_PRESENT_NUM - 1);
		if (num == 0)
		{
			this.PresentGot(PresentType.Free);
		}
		else
		{
			ShopManager.Instance().BuySpecialPack(num);
		}
	}

	/// <summary>
	/// Rewards are granted only the first time for an index, and then its flag is set; a repeat
	/// call skips the rewards but still runs the tutorial check, the save and the menu refreshes.
	/// presentGot must already be loaded, since nothing here reloads it before reading.
	/// </summary>
	public virtual void PresentGot(PresentType _type)
	{
		PresentManager presentManager = this;
		MenuSystem menuSystem = MenuSystem.Instance();
		int index = Mathf.Clamp((int)_type, 0, this.MAX_PRESENT_NUM - 1);
		ItemManager itemManager = ItemManager.Instance();
		Database database = Database.Instance();
		DebugMgr.Log(RuntimeServices.op_Addition("index: ", index));
		DebugMgr.Log(RuntimeServices.op_Addition("presentGot[index]: ", this.presentGot[index]));
		if (!this.presentGot[index])
		{
			AudioManager.Instance().PlaySound(AudioManager.Instance().upgradeClip);
			int i = index;
			switch (i)
			{
			case 0:
				itemManager.AddItemToBag(database.GetItemData("ITEM_1").item, 5);
				itemManager.AddItemToBag(database.GetItemData("ITEM_0").item, 5);
				presentManager.ShowPresentContent((PresentType)index);
				break;
			case 1:
				database.AddFish(50);
				database.AddCoins(50000);
				itemManager.AddItemToBag(database.GetItemData("ITEM_2").item, 2);
				itemManager.AddItemToBag(database.GetItemData("ITEM_3").item, 2);
				itemManager.AddItemToBag(database.GetItemData("ITEM_0").item, 5);
				presentManager.ShowPresentContent((PresentType)index);
				break;
			// The cat presents defer their message: the slot panel runs the closure from
			// ShowPresentContentFunc after it hides.
			case 2:
				DebugMgr.Log("case 2: GetThreeRandomCats");
				presentManager.GetThreeRandomCats();
				menuSystem.slotPanel.afterHideMenuFunc = presentManager.ShowPresentContentFunc((PresentType)index);
				break;
			case 3:
				presentManager.GetThreeRandomCats();
				menuSystem.slotPanel.afterHideMenuFunc = presentManager.ShowPresentContentFunc((PresentType)index);
				database.AddFish(200);
				database.AddCoins(10000);
				itemManager.AddItemToBag(database.GetItemData("ITEM_1").item, 15);
				break;
			case 4:
				database.ShipUnlock(100001);
				database.AddFish(300);
				itemManager.AddItemToBag(database.GetItemData("ITEM_1").item, 30);
				itemManager.AddItemToBag(database.GetItemData("ITEM_0").item, 10);
				presentManager.ShowPresentContent((PresentType)index);
				break;
			case 5:
				database.AddFish(500);
				itemManager.AddItemToBag(database.GetItemData("ITEM_1").item, 10);
				itemManager.AddItemToBag(database.GetItemData("ITEM_0").item, 10);
				presentManager.ShowPresentContent((PresentType)index);
				break;
			// Index 6 posts its own purchase message instead of ShowPresentContent and swaps the
			// fish panel's first shop button for its grey button.
			case 6:
			{
				database.AddFish(12);
				AudioManager audioManager = AudioManager.Instance();
				audioManager.PlaySound(audioManager.upgradeClip);
				string data = Language.Get("BuySucessTip", "Tip");
				string arg = Language.Get("fish", "Menu");
				MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(data, "12", arg));
				MenuSystem.Instance().fishPanel.shopItemBtns[0].gameObject.SetActive(false);
				MenuSystem.Instance().fishPanel.greyBtn.gameObject.SetActive(true);
				break;
			}
			}
			this.presentGot[index] = true;
		}
		// The free present also advances the GetGift tutorial stage, even if it was already
		// claimed, and points the present menu at the newbie present.
		if (index == 0 && TutorialManager.Instance().InTutorial(TutorialStage.GetGift))
		{
			Stats.Analytics.LogEvent("GetFreePresentInTutorial");
			TutorialManager.Instance().curTutorial.NextStage();
			menuSystem.presentMenu.SetIndex(this.NEWBIE_PRESENT_INDEX);
		}
		this.SavePresentInfo();
		menuSystem.presentMenu.RefreshMenu();
		menuSystem.singlePresentMenu.AfterGetPresent();
	}

	/// <summary>
	/// Adds 2^i for each claimed index, e.g. claimed 0, 2 and 4 gives 1 + 4 + 16 = 21.
	/// </summary>
	public virtual void SavePresentInfo()
	{
		bool flag = true;
		Database database = Database.Instance();
		int num = 0;
		int num2 = 0;
		while (num2 < this.MAX_PRESENT_NUM)
		{
			if (this.presentGot[num2] == flag)
			{
				num = (int)((float)num + Mathf.Pow(2f, (float)num2));
			}
			num2++;
		}
		database.player.presentInfo = num;
		database.Save();
	}

	/// <summary>
	/// Decodes from the highest bit down, e.g. 21 sets flag 4 (remainder 5), then 2 (remainder 1),
	/// then 0. The array is replaced on each call, so unsaved in-memory flags are dropped.
	/// </summary>
	public virtual void LoadPresentInfo()
	{
		Database database = Database.Instance();
		int presentInfo = database.player.presentInfo;
		this.presentGot = new bool[this.MAX_PRESENT_NUM];
		int num = this.MAX_PRESENT_NUM - 1;
		while (num >= 0)
		{
			if (presentInfo >= Mathf.Pow(2f, (float)num))
			{
				presentInfo -= (int)Mathf.Pow(2f, (float)num);
				this.presentGot[num] = true;
			}
			num--;
		}
	}

	/// <summary>
	/// Starts the one-hour window now and stores it as text that Start later parses.
	/// </summary>
	public virtual void InitPresent()
	{
		this.presentStartTime = DateTime.Now;
		PlayerPrefs.SetString("PresentStartTime", this.presentStartTime.ToString());
	}

	/// <summary>
	/// True while at most 60 minutes have passed since presentStartTime, e.g. 59.5 passes and 61
	/// fails; in debug mode it always passes.
	/// </summary>
	public virtual bool CheckPresent()
	{
		bool result;
		if (DebugMgr.IsOn)
		{
			result = true;
		}
		else
		{
			TimeSpan presentTime = this.GetPresentTime();
			result = (presentTime.TotalMinutes <= 60.0);
		}
		return result;
	}

	public virtual TimeSpan GetPresentTime()
	{
		DateTime now = DateTime.Now;
		return now - this.presentStartTime;
	}

	/// <summary>
	/// One hour minus the elapsed time; it turns negative once the window has passed.
	/// </summary>
	public virtual TimeSpan GetPresentTimeLeft()
	{
		TimeSpan timeSpan = new TimeSpan(1, 0, 0);
		DateTime now = DateTime.Now;
		return timeSpan - (now - this.presentStartTime);
	}

	/// <summary>
	/// Collects weapon types 0 to 14 that are not bought, then makes three draws without repeats;
	/// each drawn cat is set to DEFAULT_CAT_LEVEL, marked bought and flagged as new.
	/// </summary>
	private void GetThreeRandomCats()
	{
		DebugMgr.Log("GetThreeRandomCats");
		MenuSystem menuSystem = MenuSystem.Instance();
		WeaponManager weaponManager = WeaponManager.Instance();
		List<int> notBoughtTypes = new List<int>();
		int typeIndex = 0;
		while (typeIndex < 15)
		{
			if (weaponManager.GetState((WeaponType)typeIndex) != ItemState.Bought)
			{
				notBoughtTypes.Add(typeIndex);
			}
			typeIndex++;
		}
		this.catSlotInfoList = new List<CatSlotInfo>();
		this.catSlotIndex = 0;
		int i = 0;
		while (i < 3)
		{
			if (notBoughtTypes.Count == 0)
			{
				// With no unbought cats left, a random cat from all weapons is picked, repeats
				// allowed, and seven of its items go to the bag instead; the draw is recorded as
				// owned.
				int randomIndex = UnityEngine.Random.Range(0, weaponManager.weapons.Length);
				WeaponType type = weaponManager.weapons[randomIndex].type;
				for (int j = 0; j < 7; j++)
				{
					ItemManager.Instance().AddItemToBag(ItemManager.Instance().GetItemInfoFromCatType(type));
				}
				this.catSlotInfoList.Add(new CatSlotInfo(type, true));
			}
			else
			{
				int listIndex = UnityEngine.Random.Range(0, notBoughtTypes.Count);
				WeaponType weaponType = (WeaponType)notBoughtTypes[listIndex];
				// Evaluated before the state change below, so a type from the not-bought list is
				// recorded as not owned.
				this.catSlotInfoList.Add(new CatSlotInfo(weaponType, WeaponManager.Instance().GetState(weaponType) == ItemState.Bought));
				WeaponManager.Instance().weapons[(int)weaponType].SetLevel(this.DEFAULT_CAT_LEVEL);
				WeaponManager.Instance().weapons[(int)weaponType].itemState = ItemState.Bought;
				WeaponManager.Instance().weapons[(int)weaponType].newGet = 1;
				MenuSystem.Instance().catsMenu.SetCat(weaponType);
				notBoughtTypes.RemoveAt(listIndex);
			}
			i++;
		}
		// Saves once after all three draws, sets the slot panel to 3 times with ShowCatSlot as its
		// next-cat callback, and shows the first cat directly.
		Database.Instance().Save();
		menuSystem.slotPanel.isTenGacha = true;
		menuSystem.slotPanel.times = 3;
		menuSystem.slotPanel.showNewItemFunc = this.ShowCatSlot;
		this.ShowCatSlot();
	}

	/// <summary>
	/// Each call consumes one of the three entries recorded by GetThreeRandomCats, so it can run at
	/// most three times per draw.
	/// </summary>
	public virtual void ShowCatSlot()
	{
		DebugMgr.Log("ShowCatSlot");
		MenuSystem menuSystem = MenuSystem.Instance();
		CatSlotInfo catSlotInfo = this.catSlotInfoList[this.catSlotIndex];
		menuSystem.slotPanel.ShowNewCat(catSlotInfo.weaponType, catSlotInfo.isOwned);
		this.catSlotIndex++;
	}

	/// <summary>
	/// The message is the localized prefix, a newline, then presentText[index], so presentText
	/// needs an entry for each index shown.
	/// </summary>
	private void ShowPresentContent(PresentType _type)
	{
		int index = (int)_type;
		MessageManager messageManager = MessageManager.Instance();
		messageManager.AddMessage(Language.Get("Congratulations", "Menu"), RuntimeServices.op_Addition(RuntimeServices.op_Addition(Language.Get("YouHaveGot", "Tip"), "\n"), this.presentText[index]));
	}

	/// <summary>
	/// Captures index in a closure so the message can be shown later, once the slot panel hides.
	/// </summary>
	private Action ShowPresentContentFunc(PresentType _type)
	{
		int index = (int)_type;
		return delegate
		{
			this.ShowPresentContent((PresentType)index);
		};
	}
}
