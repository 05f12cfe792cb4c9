/*
 * Drives the present-pack shop panel. It shows one page per pack in a scrolling strip with a page
 * indicator, marks packs already got, and turns a buy-button press into a
 * PresentManager.GetPresent call with that button's index cast to PresentType. The number of packs
 * shown depends on the carrier SmsBillingAndroid reports: five, three or six. Init reloads present
 * info, refreshes the buy and got buttons, and trims the strip. The menu's index, the page
 * indicator and the strip are kept in step through SetIndex, MoveToIndex and the strip's
 * after-scroll callback.
 */
using UnityEngine;

using System;
using System.Security.Cryptography;
using Boo.Lang;

[Serializable]
public class PresentMenu : BasePanel
{
	public ScrollingBlockList scrollingList;
	public UIPage uiPage;
	public GameObject[] presentBlocks;
	public CustomButton[] presentButtons;
	public exSpriteFont[] presentBtnText;
	public GameObject[] presentGotButtons;
	public exSpriteFont[] presentText;
	public exSpriteFont[] pricesText;
	public CustomButton leftButton;
	public CustomButton rightButton;
	
	/// <summary>
	/// Count of packs shown. Only InitPresentNum sets it, so it stays zero until ShowMenu runs.
	/// RefreshMenu, Init, GetPresentNotGotNum and the index clamps all read it.
	/// </summary>
	private int PRESENT_SHOW_NUM;
	/// <summary>
	/// Page now shown, 0-based, kept equal to what uiPage and scrollingList show.
	/// </summary>
	private int index;

	public override void Awake()
	{
		index = 0;
		
		// Set in Awake so it is in place before any drag ends. A drag that settles on a new block
		// then updates index and the page dots.
		scrollingList.afterSetIndexFunc = AfterScrolling;
	}

	public override void Start()
	{
	    base.Start();
		var presentManager = PresentManager.Instance();
		
		Init();
		
		leftButton.releaseFunc = Left;
		rightButton.releaseFunc = Right;
		
		// Names are matched to pricesText by position, so label i shows the ShopManager price of
		// the i-th name.
		var presentNames = new [] {
			"PresentNewbie",
			"PresentCat",
			"PresentLuxury",
			"PresentShip",
			"PresentFish",
			"PresentSmallFish"
		};
		
		for (int i = 0; i < pricesText.Length; i++)
		{
			pricesText[i].gameObject.SetActive(true);
			pricesText[i].text = string.Format("售价: {0}元", ShopManager.Instance().GetPrice(presentNames[i]));
		}
	}
	
	/// <summary>
	/// Builds one button's callback. Because btnIndex is a parameter, each closure keeps its own
	/// value: the callback built with 2 always calls GetPresent((PresentType)2).
	/// </summary>
	System.Action PresentFunction(int btnIndex)
	{
		var presentManager = PresentManager.Instance();
		
		return delegate {
			presentManager.GetPresent((PresentType)btnIndex);
		};
	}

	public override void ShowMenu()
	{
		var presentManager = PresentManager.Instance();
		
		base.ShowMenu();
		// InitPresentNum must run before Init and before the search below, since both loop up to
		// PRESENT_SHOW_NUM.
		InitPresentNum();
		Init();
		
		var initIndex = 0;
		
		// Opens on the first pack not yet got. For example, with packs 0 and 1 got and 2 not, the
		// menu opens on page 2. If every pack is got, the loop ends at PRESENT_SHOW_NUM and the
		// next check sends the menu to page 0.
		for (initIndex = 0; initIndex < PRESENT_SHOW_NUM; initIndex++)
		{
			if (!presentManager.GetPresentGot((PresentType)initIndex))
			{	
				break;
			}
		}
		
		if (initIndex == PRESENT_SHOW_NUM)
			initIndex = 0;
		
		SetIndex(initIndex);
		
		// During the GetGift tutorial stage, logs the tap and lets the current tutorial step react
		// to the menu opening.
		if (TutorialManager.Instance().InTutorial(TutorialStage.GetGift))
		{
			Stats.Analytics.LogEvent("TapPresentButtonInTutorial");
			TutorialManager.Instance().curTutorial.ShowMenu();
		}
	}
	
	public virtual void ShowMenuWithIndex(int _index)
	{
		base.ShowMenu();
		
		var presentManager = PresentManager.Instance();
		Init();
		
		// Out-of-range input lands on the first or last shown pack; SetIndex clamps the same way
		// again.
		_index = Mathf.Clamp(_index, 0, PRESENT_SHOW_NUM - 1);
		SetIndex(_index);
		
		if (TutorialManager.Instance().InTutorial(TutorialStage.GetGift)) TutorialManager.Instance().curTutorial.ShowMenu();
	}
	
	public virtual void ShowMenuWithRandom()
	{
		base.ShowMenu();
		Init();
		
		// randomIndex starts at 0, so if pack 0 is not got it is kept with no random draw.
		// Otherwise random picks repeat until one lands on a pack not got.
		var randomIndex = 0;
		var presentManager = PresentManager.Instance();
		// If every pack is got, the menu falls back to the first pack, as ShowMenu does.
		while(GetPresentNotGotNum() > 0 && presentManager.GetPresentGot((PresentType)randomIndex))
			randomIndex = UnityEngine.Random.Range(0, PRESENT_SHOW_NUM);
		
		SetIndex(randomIndex);
		
		if (TutorialManager.Instance().InTutorial(TutorialStage.GetGift)) TutorialManager.Instance().curTutorial.ShowMenu();
	}

