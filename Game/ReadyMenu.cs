/*
 * Runs the hub menu shown before play. Start binds each button's releaseFunc to a menu, panel or
 * unlock tip. ShowMenu runs on every opening: it advances tutorial flows, sets the back key, gates
 * the cat, cat-slot, ship and item buttons on tutorial flags, triggers the daily-reward and
 * present pop-ups, and refreshes badges. UpdateAllButtons and its helpers read manager singletons
 * to recompute badge numbers, flags and the vertical layout of the side buttons; ShowMenu calls
 * it, and so does the activity flow once its request ends. That flow uses two coroutines: one
 * requests data, and the other polls until the request completes or the waiting panel closes.
 */
using System.Collections;

[System.Serializable]
public class ReadyMenu : GameMenu {
    public CustomButton catsBtn;
    public CustomButton shipsBtn;
    public CustomButton itemBtn;
    public CustomButton bagBtn;
    public CustomButton catSlotBtn;
    public CustomButton bLevel;
    public CustomButton leaderboardBtn;
    public CustomButton dailyMissionBtn;
    public CustomButton discountBtn; // 鉴定
    public CustomButton readyBtn;
    public CustomButton backBtn;
    public CustomButton synBtn;
    public CustomButton subshipBtn;
    public CustomButton presentBtn;
    public CustomButton optionBtn;

    public UnityEngine.GameObject liBaoObj;
    public CustomButton catsEmptyBtn;
    public CustomButton shipsEmptyBtn;
    public CustomButton itemEmptyBtn;
    public CustomButton catSlotEmptyBtn;
    public CustomButton discountBtn2; // 鉴定
    public CustomButton storyModeBtn;
    public CustomButton dailyRewardBtn;
    public CustomButton activityBtn;

    /// <summary>
    /// Its changedFunc is bound to ScrollingChanged by Init on every ShowMenu, not in Start.
    /// </summary>
    public ShipSelectBoard shipSelectBoard;
    public BagPanel bagPanel;
    public MapPreview mapPreview;
    public DiscountPanel discountPanel; // 鉴定面板
    public DailyMissionPanel dailyMissionPanel;
    public OptionPanel optionMenu;

    /// <summary>
    /// The new-cat and new-level markers are toggled on each ShowMenu from WeaponManager.CheckNew
    /// and Database.CheckNewLevel.
    /// </summary>
    public UnityEngine.GameObject sNewCat;
    public UnityEngine.GameObject sNewShip; // 船
    public UnityEngine.GameObject sNewLevel; // 新地图

    public UIButtonNum presentBtnNum;
    public exSpriteFont presentTimeText;
    public UIButtonNum dailyMissionBtnNum;
    public UIButtonNum activityBtnNum;

    public UnityEngine.GameObject bagBtnNew;
    public UnityEngine.GameObject bagBtnFlag;

    private int showTimes; // 打开ready menu的次数

    #region Override Menu

    public override void Awake() {
        // Starting at zero lets ShowMenu show the start-up present pop-up once, on the first
        // non-tutorial opening after load.
        showTimes = 0;
    }

