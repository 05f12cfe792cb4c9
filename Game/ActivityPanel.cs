/*
 * Drives an activity menu. When shown, it reads the activity list from ActivityManager, gives each
 * activity a tab button, and opens the selected tab's detail page with its dates and a countdown
 * that Update refreshes every frame. Three pages have their own refresh method: cumulative-payment
 * rewards, the seven-day fish plan and the daily-login button. Claim and buy actions follow one
 * pattern: start a server-time refresh coroutine, show the waiting panel, then run a second
 * coroutine that waits for the refresh or for the panel to close, changes the activity's data
 * Hashtable, saves the Database and redraws the page. ShowActivityByIndex and Update share
 * activeIndex and the per-tab arrays that InitActivity fills.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActivityPanel : BasePanel
{
    /// <summary>
    /// Tab buttons indexed by position in the activity list; the loops read the first
    /// MAX_ACTIVITY_NUM entries, so the array needs at least that many.
    /// </summary>
    public CustomButton[]  activityBtns;
    /// <summary>
    /// Detail pages. ShowActivityByIndex hides the first MAX_ACTIVITY_NUM of them, then activates
    /// the one whose index is the activity's type cast to int.
    /// </summary>
    public GameObject[]    activityDetails;
    /// <summary>
    /// Tab titles, indexed like activityBtns.
    /// </summary>
    public exSpriteFont[]  activityTitleTexts;
    public exSpriteFont    activityDescriptionText;
    public exSpriteFont    activityTimeText;
    /// <summary>
    /// Countdown label that Update rewrites every frame.
    /// </summary>
    public exSpriteFont    activityTimeLeftText;
    /// <summary>
    /// Active only while the list holds three activities or fewer.
    /// </summary>
    public GameObject      activitySubship;
    /// <summary>
    /// Unread markers per tab, hidden once PlayerPrefs holds 1 under that activity's id.
    /// </summary>
    public UIButtonNum[]   activityReadButtonNums;
    
    //首冲之类的活动
    public CustomButton[]  activity_01_btns;
    /// <summary>
    /// Button label per reward row; row i matches the i-th ActAddUpPaymentInfo and the data key
    /// "pay" + (i + 1).
    /// </summary>
    public exSpriteFont[]  activity_01_btnTexts;
    public exSpriteFont[]  activity_01_descriptionText;

    //萌猫理财计划
    public CustomButton    activity_02_btn;
    public exSpriteFont    activity_02_btnText;
    public exSpriteFont    activity_02_StatusText;
    public exSpriteFont    activity_02_TipText;
    /// <summary>
    /// Mask over the plan page, shown in every state except when today's reward can be claimed.
    /// </summary>
    public GameObject      activity_02_Mask;
    
    //每日登陆
    public CustomButton    activity_05_btn;
    
    /// <summary>
    /// Bound for the tab loops and size of the three per-tab arrays. InitActivity writes those
    /// arrays by list position, so the activity list is expected to hold at most this many entries.
    /// </summary>
    private int MAX_ACTIVITY_NUM = 5;
    private int ACTIVITY_01_NUM = 4;
    /// <summary>
    /// List position of the selected tab; Update reads it to choose which start and end time to
    /// count against.
    /// </summary>
    private int activeIndex = 0;
    /// <summary>
    /// Per-tab arrays filled by list position in InitActivity. They stay null until the menu is
    /// first shown.
    /// </summary>
    private string[] descriptions;
    private System.DateTime[] actStartTime;
    private System.DateTime[] actEndTime;
    
    public override void Start() 
    {
        base.Start();
        
        activeIndex = 0;
    }
    
    public override void Update()
    {
    	System.TimeSpan interval = new System.TimeSpan();
    	System.DateTime nowTime = ActivityManager.Instance().GetNowTime();
    	// Before InitActivity has run, actStartTime is null, so the countdown label is cleared.
    	if(nowTime != null && actStartTime != null && actStartTime[activeIndex] != null)
    	{
    		// Three states: before the start it counts down to the start, before the end it counts
    		// down to the end, and otherwise it shows expired text. Example: 1 day 2 hours 30
    		// minutes left gives Days=1, Hours=2, Minutes=30, Seconds=0.
    		if(nowTime < actStartTime[activeIndex])
    		{
    			interval = (System.TimeSpan)(actStartTime[activeIndex] - nowTime);
    			activityTimeLeftText.text = string.Format("距离开始: {0}天{1}小时{2}分钟{3}秒", 
    				interval.Days, interval.Hours, interval.Minutes, interval.Seconds);
    		}
    		else if(nowTime < actEndTime[activeIndex])
    		{
    			interval = (System.TimeSpan)(actEndTime[activeIndex] - nowTime);
    			activityTimeLeftText.text = string.Format("距离结束: {0}天{1}小时{2}分钟{3}秒", 
    				interval.Days, interval.Hours, interval.Minutes, interval.Seconds);
    		}
    		else
    		{
    			activityTimeLeftText.text = string.Format("活动已过期");
    		}
    	}
    	else if(activityTimeLeftText != null)
    	{
    		activityTimeLeftText.text = string.Empty;
    	}
    }
    
    public override void ShowMenu() 
    {
        ActivityManager  activityMgr = ActivityManager.Instance();
        
        // With an empty activity list the panel is not opened, and nothing below runs.
        if(activityMgr.GetInfos().Count <= 0) return;
    	
    	base.ShowMenu();
 
    	// InitActivity resets activeIndex to 0, so reopening the menu always selects the first
    	// tab.
    	InitActivity();
        ShowActivityByIndex(activeIndex);
    }
    
    private void InitActivity()
    {
        ActivityManager     activityMgr  = ActivityManager.Instance();
        MenuSpriteManager   sprMgr       = MenuSpriteManager.Instance();
        System.Collections.Generic.List<ActivityInfo> infos = activityMgr.GetInfos();
        int     i;
        
        descriptions = new string[MAX_ACTIVITY_NUM];
        actStartTime = new System.DateTime[MAX_ACTIVITY_NUM];
        actEndTime = new System.DateTime[MAX_ACTIVITY_NUM];
        activeIndex = 0;
        // Every tab is first hidden and marked not alive. Tabs past the current list length then
        // stay off if the list has shrunk since the last opening.
        for (i = 0; i < MAX_ACTIVITY_NUM; i++)
        {
            activityBtns[i].gameObject.SetActive(false);
            activityBtns[i].alive = false;
        }
        
        // Tab i shows the i-th info by list position, whatever its type. Times and description are
        // copied into the per-tab arrays at the same position.
        for (i = 0; i < infos.Count; i++)
        {
            ActivityInfo info = infos[i];
            int index = (int)info.type;
            activityTitleTexts[i].text = info.title;
            activityBtns[i].gameObject.SetActive(true);
            activityBtns[i].alive = true;
            descriptions[i] = info.description;
            actStartTime[i] = info.startTime;
            actEndTime[i] = info.endTime;
            switch (info.type)
            {
                case ActivityType.AddUpPayment:
                    break;
                case ActivityType.FinancialPlan:
                    break;
                case ActivityType.LuckyCatSlot:
                    break;
                case ActivityType.DoubleExperience:
                    break;
                case ActivityType.EveryDayLogin:
                    break;
            }
        }
        // The subship object is shown only when there are three activities or fewer.
        if (infos.Count > 3)
            activitySubship.SetActive(false);
        else
            activitySubship.SetActive(true);
    }
    
    private void ShowActivityByIndex(int _index)
    {
        ActivityManager     activityMgr  = ActivityManager.Instance();
        // Clamps the requested position into the list. Example: index 7 with 3 activities becomes
        // 2.
        int index = Mathf.Clamp(_index, 0, activityMgr.GetInfos().Count - 1);
        int i;
        exSpriteBorder      spriteBorder = null;
        System.DateTime     clickTime; 
        
        ActivityInfo info   = activityMgr.GetInfos()[index];
        int type            = (int)info.type;
        
        activeIndex = index;

        //恢复所有button
        for (i = 0; i < MAX_ACTIVITY_NUM; i++)
        {
            spriteBorder = activityBtns[i].gameObject.GetComponent("exSpriteBorder") as exSpriteBorder;
            if (activityBtns[i].alive)
            {
                MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Blue");
                
                // i is passed as a method argument, so each delegate keeps the value it had at
                // that iteration rather than the loop variable's final value.
                activityBtns[i].releaseFunc = ShowActivityByIndexFunc(i);
            }
            else
            {
                MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Gray");
            }
            
            activityDetails[i].gameObject.SetActive(false);
        }
    	
        //更改被点击button的背景色
        spriteBorder = activityBtns[index].gameObject.GetComponent("exSpriteBorder") as exSpriteBorder;
        // The selected tab turns orange, and its handler is removed below, so clicking it again
        // does nothing.
        MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Orange");
    	
        //去掉button事件
        activityBtns[index].releaseFunc = null;
        
        //显示界面
        activityDetails[type].gameObject.SetActive(true);
        // Description and dates come from the per-tab arrays by list position and are formatted as
        // year-month-day.
        activityDescriptionText.text = descriptions[index];
        activityTimeText.text = string.Format("活动时间: {0} ~ {1}", actStartTime[index].ToString("yyyy-MM-dd"), 
        actEndTime[index].ToString("yyyy-MM-dd"));
        // Only the payment, financial plan and daily login types have a page refresh.
        switch(info.type)
        {
            case ActivityType.AddUpPayment:
                UpdateAddUpPaymentUI();
                break;
            case ActivityType.FinancialPlan:
                UpdateFinancialPlanUI();
                break;
            case ActivityType.LuckyCatSlot:
                break;
            case ActivityType.DoubleExperience:
                break;
            case ActivityType.EveryDayLogin:
                UpdateEveryDayLoginUI();
                break;
        }
        
        // Opening a tab marks it read under its id. The loop then redraws the markers for every
        // tab. Example: with three activities where only the second was ever opened, the first and
        // third show a dot.
        PlayerPrefs.SetInt(info.id, 1);
        for (i = 0; i < activityMgr.GetInfos().Count; i++)
        {
            if (PlayerPrefs.GetInt(activityMgr.GetInfos()[i].id, 0) == 1)
            {
                activityReadButtonNums[i].Hide();
            }
            else
            {
                activityReadButtonNums[i].ShowPointOnly();
            }
        }
    }
    
    /// <summary>
    /// The position arrives boxed as Object and is cast back to int when the delegate runs.
    /// </summary>
    private System.Action ShowActivityByIndexFunc(System.Object _index)
    {
        return delegate {ShowActivityByIndex((int)_index);};
    }

    //首冲经验之类的
    private void UpdateAddUpPaymentUI()
    {
        // Redraws one row per payment tier from the tier list and from this activity's saved claim
        // state. It is called both on tab open and after each claim attempt.
        ActivityManager activityMgr = ActivityManager.Instance();
        ItemManager     itemMgr     = ItemManager.Instance();
        
        System.Collections.Generic.List<ActAddUpPaymentInfo> actAddUpPaymentinfos = 
            activityMgr.GetActAddUpPaymentInfos();
        ActivityInfo    actInfo     = 
            activityMgr.GetActivityInfoByType(ActivityType.AddUpPayment);
        ActivityData    actData     = 
            activityMgr.GetActivityDataByIDAndType(actInfo.id, ActivityType.AddUpPayment);
            
        int i;
        exSpriteBorder  spriteBorder = null;
        ActAddUpPaymentInfo actAddUpPaymentInfo = null;
        string item1Name;
        int item1Num;
        string item2Name;
        int item2Num;
        for (i = 0; i < actAddUpPaymentinfos.Count; i++)
        {
            actAddUpPaymentInfo = actAddUpPaymentinfos[i];
            item1Num = actAddUpPaymentInfo.item1Num;
            item2Num = actAddUpPaymentInfo.item2Num;
            
            // The two slot-ticket keys get fixed names (free spins) instead of an item-name
            // lookup; any other key goes to ItemManager.
            if (actAddUpPaymentInfo.item1 == "ITEM_CRAZYSLOT")
                item1Name = "免费疯狂抽";
            else if (actAddUpPaymentInfo.item1 == "ITEM_ADVANCESLOT")
                item1Name = "免费使劲抽";
            else
                item1Name = itemMgr.GetItemName(actAddUpPaymentInfo.item1);
                
            if (actAddUpPaymentInfo.item2 == "ITEM_CRAZYSLOT")
                item2Name = "免费疯狂抽";
            else if (actAddUpPaymentInfo.item2 == "ITEM_ADVANCESLOT")
                item2Name = "免费使劲抽";
            else
                item2Name = itemMgr.GetItemName(actAddUpPaymentInfo.item2);
                
            // Example: target 30 with items A x2 and B x1 shows "充值30元即送Ax2、Bx1".
            activity_01_descriptionText[i].text = 
                string.Format("充值{0}元即送{1}x{2}、{3}x{4}"
                              , actAddUpPaymentInfo.targetPayment
                              , item1Name
                              , item1Num
                              , item2Name
                              , item2Num);
            
            // Tier state is stored under "pay1", "pay2", … as "NotGot" or "Got". Any other value,
            // including a missing key, leaves that row's button as it was.
            System.Collections.Hashtable    dataHash        = actData.GetData();
            string payString = "pay" + (i + 1);
            spriteBorder = activity_01_btns[i].gameObject.GetComponent("exSpriteBorder") as exSpriteBorder;
	        if((dataHash[payString] as string) == "NotGot")
	        {
	            // A tier can be claimed once the player's total payments between the activity's
	            // start and end reach its target; below that the button is gray with "未达成".
	            if(ShopManager.Instance().GetAddUpPaymentInSomeTime(actInfo.startTime, actInfo.endTime) >= actAddUpPaymentInfo.targetPayment)
	            {
	                MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Blue");
                    activity_01_btns[i].SetEnabled(true);
                    activity_01_btns[i].releaseFunc = AddUpPaymentGetRewardFunc(i);
                    activity_01_btnTexts[i].text = "领取";
	            }
	            else
	            {
	                MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Gray");
                    activity_01_btns[i].SetEnabled(false);
	                activity_01_btns[i].releaseFunc = null;
	                activity_01_btnTexts[i].text = "未达成";
	            }
	        }
	        else if((dataHash[payString] as string) == "Got")
	        {
                MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Gray");
                activity_01_btns[i].SetEnabled(false);
                activity_01_btns[i].releaseFunc = null;
                activity_01_btnTexts[i].text = "已领取";
	        }
        }
    }
    
    /// <summary>
    /// Each call captures its own _index, so every row's handler claims its own tier.
    /// </summary>
    private System.Action AddUpPaymentGetRewardFunc(int _index)
    {
        return delegate {AddUpPaymentGetReward(_index);};
    }
    
    private void AddUpPaymentGetReward(int _index)
    {
        MenuSystem      ui          = MenuSystem.Instance();
        ActivityManager actMgr      = ActivityManager.Instance();
        // The refresh and the waiting panel both have to start before the follow-up coroutine,
        // which waits on whichever finishes first.
        StartCoroutine(actMgr.UpdateCurServerTime());
        ui.waitingPanel.ShowMenu();
        // The close button lets the player dismiss the wait, which cancels the claim in
        // AfterAddUpPaymentGetReward.
        ui.waitingPanel.ShowCloseBtn();
        StartCoroutine(AfterAddUpPaymentGetReward(_index));
    }
    
    private IEnumerator AfterAddUpPaymentGetReward(int _index)
    {
        MenuSystem      ui          = MenuSystem.Instance();
        Database        data        = Database.Instance();
        ItemManager     itemMgr     = ItemManager.Instance();
        ActivityManager actMgr      = ActivityManager.Instance();
        ActivityInfo    actInfo     = actMgr.GetActivityInfoByType(ActivityType.AddUpPayment);
        System.Collections.Generic.List<ActAddUpPaymentInfo> actAddUpPaymentinfoList = 
            actMgr.GetActAddUpPaymentInfos();
        ActivityData    actData     = actMgr.GetActivityDataByIDAndType(actInfo.id, ActivityType.AddUpPayment);
            
        // Yields one frame at a time until the server time has been refreshed or the waiting panel
        // has been closed.
        while(!actMgr.GetUpdateCurServerTimeIsDone()
                && ui.waitingPanel.gameObject.activeInHierarchy) yield return null;
        
        // If the player closed the waiting panel, nothing is granted; the rows are still redrawn
        // at the end.
        if(ui.waitingPanel.gameObject.activeInHierarchy)
        {
            ui.waitingPanel.HideMenu();
            // Strict bounds: a claim exactly at the start or end time is refused with the
            // out-of-time message.
            if(actMgr.GetCurServerTime() > actInfo.startTime && actMgr.GetCurServerTime() < actInfo.endTime)
            {
                    System.Collections.Hashtable    dataHash        = actData.GetData();
                
                    string key   = actAddUpPaymentinfoList[_index].item1;
                    int ticketCount;
                    // Slot tickets are PlayerPrefs counters, clamped at zero. Example: 3 stored
                    // plus item1Num 2 gives 5. Other keys are added to the bag through the
                    // Database item data.
                    if (key == "ITEM_ADVANCESLOT" || key == "ITEM_CRAZYSLOT")
                    {
                        ticketCount = PlayerPrefs.GetInt(key, 0) + actAddUpPaymentinfoList[_index].item1Num;
                        if (ticketCount < 0) ticketCount = 0;
                        PlayerPrefs.SetInt(key, ticketCount);
                    }
                    else
                        itemMgr.AddItemToBag((data.GetItemData(key).item), actAddUpPaymentinfoList[_index].item1Num);
                    key  = actAddUpPaymentinfoList[_index].item2;
                    if (key == "ITEM_ADVANCESLOT" || key == "ITEM_CRAZYSLOT")
                    {
                        ticketCount = PlayerPrefs.GetInt(key, 0) + actAddUpPaymentinfoList[_index].item2Num;
                        if (ticketCount < 0) ticketCount = 0;
                        PlayerPrefs.SetInt(key, ticketCount);
                    }
                    else
                        itemMgr.AddItemToBag((data.GetItemData(key).item), actAddUpPaymentinfoList[_index].item2Num);
                        
                    // Marks the tier claimed in the Hashtable, writes it back with SetData, then
                    // saves the Database so the claim persists.
                    key      = "pay" + (_index+1);
                    dataHash[key] = "Got";
                    actData.SetData(dataHash);
                    
                    data.Save();
                    MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), "领取成功");
            }
            else
            {
                MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), 
                                                      "领取时间在活动时间之外");
            }
                
        }
        // Runs on every path, including a cancelled wait, so the buttons match the saved state.
        UpdateAddUpPaymentUI();
    }
    
    //萌猫 理财计划
    private void UpdateFinancialPlanUI()
    {
        // Sets the plan page's text, mask and button from the server time, the activity window and
        // the saved purchase state.
        ActivityManager activityMgr = ActivityManager.Instance();
        ItemManager     itemMgr     = ItemManager.Instance();
        
        ActivityInfo    actInfo     = 
            activityMgr.GetActivityInfoByType(ActivityType.FinancialPlan);
        ActivityData    actData     = 
            activityMgr.GetActivityDataByIDAndType(actInfo.id, ActivityType.FinancialPlan);
        
        exSpriteBorder  spriteBorder    = activity_02_btn.gameObject.GetComponent("exSpriteBorder") as exSpriteBorder;
        System.Collections.Hashtable    dataHash        = actData.GetData();
        // The data must hold a bool under "bought"; the cast fails if it does not.
        bool bought = (bool)dataHash["bought"];
        int day;
        string dayString;
        string got;
        System.DateTime got_time;
        // States: not started; bought and within seven days (claimable or already claimed today);
        // bought and past seven days; not bought before the end (buy offered); not bought after
        // the end.
        if(activityMgr.GetCurServerTime() > actInfo.startTime)
        {
            if(bought)
            {
            	
                // AfterBuyFinancialPlan stores the purchase time with DateTime.ToString, and it is
                // parsed back here.
                got_time = System.DateTime.Parse((string)dataHash["boughtTime"]);
                // Whole days since purchase; days 0 to 6 map to the keys day1 to day7. Example:
                // bought 3 days 5 hours ago gives day 3, key "day4", and a status of 6 - 3 = 3
                // days remaining.
                day = (activityMgr.GetCurServerTime() - got_time).Days;
                if(day < 7)
                {
                    dayString = "day" + (day + 1);
                    got = dataHash[dayString] as string;
                    if(got == "NotGot")
                    {
                        activity_02_StatusText.text = "您已加入萌猫理财计划，今日可领取：";
                        activity_02_TipText.text = string.Empty;
                        activity_02_Mask.SetActive(false);
                        activity_02_btn.SetEnabled(true);
                        MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Blue");
                        // The button calls GetFinancialPlanReward directly; the claim is checked
                        // again after the server time refresh.
                        activity_02_btn.releaseFunc = GetFinancialPlanReward;
                        activity_02_btnText.text = "领取";
                    }
                    else
                    {
                        activity_02_StatusText.text = string.Format("您已加入萌猫理财计划，剩余{0}天", 6 - day);
                        activity_02_TipText.text = "今日已领取";
                        activity_02_Mask.SetActive(true);
                        activity_02_btn.SetEnabled(false);
                        MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Gray");
                        activity_02_btn.releaseFunc = null;
                        activity_02_btnText.text = "已领取";
                    }
                }
                else//天数已到
                {
                    activity_02_StatusText.text = string.Format("本次萌猫理财计划已结束。");
                    activity_02_TipText.text = "活动已结束";
                    activity_02_Mask.SetActive(true);
                    activity_02_btn.SetEnabled(false);
                    MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Gray");
                    activity_02_btn.releaseFunc = null;
                    activity_02_btnText.text = "领取";
                }
            }
            else if(activityMgr.GetCurServerTime() < actInfo.endTime)
            {
                activity_02_StatusText.text = string.Format("您尚未加入萌猫理财计划。");
                activity_02_TipText.text = "理财计划尚未购买";
                activity_02_Mask.SetActive(true);
                activity_02_btn.SetEnabled(true);
                MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Blue");
                activity_02_btn.releaseFunc = BuyFinancialPlan;
                activity_02_btnText.text = "加入";
            }
            else//超过结束时间
            {
                activity_02_StatusText.text = string.Format("本次萌猫理财计划已结束。");
                activity_02_TipText.text = "活动已结束";
                activity_02_Mask.SetActive(true);
                activity_02_btn.SetEnabled(false);
                MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Gray");
                activity_02_btn.releaseFunc = null;
                activity_02_btnText.text = "领取";
            }
        }
        else    //活动还未开始
        {
            activity_02_StatusText.text = string.Format("本次萌猫理财计划尚未开始。");
            activity_02_TipText.text = "活动未开始";
            activity_02_Mask.SetActive(true);
            activity_02_btn.SetEnabled(false);
            MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Gray");
            activity_02_btn.releaseFunc = null;
            activity_02_btnText.text = "购买";
        } 
    }
    
    /// <summary>
    /// Same refresh-then-wait pattern as the payment claim, leading to AfterGetFinancialPlanReward.
    /// </summary>
    private void GetFinancialPlanReward()
    {
        MenuSystem      ui          = MenuSystem.Instance();
        ActivityManager actMgr      = ActivityManager.Instance();
        StartCoroutine(actMgr.UpdateCurServerTime());
        ui.waitingPanel.ShowMenu();
        ui.waitingPanel.ShowCloseBtn();
        StartCoroutine(AfterGetFinancialPlanReward());
    }
    
    /// <summary>
    /// Reads the plan data before waiting, then grants today's fish only if the waiting panel is
    /// still open once the server time has been refreshed.
    /// </summary>
    private IEnumerator AfterGetFinancialPlanReward()
    {
        MenuSystem      ui          = MenuSystem.Instance();
        ActivityManager actMgr      = ActivityManager.Instance();
        Database        data        = Database.Instance();
        ActivityInfo    actInfo     = actMgr.GetActivityInfoByType(ActivityType.FinancialPlan);
        ActivityData    actData     = actMgr.GetActivityDataByIDAndType(actInfo.id, ActivityType.FinancialPlan);
        System.Collections.Hashtable dataHash = actData.GetData();
        string tempString = null;
        int day;
        string got = null;
        System.DateTime boughtTime;
            
        while(!actMgr.GetUpdateCurServerTimeIsDone()
                && ui.waitingPanel.gameObject.activeInHierarchy) yield return null;
        
        if(ui.waitingPanel.gameObject.activeInHierarchy)
        {
            ui.waitingPanel.HideMenu();
            boughtTime = System.DateTime.Parse((string)dataHash["boughtTime"]);
            day = (actMgr.GetCurServerTime() - boughtTime).Days;

            // A claim is accepted only within seven days of purchase and not before it. Each day
            // key pays 50 fish once.
            if(day < 7 && actMgr.GetCurServerTime() >= boughtTime)
            {
                tempString = "day" + (day + 1);
                got = dataHash[tempString] as string;
                if(got == "NotGot")
                {
                    MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), 
                                                          "已成功领取50鱼");
                    data.AddFish(50);
                    // Marks the day claimed, writes it back and saves the Database together with
                    // the fish change.
                    dataHash[tempString] = "Got";
                    actData.SetData(dataHash);
                    data.Save();
                }
                else
                {
                    MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), 
                                                          "今天奖励已经领取");
                }
            }
            else if(actMgr.GetCurServerTime() < boughtTime)
            {
                MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), 
                                                      "出错：领取时间在购买时间之前");
            }
            else
            {
                MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), 
                                                      "活动已过期");
            }
        }
        // Redraws on every path, including a cancelled wait.
        UpdateFinancialPlanUI();
    }
    
    /// <summary>
    /// Same pattern as the claims, leading to AfterBuyFinancialPlan.
    /// </summary>
    private void BuyFinancialPlan()
    {
        MenuSystem      ui          = MenuSystem.Instance();
        ActivityManager actMgr      = ActivityManager.Instance();
        StartCoroutine(actMgr.UpdateCurServerTime());
        ui.waitingPanel.ShowMenu();
        ui.waitingPanel.ShowCloseBtn();
        StartCoroutine(AfterBuyFinancialPlan());
    }
    
    private IEnumerator AfterBuyFinancialPlan()
    {
        MenuSystem      ui          = MenuSystem.Instance();
        ActivityManager actMgr      = ActivityManager.Instance();
        Database        data        = Database.Instance();
        ActivityInfo    actInfo     = actMgr.GetActivityInfoByType(ActivityType.FinancialPlan);
        ActivityData    actData     = actMgr.GetActivityDataByIDAndType(actInfo.id, ActivityType.FinancialPlan);
        System.Collections.Hashtable dataHash = actData.GetData();
        // The purchase flag is read once, before the wait.
        bool bought = (bool)(dataHash["bought"]);
            
        while(!actMgr.GetUpdateCurServerTimeIsDone()
                && ui.waitingPanel.gameObject.activeInHierarchy) yield return null;
        
        if(ui.waitingPanel.gameObject.activeInHierarchy)
        {
            ui.waitingPanel.HideMenu();
            // Inclusive bounds here, unlike the strict ones in the payment claim.
            if(actMgr.GetCurServerTime() >= actInfo.startTime && 
               actMgr.GetCurServerTime() <= actInfo.endTime)
            {
                if(bought)
                {
                    MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), "该商品已经购买");
                }
                else
                {
                    // The plan costs 200 fish. With less, an error sound plays and the
                    // not-enough-fish panel opens asking for 200.
                    if (data.player.GetFish() < 200)
                    {
                        AudioManager am = AudioManager.Instance();
                        am.PlaySound(am.errorClip);
                        MenuSystem.Instance().notEnoughFishPanel.ShowNotEnoughFishPanel(200);
                    }
                    else
                    {
                        // Deducts the fish, sets the flag and stores the server time as a string
                        // for UpdateFinancialPlanUI to parse, then saves.
                        data.AddFish(-200);
                        dataHash["bought"] = bool.Parse("true");
                        dataHash["boughtTime"] = actMgr.GetCurServerTime().ToString();
                        actData.SetData(dataHash);
                        data.Save();
                        MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), "购买成功！");
                    }
                }
            }
            else if(actMgr.GetCurServerTime() < actInfo.startTime)
            {
                MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), "活动还未开始");
            }
            else
            {
                MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), "活动已经过期");
            }
        }
        // Redraws on every path so the page shows the new purchase state.
        UpdateFinancialPlanUI();
    }
    
    //每日奖励
    private void UpdateEveryDayLoginUI()
    {
        // The daily-login page has no state of its own: the button is always blue and enabled and
        // opens the daily reward panel.
        exSpriteBorder  spriteBorder    = activity_05_btn.gameObject.GetComponent("exSpriteBorder") as exSpriteBorder;
	    MenuSpriteManager.Instance().SetSpriteBorder(spriteBorder, "Button_Blue");
        activity_05_btn.SetEnabled(true);
        activity_05_btn.releaseFunc = MenuSystem.Instance().dailyRewardPanel.ShowMenu;
    }
}