	public override void HideMenu()
	{
		var menuSystem = MenuSystem.Instance();
		
		base.HideMenu();
		
		// The else-if chain refreshes only the first open screen it finds: a running countdown
		// resumes, a result screen updates its level-up count, the in-game UI shows the story
		// result, and the ready screen updates its present button and ships.
		if (menuSystem.countDownMenu.gameObject.activeInHierarchy)
			PlayerController.Instance().ResumeCountDown();
		else if (menuSystem.resultMenu.gameObject.activeInHierarchy)
			menuSystem.resultMenu.UpdateLevelUpTimes();
		else if (menuSystem.storyModeResultMenu != null && menuSystem.storyModeResultMenu.gameObject.activeInHierarchy)
			menuSystem.resultMenu.UpdateLevelUpTimes();
		else if (menuSystem.inGameUI.gameObject.activeInHierarchy && menuSystem.storyModeResultMenu != null)
			MenuSystem.Instance().storyModeResultMenu.ShowResult();
		else if (menuSystem.readyMenu.gameObject.activeInHierarchy)
		{
			menuSystem.readyMenu.UpdatePresentBtn();
			((ShipBoard)menuSystem.readyMenu.shipSelectBoard).RefreshShips();
		}
	}
	
	public override void RefreshMenu()
	{
		var presentManager = PresentManager.Instance();
		
		// Each shown pack first gets its buy button on and its got marker off; the pair is then
		// swapped for packs already got.
		for (var i = PRESENT_SHOW_NUM-1; i >= 0 ; i--)
		{
			presentButtons[i].gameObject.SetActive(true);
			presentGotButtons[i].gameObject.SetActive(false);
			
			if (presentManager.GetPresentGot((PresentType)i))
			{
				presentButtons[i].gameObject.SetActive(false);
				presentGotButtons[i].gameObject.SetActive(true);
			}
		}
	}
	
	public virtual void SetIndex(int _index)
	{
		var presentManager = PresentManager.Instance();
		
		// Jumps without animation, while MoveToIndex tweens. Both the page dots and the strip get
		// the same clamped index.
		index = Mathf.Clamp(_index, 0, PRESENT_SHOW_NUM - 1);
		
		uiPage.SetIndex(index);
		scrollingList.SetIndex(index);
	}
	
	/// <summary>
	/// Counts down from PRESENT_SHOW_NUM; for example, 6 shown with 2 got returns 4.
	/// </summary>
	public virtual int GetPresentNotGotNum()
	{
		var presentManager = PresentManager.Instance();
		var notGotNum = PRESENT_SHOW_NUM;
		
		for (var i = 0; i < PRESENT_SHOW_NUM; i++)
		{
			if (presentManager.GetPresentGot((PresentType)i)) notGotNum--;
		}
		
		return notGotNum;
	}
	
	public virtual void InitPresentNum()
	{
		if (SmsBillingAndroid.GetMobileType() == (int)MobileType.China_Mobile)
			PRESENT_SHOW_NUM = 5;
		else if (SmsBillingAndroid.GetMobileType() == (int)MobileType.China_Telecom)
			PRESENT_SHOW_NUM = 3;
		else
			PRESENT_SHOW_NUM = 6;
		
		for (var i = 0; i < PRESENT_SHOW_NUM; i++)
		{
			// Only the first PRESENT_SHOW_NUM buttons get a buy callback.
			presentButtons[i].releaseFunc = PresentFunction(i);
		}
	}

	private void Init()
	{
		var presentManager = PresentManager.Instance();
		
		// Present info is reloaded first so RefreshMenu reads current got flags.
		presentManager.LoadPresentInfo();
		RefreshMenu();
		
		// China Mobile hides block 5 and China Telecom hides blocks 3 to 5, and each asks the
		// strip to remove them. Other carriers show PRESENT_SHOW_NUM pages.
		if (SmsBillingAndroid.GetMobileType() == (int)MobileType.China_Mobile)
		{
			uiPage.Init(5);
			presentBlocks[5].SetActive(false);
			scrollingList.RemoveBlock(5);
		}
		else if (SmsBillingAndroid.GetMobileType() == (int)MobileType.China_Telecom)
		{
			uiPage.Init(3);
			presentBlocks[3].SetActive(false);
			presentBlocks[4].SetActive(false);
			presentBlocks[5].SetActive(false);
			scrollingList.RemoveBlock(3);
			scrollingList.RemoveBlock(4);
			scrollingList.RemoveBlock(5);
		}
		else
			uiPage.Init(PRESENT_SHOW_NUM);
		
		// A non-empty TextShow from PresentManager replaces the localized BUY label on every shown
		// button.
		if (presentManager.TextShow != String.Empty)
		{
			for (var i = 0; i < PRESENT_SHOW_NUM; i++)
				presentBtnText[i].text = presentManager.TextShow;
		}
		else
		{
			for (var i = 0; i < PRESENT_SHOW_NUM; i++)
				presentBtnText[i].text = Language.Get("BUY", "Menu");
		}
	}
	
	private void MoveToIndex(int _index)
	{
		var presentManager = PresentManager.Instance();
		
		index = Mathf.Clamp(_index, 0, PRESENT_SHOW_NUM - 1);
		
		uiPage.SetIndex(index);
		scrollingList.MoveToIndex(index);
	}
	
	private void AfterScrolling()
	{
		// After a drag the strip has already chosen the block, so its index is copied back rather
		// than set.
		index = scrollingList.GetIndex();
		uiPage.SetIndex(index);
	}
	
	/// <summary>
	/// Left and Right step one page. MoveToIndex clamps, so Left on page 0 stays on page 0.
	/// </summary>
	private void Left()
	{
		MoveToIndex(index - 1);
	}
	
	private void Right()
	{
		MoveToIndex(index + 1);
	}
}