    public override void Start() {
        MenuSystem ui = MenuSystem.Instance();

        // The empty buttons bound below sit in the same slots as the real buttons; ShowMenu
        // decides which one receives taps by toggling the real button and the empty button's
        // collider.
        catsBtn.releaseFunc = SlideToCatMenu;
        shipsBtn.releaseFunc = ui.shipUpgradeMenu.ShowMenu;
        itemBtn.releaseFunc = ui.itemPanel.ShowMenu;
        bagBtn.releaseFunc = bagPanel.ShowMenu;
        catSlotBtn.releaseFunc = SlideToCatSlotMenu;
        readyBtn.releaseFunc = ui.readyPanel.ShowMenu;
        backBtn.releaseFunc = FadeToTitleMenu;
        optionBtn.releaseFunc = optionMenu.ShowMenu;

        catsEmptyBtn.releaseFunc = ShowCatsUnlock;
        shipsEmptyBtn.releaseFunc = ShowShipsUnlock;
        itemEmptyBtn.releaseFunc = ShowItemUnlock;
        catSlotEmptyBtn.releaseFunc = ShowCatSlotUnlock;

        // bLevel invokes the ConfigHelper request directly; ShowMenu hides it for players below
        // level 5.
        bLevel.releaseFunc = ConfigHelper.Instance().CallRequestDailyLevel;

        subshipBtn.releaseFunc = ui.subshipMenu.ShowMenu;

        leaderboardBtn.releaseFunc = ShowLeaderboard;

        // 鉴定
        discountBtn2.releaseFunc = ui.fishPanel.ShowMenu;
        storyModeBtn.releaseFunc = SlideToStoryModeMenu;
        
        // 每日登陆奖励
        dailyRewardBtn.gameObject.SetActive(false);
        // activityBtn is hidden here but re-enabled a few lines below, so it ends Start active
        // while dailyRewardBtn stays hidden.
        activityBtn.gameObject.SetActive(false);
        dailyRewardBtn.releaseFunc = MenuSystem.Instance().dailyRewardPanel.ShowMenu;

        dailyMissionBtn.releaseFunc = ActiveDailyMissionPanel;
         
        activityBtn.gameObject.SetActive(true);
        activityBtn.releaseFunc = ShowActivityPanel;
        leaderboardBtn.gameObject.SetActive(false);//通知临时关闭该功能

    }
    
    /// <summary>
    /// The panel is activated directly rather than through a ShowMenu call, and the date-time
    /// request coroutine is hosted by this menu, so it stops if this menu's GameObject is
    /// deactivated.
    /// </summary>
    public virtual void ActiveDailyMissionPanel() {
        dailyMissionPanel.gameObject.SetActive(true);
        StartCoroutine(ConfigHelper.Instance().DoRequestDateTime());
        Stats.Analytics.LogEvent("ClickDailyMissionPanelBtn");
    }

    public virtual void ShowActivityPanel() {
        MenuSystem ui = MenuSystem.Instance();
        ActivityManager actMgr = ActivityManager.Instance();

        // With no network the request is never started and the waiting panel never shown; only an
        // error message is queued.
        if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable) {
            MessageManager.Instance().AddMessage(Language.Get("Error", "Menu"), Language.Get("CannotConnectNetwork", "Tip"));
            return;
        }
        StartCoroutine(actMgr.RequestAvailableActivities());
        ui.waitingPanel.ShowMenu();
        ui.waitingPanel.ShowCloseBtn();

