/*
 * Drives the pre-level screen for a story level. SetLevel has to come first, because ShowMenu does
 * nothing while no level is set. ShowMenu slides the panel from its hidden height down to y 0,
 * loads the level's missions and rebuilds the team, ship, background, star and reward previews.
 * The start button checks the current ship's cat requirement before handing the level and team to
 * the game and enemy managers. Each purchase button asks for confirmation and stores the chosen
 * item id in a field for the confirm callback, which spends fish and adds the item to the bag;
 * Update rewrites both item counts each time it runs.
 */
using System;
using UnityEngine;

[Serializable]
public class StoryModeReadyPanel : BasePanel
{
    public CatTeamBar catTeamBar;
    public CustomButton startGameBtn;
    public CustomButton showMissionBtn;

    public Transform bgTransform;
    public GameObject bgPreview;

    public Transform shipTransform;
    public exSpriteFont shipLevel;

    public exSprite[] stars;

    public GameObject rewardGameObject;
    public RewardItemSlot[] rewardItemSlots;
    public exSpriteFont titleText;

    public MissionBoard missionBoard;

    public GameObject catSelectBar;

    public GameObject shipSkillPurchaseGO;
    public CustomButton[] buySkillBtn;
    public exSpriteFont[] skillNum;

    private GameObject shipPreview;
    private Level curLevel;

    /// <summary>
    /// Local y where the panel rests while hidden; ShowMenu and HideImmediately place it here, and
    /// HideMenu tweens back to it.
    /// </summary>
    private float PANEL_ORIG_POSITION;
    private string ITEM_CANNON_ID;
    private string ITEM_SHIELD_ID;
    /// <summary>
    /// Set by RequestToBuyItem and read later by BuyItem when the confirmation is accepted, so a
    /// second request before confirming replaces the pending item.
    /// </summary>
    private string itemID;

    public StoryModeReadyPanel()
    {
        PANEL_ORIG_POSITION = 1200f;
        ITEM_CANNON_ID = "ITEM_1";
        ITEM_SHIELD_ID = "ITEM_0";
    }

    public override void Start()
    {
        base.Start();
        startGameBtn.releaseFunc = StartGame;
        showMissionBtn.releaseFunc = ShowMissionPanel;

        // Index 0 buys the cannon item and index 1 the shield item, matching the skillNum order
        // used in Update.
        buySkillBtn[0].gameObject.SetActive(true);
        buySkillBtn[0].releaseFunc = RequestToBuyCannon;
        buySkillBtn[1].gameObject.SetActive(true);
        buySkillBtn[1].releaseFunc = RequestToBuyShield;
    }

    public override void Update()
    {
        //更新技能道具庫存
        skillNum[0].text = ItemManager.Instance().GetItemNumInBag(ITEM_CANNON_ID).ToString();
        skillNum[1].text = ItemManager.Instance().GetItemNumInBag(ITEM_SHIELD_ID).ToString();
    }

    /*
     * SetLevel
     */
    public virtual void SetLevel(Level _level)
    {
        curLevel = _level;
    }

