using System;
using UnityEngine;

/// <summary>
/// Holds the game's menus and panels, follows the current and the previous menu, and switches
/// between the menus and the in-game UI when a game starts and ends. The game opens on the title
/// menu; the present menu counts its packs from the start, for the ready menu's present button.
/// </summary>
[Serializable]
public class MenuSystem : MonoBehaviour
{
	[NonSerialized]
	private static MenuSystem instance;

	public GameMenu titleMenu;
	public ReadyMenu readyMenu;
	public StoryModeMenu storyModeMenu;
	public CatsMenu catsMenu;
	public CatSlotMenu catSlotMenu;
	public StoryModeReadyPanel readyPanel;
	public MissionPanel storyMissionPanel;
	public StoryModeResultMenu storyModeResultMenu;
	/// <summary>
	/// A failed story level shows the result menu.
	/// </summary>
	public ResultMenu storyModeFailMenu;
	public ResultMenu resultMenu;
	public CountDownMenu countDownMenu;
	public InGameUI inGameUI;
	public InfoMenu infoMenu;
	public ActivityPanel activityPanel;
	public DailyRewardPanel dailyRewardPanel;
	public PresentMenu presentMenu;
	public PresentMenu globalPresentMenu;
	public SinglePresentMenu singlePresentMenu;
	public SlotPanel slotPanel;
	public FishPanel fishPanel;
	public BasePanel coinPanel;
	public StaminaPanel staminaPanel;
	public BasePanel itemPanel;
	public BasePanel subshipMenu;
	public NotEnoughFishPanel notEnoughFishPanel;
	public WaitingPanel waitingPanel;
	public CatUpgradeMenu catUpgradeMenu;
	public ShipUpgradeMenu shipUpgradeMenu;
	public exSpriteFont floatingWindow;

	[NonSerialized]
	public GameMenu curMenu;
	[NonSerialized]
	public GameMenu lastMenu;

	private float floatingTime;
	private float FLOATING_WINDOW_TIME = 2f;

	public static MenuSystem Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(MenuSystem)) as MenuSystem;
		return instance;
	}

	/// <summary>
	/// The in-game UI shows only during a game, and the floating window only when asked for.
	/// </summary>
	public virtual void Awake()
	{
		inGameUI.gameObject.SetActive(false);
		floatingWindow.gameObject.SetActive(false);
	}

	public virtual void Start()
	{
		presentMenu.InitPresentNum();
		titleMenu.ShowMenu();
	}

	public virtual void Update()
	{
		if(floatingTime > 0)
		{
			floatingTime -= TimerController.realDeltaTime;
			if(floatingTime <= 0)
				floatingWindow.gameObject.SetActive(false);
		}
	}

	public virtual void GameStart()
	{
		curMenu.HideMenu();
		readyPanel.HideImmediately();
		inGameUI.gameObject.SetActive(true);
		inGameUI.OnGameStart();
	}

	public virtual void GameEnd()
	{
		inGameUI.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the text for a while at the target's position moved by the offset.
	/// </summary>
	public virtual void ShowFloatingWindow(string _text, Transform _target, Vector3 _offset)
	{
		floatingWindow.text = _text;
		floatingWindow.transform.position = _target.position + _offset;
		floatingWindow.gameObject.SetActive(true);
		floatingTime = FLOATING_WINDOW_TIME;
	}
}