        // This is started after the waiting panel is shown because the coroutine treats an
        // inactive waiting panel as the user cancelling.
        StartCoroutine(AfterShowActivityPanel());
    }

    IEnumerator AfterShowActivityPanel() {
        MenuSystem ui = MenuSystem.Instance();
        ActivityManager actMgr = ActivityManager.Instance();
        // Polls once per frame until the request reports done or the waiting panel is closed, for
        // example through the close button enabled in ShowActivityPanel.
        while (!actMgr.GetRequestIsDone() && ui.waitingPanel.gameObject.activeInHierarchy) {
            yield return null;
        }
        // If the panel was already closed, the request is abandoned silently: no activity panel
        // and no message, only the button refresh below.
        if (ui.waitingPanel.gameObject.activeInHierarchy) {
            ui.waitingPanel.HideMenu();
            // An empty error string means success. The two known error codes map to specific tips,
            // and any other value is reported as a network failure.
            if (actMgr.GetError() == string.Empty) {
                ui.activityPanel.ShowMenu();
            } else {
                string err = actMgr.GetError();
                if (err == "JsonDecodeFailed") {
                    MessageManager.Instance().AddMessage(Language.Get("Error", "Menu"), Language.Get("DataReadError", "Tip"));
                } else if (err == "ResultIsNull") {
                    MessageManager.Instance().AddMessage(Language.Get("Error", "Menu"), Language.Get("NoActivity", "Tip"));
                } else {
                    MessageManager.Instance().AddMessage(Language.Get("Error", "Menu"), Language.Get("CannotConnectNetwork", "Tip"));
                }
            }
        }
        // Runs on both success and cancel, so unread and reward badges reflect whatever the
        // request loaded.
        UpdateAllButtons();
    }
    /// <summary>
    /// The four unlock tips share one format: the shown number is unlockIndex minus the current
    /// mission index. With unlockIndex 4 and curMissionIndex 1, the tip receives 3.
    /// </summary>
    public virtual void ShowCatsUnlock() {
        MissionManager missionMgr = MissionManager.Instance();
        int curMissionIndex = missionMgr.curMissionIndex;
        int unlockIndex = 1;

        string unlockTip = Language.Get("UnlockTip1", "Tip");
        MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(unlockTip, unlockIndex - curMissionIndex));
    }

    public virtual void ShowCatSlotUnlock() {
        MissionManager missionMgr = MissionManager.Instance();
        int curMissionIndex = missionMgr.curMissionIndex;
        int unlockIndex = 3;

        string unlockTip = Language.Get("UnlockTip1", "Tip");
        MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(unlockTip, unlockIndex - curMissionIndex));
    }

    public virtual void ShowShipsUnlock() {
        MissionManager missionMgr = MissionManager.Instance();
        int curMissionIndex = missionMgr.curMissionIndex;
        int unlockIndex = 4;

        string unlockTip = Language.Get("UnlockTip1", "Tip");
        MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(unlockTip, unlockIndex - curMissionIndex));
    }

    public virtual void ShowItemUnlock() {
        MissionManager missionMgr = MissionManager.Instance();
        int curMissionIndex = missionMgr.curMissionIndex;
        int unlockIndex = 4;

        string unlockTip = Language.Get("UnlockTip1", "Tip");
        MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(unlockTip, unlockIndex - curMissionIndex));
    }

    public virtual void ShowLeaderboard() {
    }

    /// <summary>
    /// The cat menu opens when tutorial flag 1 is zero or the UpgradeCat tutorial is running;
    /// otherwise the same unlock tip as ShowCatsUnlock is shown, computed with index 1.
    /// </summary>
    public virtual void SlideToCatMenu() {
        MenuSystem ui = MenuSystem.Instance();

        if (Database.Instance().tutorials[1] == 0 || TutorialManager.Instance().InTutorial(TutorialStage.UpgradeCat)) {
            SlideTo(ui.catsMenu);
            if (TutorialManager.Instance().InTutorial(TutorialStage.UpgradeCat)) {
                Stats.Analytics.LogEvent("TapCatMenuInTutorial");
            }
        } else {
            int curMissionIndex = MissionManager.Instance().curMissionIndex;
            int unlockIndex = 1;

            string unlockTip = Language.Get("UnlockTip1", "Tip");
            MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(unlockTip, unlockIndex - curMissionIndex));
        }
    }

    public virtual void SlideToCatSlotMenu() {
        if (Database.Instance().tutorials[2] == 0 || TutorialManager.Instance().InTutorial(TutorialStage.SlotCat)) {
            MenuSystem ui = MenuSystem.Instance();
            // The cat slot menu's back button is rebound before sliding, so backing out of that
            // menu slides back to this one.
            ui.catSlotMenu.backBtn.releaseFunc = ui.catSlotMenu.SlideToReadyMenu;
            SlideTo(ui.catSlotMenu);
        } else {
            int curMissionIndex = MissionManager.Instance().curMissionIndex;
            int unlockIndex = 3;

            string unlockTip = Language.Get("UnlockTip1", "Tip");
            MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(unlockTip, unlockIndex - curMissionIndex));
        }
    }

    public virtual void SlideToStoryModeMenu() {
        MenuSystem ui = MenuSystem.Instance();

        //出发教程点击关卡选择
        if (TutorialManager.Instance().InTutorial(TutorialStage.Departure)
            || TutorialManager.Instance().InTutorial(TutorialStage.SelectNewCat)) {
            Stats.Analytics.LogEvent("TapSelectLevelInTutorial");
            TutorialManager.Instance().curTutorial.NextStage();
        }

        SlideTo(ui.storyModeMenu);
    }

    public override void HideMenu() {
        base.HideMenu();
    }

    private void Init() {
        shipSelectBoard.changedFunc = ScrollingChanged;
    }

    public override void ShowMenu() {
        // Cat moods are refreshed before any tutorial check or button update reads the database.
        Database.Instance().UpdateCatsMood();
        
        TutorialManager tutMgr = TutorialManager.Instance();
        MenuSystem ui = MenuSystem.Instance();
        Database database = Database.Instance();
        
        // Only when CheckTutorialGift is false are the five other checks evaluated, left to right,
        // stopping at the first true one. Only if all five are false is the exchange check tried;
        // when it passes, flow 10 becomes the current tutorial and starts.
        if(tutMgr.CheckTutorialGift() == true) {
        }
        else if(!tutMgr.CheckTutorialUpgradeCat()
            && !tutMgr.CheckTutorialFeedCat()
            && !tutMgr.CheckTutorialUpgradeShip()
            && !tutMgr.CheckTutorialSlotCat()
            && !tutMgr.CheckTutorialSelectNewCat()) {
            if(tutMgr.CheckExchangeNewCat()) {
                tutMgr.curTutorial = tutMgr.flows[10];
                tutMgr.curTutorial.StartTutorial();
            } else if(tutMgr.CheckTutorialItem() == true) {
            }
        }

        base.ShowMenu();

        // Clearing first leaves FadeToTitleMenu as the only back handler while this menu is open.
        InputManager.Instance().ClearBackFunction();
        InputManager.Instance().AddBackFunction(FadeToTitleMenu);

        #region init function
        Init();
        #endregion

        if (ui.lastMenu != ui.titleMenu && ui.lastMenu != ui.readyMenu && !TutorialManager.Instance().InTutorial()
            && (Stats.Analytics.ShowAds(Stats.ECBLocation.advertisement) || (Stats.Analytics.adsOn && UnityEngine.Random.value < 0.3f))) {

        }

        if (ui.lastMenu == ui.titleMenu && !TutorialManager.Instance().InTutorial()) {
        }

        if (ui.lastMenu == ui.readyMenu && !TutorialManager.Instance().InTutorial()) {
        }

        // Each gate below follows one pattern: when the tutorial flag is zero or its stage is
        // active, the real button shows and the empty button's collider is off. Otherwise the real
        // button hides and the empty button's collider is on, so taps reach the unlock tip
        // instead.
        if (Database.Instance().tutorials[1] == 0 || TutorialManager.Instance().InTutorial(TutorialStage.UpgradeCat)) {
            catsBtn.gameObject.SetActive(true);
            catsEmptyBtn.gameObject.collider.enabled = false;
        } else {
            catsBtn.gameObject.SetActive(false);
            catsEmptyBtn.gameObject.collider.enabled = true;
        }

        // 检查是否需要领取每日登陆奖励
        if (!TutorialManager.Instance().InTutorial()) {
            if (DailyRewardManager.Instance().LocalCheckDailyReward()) {
                if (Stats.Analytics.DEBUG)
                    UnityEngine.Debug.Log("check daily reward");
                DailyRewardManager.Instance().RequestDateTime();
            }

            // showTimes is only incremented here, so the start-up present pop-up fires at most
            // once per instance, and only if PopUpAtStart is set at that moment.
            if (PresentManager.Instance().PopUpAtStart && showTimes == 0) {
                showTimes++;
                ui.singlePresentMenu.ShowMenuAtStart();
            }
        }

        // Unlike the other gates, this else branch only hides shipsBtn and leaves shipsEmptyBtn's
        // collider in whatever state it already had.
        if (Database.Instance().tutorials[3] == 0 || TutorialManager.Instance().InTutorial(TutorialStage.UpgradeShip)) {
            shipsBtn.gameObject.SetActive(true);
            shipsEmptyBtn.gameObject.collider.enabled = false;
        } else 
            shipsBtn.gameObject.SetActive(false);

        if (Database.Instance().tutorials[2] == 0 || TutorialManager.Instance().InTutorial(TutorialStage.SlotCat)) {
            catSlotBtn.gameObject.SetActive(true);
            catSlotEmptyBtn.gameObject.collider.enabled = false;
        } else {
            catSlotBtn.gameObject.SetActive(false);
            catSlotEmptyBtn.gameObject.collider.enabled = true;
        }

        if (Database.Instance().tutorials[5] == 0) {
            itemBtn.gameObject.SetActive(true);
            itemEmptyBtn.gameObject.collider.enabled = false;
        } else {
            itemBtn.gameObject.SetActive(false);
            itemEmptyBtn.gameObject.collider.enabled = true;
        }

        // The ship board is shown before the button refresh; the subship check at the end reads
        // the database's current ship, not the board's.
        shipSelectBoard.Show();

        UpdateAllButtons();

        if (WeaponManager.Instance().CheckNew())
            sNewCat.SetActive(true);
        else
            sNewCat.SetActive(false);

        if (Database.Instance().CheckNewLevel())
            sNewLevel.SetActive(true);
        else
            sNewLevel.SetActive(false);

        // This only hides bLevel; nothing in this method re-enables it once the player reaches
        // level 5.
        if (Database.Instance().GetPlayerLevel() < 5) {
            bLevel.gameObject.SetActive(false);
        }

        // The subship button needs a bought current ship and player level 3 or higher;
        // ScrollingChanged applies the same rule to the scrolled ship.
        if (database.GetCurShip().itemState != ItemState.Bought || Database.Instance().GetPlayerLevel() < 3) {
            subshipBtn.gameObject.SetActive(false);
        } else {
            subshipBtn.gameObject.SetActive(true);
        }
    }

    public override void Update() {
        base.Update();
    }

    public virtual void UpdateAllButtons() {
        // This must run first because the layout below depends on whether the present button ended
        // up active.
        UpdatePresentBtn();

        dailyMissionBtn.gameObject.SetActive(true);
        // With the present button visible, activity sits at y 90 and daily mission at -90. Without
        // it, both move up 180 to y 270 and y 90, filling the gap.
        if (presentBtn.gameObject.activeInHierarchy) {
            UnityEngine.Vector3 activityPos = activityBtn.transform.localPosition;
            activityPos.y = 90;
            activityBtn.transform.localPosition = activityPos;
            UnityEngine.Vector3 missionPos = dailyMissionBtn.transform.localPosition;
            missionPos.y = -90;
            dailyMissionBtn.transform.localPosition = missionPos;
        } else {
            UnityEngine.Vector3 activityPos = activityBtn.transform.localPosition;
            activityPos.y = 270;
            activityBtn.transform.localPosition = activityPos;
            UnityEngine.Vector3 missionPos = dailyMissionBtn.transform.localPosition;
            missionPos.y = 90;
            dailyMissionBtn.transform.localPosition = missionPos;
        }

        int notReadActivityNum = ActivityManager.Instance().GetNotReadActivityNum();
        bool rewardCollectable = ActivityManager.Instance().IfNotGetReward();

        // Unread activities take precedence: a point badge shows even when a reward is also
        // collectable, and the text badge appears only when nothing is unread.
        activityBtnNum.Hide();
        if (notReadActivityNum != 0) {
            activityBtnNum.ShowPointOnly();
        } else if (rewardCollectable) {
            activityBtnNum.ShowWithText("领");
        } else {
            activityBtnNum.Hide();
        }

        UpdateDailyMissionBtn();
        UpdateBagBtn();
    }

    public virtual void FadeToTitleMenu() {
        MenuSystem ui = MenuSystem.Instance();
        FadeTo(ui.titleMenu);
    }

    public virtual void ScrollingChanged(int _index) {
        // Runs whenever the ship board's selection changes: story mode is offered only for a
        // bought ship, and the subship button also needs player level 3 or higher.
        if (shipSelectBoard.GetCurShip().itemState == ItemState.Bought)
            storyModeBtn.gameObject.SetActive(true);
        else
            storyModeBtn.gameObject.SetActive(false);

        if (shipSelectBoard.GetCurShip().itemState == ItemState.Bought && Database.Instance().GetPlayerLevel() >= 3) {
            subshipBtn.gameObject.SetActive(true);
        } else {
            subshipBtn.gameObject.SetActive(false);
        }
    }

    public virtual void UpdatePresentBtn() {
        MenuSystem ui = MenuSystem.Instance();

        // The badge always shows the count, while the button itself is hidden at zero; the release
        // handler is rebound on every refresh.
        int unGotPresentNum = MenuSystem.Instance().presentMenu.GetPresentNotGotNum();
        presentBtnNum.ShowWithNum(unGotPresentNum);

        if (unGotPresentNum == 0) presentBtn.gameObject.SetActive(false); else presentBtn.gameObject.SetActive(true);
        presentBtn.releaseFunc = ui.presentMenu.ShowMenu;
    }

    public virtual void UpdateBagBtn() {
        bool anyNew = false;
        bool anyRedeemable = false;

        // One pass sets two flags. Any item marked new lights the new marker, and a Fossil item
        // whose count reaches its redeem count while not yet owned lights the redeem flag. For
        // example, num 5, redeemNum 5 and not owned sets the flag.
        for (int i = 0; i < Database.Instance().itemsDataList.Count; ++i) {
            if (Database.Instance().itemsDataList[i].isNew) anyNew = true;
            if (Database.Instance().itemsDataList[i].type == ItemType.Fossil) {
                if (Database.Instance().itemsDataList[i].num >= Database.Instance().itemsDataList[i].redeemNum)
                    if (!Database.Instance().ItemIsOwned(Database.Instance().itemsDataList[i].itemID)) anyRedeemable = true;
            }
        }

        if (anyNew)
            bagBtnNew.SetActive(true);
        else
            bagBtnNew.SetActive(false);

        if (anyRedeemable)
            bagBtnFlag.SetActive(true);
        else
            bagBtnFlag.SetActive(false);
    }

    public virtual void UpdateDailyMissionBtn() {
        bool receivableAward = false;
        int actionPoint = DailyMissionManager.Instance().GetActionPoint();
        // A reward tier is receivable when the action points reach its ap threshold and the tier
        // is not cleared; one such tier is enough.
        for (int i = 0; i < DailyMissionManager.Instance().dailyMissionRewardConfig.configData.Length; ++i) {
            if (actionPoint >= DailyMissionManager.Instance().dailyMissionRewardConfig.configData[i].ap && !DailyMissionManager.Instance().dailyMissionRewardConfig.configData[i].IsClear()) {
                receivableAward = true;
            }
        }

        if (receivableAward) {
            dailyMissionBtnNum.ShowWithText("领");
        } else {
            // Without a receivable reward, the badge shows the missions not yet cleared. For
            // example, 5 missions with 2 clear shows 3.
            var count = DailyMissionManager.Instance().missionList.Length;

            for( int i = 0; i < DailyMissionManager.Instance().missionList.Length; i++ )
            {
                if( DailyMissionManager.Instance().missionList[i].IsClear() )
                    count--;
            }
            dailyMissionBtnNum.ShowWithNum(count);
        }
    }

    #endregion
}