    /*
     * ShowMenu
     */
    public override void ShowMenu()
    {
        // RefreshMenu and LoadMission both read curLevel, so the panel stays hidden until SetLevel
        // has supplied one.
        if (curLevel == null)
            return;
        gameObject.SetActive(true);
        transform.localPosition = new Vector3(transform.localPosition.x, PANEL_ORIG_POSITION, transform.localPosition.z);

        ClientCommon.Instance().PlaySound(ClientCommon.Instance().menuPull);

        // Any earlier fade is hidden before a new one is made, so calling ShowMenu again does not
        // stack fades; the new fade is placed 5 units further along z than the panel.
        if (bgFade != null)
            bgFade.Hide();
        bgFade = ClientCommon.Instance().ShowFade(transform.position.z + 5);
        iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "y", 0, "time", 0.3f, "easetype", iTween.EaseType.linear));
        // Lets back input close the panel; HideMenu and HideImmediately both unregister it.
        InputManager.Instance().AddBackFunction(HideMenu);

        MissionManager.Instance().LoadMission(curLevel);

        catSelectBar.SetActive(false);
        RefreshMenu();
    }

    /*
     * HideMenu
     */
    public override void HideMenu()
    {
        // Deactivation waits for the 0.3 second slide to finish, after which iTween calls Hide on
        // this object by name.
        iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "y", PANEL_ORIG_POSITION, "time", 0.3f, "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "Hide"));
        ClientCommon.Instance().PlaySound(ClientCommon.Instance().menuPush);

        if (bgFade != null)
            bgFade.Hide();
        InputManager.Instance().RemoveBackFunction(HideMenu);

        catSelectBar.SetActive(false);
    }

    /*
     * Hide
     */
    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    /*
     * HideImmediately
     */
    public virtual void HideImmediately()
    {
        // Unlike HideMenu there is no tween or sound: the panel snaps to its rest height and is
        // deactivated in the same call.
        transform.localPosition = new Vector3(transform.localPosition.x, PANEL_ORIG_POSITION, transform.localPosition.z);
        if (bgFade != null)
            bgFade.Hide();
        gameObject.SetActive(false);

        InputManager.Instance().RemoveBackFunction(HideMenu);
    }

    /*
     * StartGame
     */
    private void StartGame()
    {
        AudioManager audioMgr = AudioManager.Instance();
        WeaponManager weaponMgr = WeaponManager.Instance();
        MessageManager messageMgr = MessageManager.Instance();
        Database dataDB = Database.Instance();


        // If the ship needs 3 cats and only 2 are owned, the error sound plays and a message
        // offers the cat slot menu through its yes callback, and the level is not set up.
        if (weaponMgr.GetCatCount() < dataDB.GetCurShip().cats)
        {
            audioMgr.PlaySound(audioMgr.errorClip);
            messageMgr.AddMessage(Language.Get("Message", "Menu"), Language.Get("NotEnoughCat", "Tip"), MenuSystem.Instance().catsMenu.SlideToSlotMenu);
            messageMgr.SetYNDisplay(Language.Get("GotoSlot", "Menu"), Language.Get("I SEE", "Menu"));
        }
        else
        {
            // The game manager and enemy manager both receive the level before the team is
            // assigned and the slide into play begins.
            GameManager.Instance().SetupLevel(curLevel);
            EnemyManager.Instance().SetupCurLevel(curLevel);

            GameManager.Instance().SetupTeam(Database.Instance().GetCurTeam());
            GameManager.Instance().SlideToPlay();
        }
    }

    /*
     * RefreshMenu
     */
    private void RefreshMenu()
    {
        Database dataDB = Database.Instance();

        //Title
        titleText.text = string.Format("{0} {1}", Language.Get("STAGE", "Menu"), curLevel.name);

        //Team
        catTeamBar.UpdateTeam(Database.Instance().GetCurTeam());
        catTeamBar.SetLock(false);

        //ShipPreview
        if (shipPreview != null)
            GameObject.Destroy(shipPreview);
        // The previous preview was destroyed just above, so only one ship instance is kept under
        // shipTransform; it is shown at half scale.
        ShipData shipData = dataDB.GetCurShip();
        shipPreview = (GameObject)GameObject.Instantiate(shipData.GetPreview());
        shipPreview.transform.parent = shipTransform;
        shipPreview.transform.localPosition = Vector3.zero;
        shipPreview.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        // Displays the level value plus one, so a value of 0 reads "Lv.1".
        shipLevel.text = string.Format("Lv.{0}", shipData.GetLevel() + 1);

        //BgPreview
        if (bgPreview != null)
            GameObject.Destroy(bgPreview);
        bgPreview = (GameObject)GameObject.Instantiate(curLevel.GetPreview());
        bgPreview.transform.parent = bgTransform;
        bgPreview.transform.localPosition = Vector3.zero;

        //Star
        MenuSpriteManager menuSpriteMgr = MenuSpriteManager.Instance();
        // Star i reflects mission i, so missionList needs at least as many entries as the stars
        // array; "Level_Star_4" marks a cleared mission and "Level_Star_3" an uncleared one.
        for (int i = 0;i < stars.Length; ++i)
        {
            stars[i].gameObject.SetActive(true);
            if (curLevel.missionList[i].IsClear())
                menuSpriteMgr.SetSprite(stars[i], "Level_Star_4");
            else
                menuSpriteMgr.SetSprite(stars[i], "Level_Star_3");
        }

        //Reward
        ItemData itemData = null;
        if (curLevel.rewards.Length == 0)
        {
            rewardGameObject.SetActive(false);
        }
        else
        {
            rewardGameObject.SetActive(true);
            // Only two reward slots exist: with one reward, slot 0 shows it and slot 1 is hidden,
            // and any rewards past the second are not shown.
            for (int i = 0; i < 2; ++i)
            {
                if (i < curLevel.rewards.Length)
                {
                    itemData = dataDB.GetItemData(curLevel.rewards[i].itemID);
                    rewardItemSlots[i].gameObject.SetActive(true);
                    rewardItemSlots[i].icon.SetSprite(itemData.graphics.atlas, itemData.graphics.index, true);
                    // The slot index goes through ShowFloatingWindowFunction, so each button's
                    // callback keeps its own index and text and does not share the loop variable.
                    rewardItemSlots[i].btn.releaseFunc = ShowFloatingWindowFunction(string.Format("{0}\n{1}", Language.Get(itemData.id, "Item"), Language.Get(itemData.id + "_Desc", "Item")), i);
                }
                else
                {
                    rewardItemSlots[i].gameObject.SetActive(false);
                }
            }
        }

        //MissionBoard
        missionBoard.gameObject.SetActive(true);
        missionBoard.UpdateMissionText();

        //技能道具購買區
        float buySkillPos = rewardGameObject.gameObject.activeSelf ? -296f : 0;
        shipSkillPurchaseGO.SetActive(true);
        // The reward group is moved to x -296 while it has rewards and to x 0 while hidden, and
        // the purchase area is always enabled.
        rewardGameObject.transform.localPosition = new Vector3(buySkillPos, rewardGameObject.transform.localPosition.y, rewardGameObject.transform.localPosition.z);
    }

    private void ShowMissionPanel()
    {
        // The mission panel gets this panel's current level before it is shown.
        MenuSystem.Instance().storyMissionPanel.SetLevel(curLevel);
        MenuSystem.Instance().storyMissionPanel.ShowMenu();
    }

    //詢問是否購買技能道具
    private void RequestToBuyCannon()
    {
        RequestToBuyItem(ITEM_CANNON_ID);
    }
    private void RequestToBuyShield()
    {
        RequestToBuyItem(ITEM_SHIELD_ID);
    }
    private void RequestToBuyItem(string _itemID)
    {
        // Kept in the field because the confirmation callback BuyItem takes no arguments.
        itemID = _itemID;
        ItemData itemData = Database.Instance().GetItemData(itemID);
        int fish = itemData.item.fish;
        string title = Language.Get("BUY", "Menu");
        string message = string.Format(Language.Get("BuyShipSkill_2", "Menu"), fish.ToString(), itemData.name);
        MessageManager.Instance().AddMessage(title, message, BuyItem);
    }
    private void BuyItem()
    {
        ItemData itemData = Database.Instance().GetItemData(itemID);
        int fish = itemData.item.fish;

        // If the item costs 50 fish and the player has 30, nothing is deducted and the
        // not-enough-fish panel is shown with 50.
        if (Database.Instance().player.GetFish() >= fish)
        {
            Database.Instance().AddFish(-fish);

            if (itemData != null)
            {
                ItemManager.Instance().AddItemToBag(itemData.item);
                // Each bought item goes into the bag every time, but it enters itemsUsedInLevel
                // only once however often it is bought.
                if (!ItemManager.Instance().itemsUsedInLevel.Contains(itemData.item))
                {
                    ItemManager.Instance().itemsUsedInLevel.Add(itemData.item);
                }
            }
        }
        else
        {
            MenuSystem.Instance().notEnoughFishPanel.ShowNotEnoughFishPanel(fish);
        }
    }

    private Action ShowFloatingWindowFunction(string _text,int _rewardItemSlotIndex)
    {
        // The floating window is anchored to the clicked slot's transform with an offset of (80,
        // 50, 0).
        return () => MenuSystem.Instance().ShowFloatingWindow(_text, rewardItemSlots[_rewardItemSlotIndex].transform, new Vector3(80, 50, 0));
    }
}
