using System;
using UnityEngine;

[Serializable]
public class DailyRewardPanel : BasePanel
{
    public CustomButton okBtn;
    public QuestionMenu questionMenu;
    public RewardList list;
    public exSpriteFont tLogonDay;

    #region implemented abstract members of BasePanel
    public override void ShowMenu()
    {
        Database database = Database.Instance();
        MenuSystem ms = MenuSystem.Instance();
        // When the menu system's current menu is not its ready menu, the method returns before any
        // button handler, list or text is set and the panel is not shown.
        if (ms.curMenu != ms.readyMenu)
            return;

        // The OK handler is reassigned each time the panel is shown, so pressing OK calls
        // GetQuestion.
        okBtn.releaseFunc = GetQuestion;
        DailyRewardManager drMgr = DailyRewardManager.Instance();
        int currentRewardLevel = drMgr.currentRewardLevel;

        list.ShowItems(currentRewardLevel);

        // The reward level is shown one-based, so level 0 appears as day 1.
        tLogonDay.text = string.Format(Language.Get("DailyRewardTip", "Tip"), currentRewardLevel + 1);

        base.ShowMenu();
    }

    public virtual void GetQuestion()
    {
        // Pressing OK only hides the panel and grants nothing.
        HideMenu();
    }

    public virtual void GetReward()
    {
        Database database = Database.Instance();
        DailyRewardManager drMgr = DailyRewardManager.Instance();
        // The reward is applied by type, and a type with no matching branch adds nothing.
        CReward rewardInfo = drMgr.GetRewardInfo();
        if (rewardInfo.rewardType == ERewardType.Coins)
        {
            database.AddCoins(rewardInfo.amount);
        }
        else if (rewardInfo.rewardType == ERewardType.Fish)
        {
            database.AddFish(rewardInfo.amount);
        }
        else if (rewardInfo.rewardType == ERewardType.Item)
        {
            ItemData itemData = null;
            // Only these four skill kinds reach the bag, and an ID with no item data is skipped.
            switch (rewardInfo.item)
            {
                case ShipSkillType.Boost:
                case ShipSkillType.Shield:
                case ShipSkillType.Fossil:
                case ShipSkillType.Blueprint:
                    itemData = database.GetItemData(rewardInfo.itemInfo.itemID);
                    if (itemData != null)
                        ItemManager.Instance().AddItemToBag(itemData.item, rewardInfo.amount);
                    break;
            }
        }
        else if (rewardInfo.rewardType == ERewardType.Stamina)
        {
            database.AddStamina(rewardInfo.amount);
        }

        // Save and the analytics event run whatever the reward type, even when nothing was added.
        database.Save();

        Stats.Analytics.LogEvent("TapDailyRewardOK");
    }
    #endregion
}
