using UnityEngine;

/// <summary>
/// A full-screen menu. ShowMenu, SlideTo and FadeTo keep MenuSystem.curMenu and lastMenu
/// current.
/// </summary>
[System.Serializable]
public class GameMenu : MonoBehaviour
{
	/// <summary>
	/// The menu's navigation bar, shown by ShowNav and when a menu is slid or faded to.
	/// </summary>
	public GameObject navigate;

	/// <summary>
	/// Leads to the ready menu: the title menu's start button, and the way back from the menus
	/// without a back button of their own.
	/// </summary>
	public CustomButton readyMenuBtn;

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		readyMenuBtn.releaseFunc = SlideToReadyMenu;
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// The back functions of the screen left behind are dropped; the device back key leads to the
	/// ready menu.
	/// </summary>
	public virtual void ShowMenu()
	{
		MenuSystem ui = MenuSystem.Instance();
		ui.lastMenu = ui.curMenu;
		ui.curMenu = this;
		gameObject.SetActive(true);
		InputManager.Instance().ClearBackFunction();
		InputManager.Instance().AddBackFunction(SlideToReadyMenu);
	}

	public virtual void HideMenu()
	{
		navigate.SetActive(false);
		gameObject.SetActive(false);
	}

	public void ShowNav()
	{
		navigate.SetActive(true);
	}

	/// <summary>
	/// While the first game's tutorial is pending, that game starts instead.
	/// </summary>
	public virtual void SlideToReadyMenu()
	{
		if(Database.Instance().tutorials[(int)TutorialStage.Game] == 1)
			GameManager.Instance().TutorialStart();
		else
			SlideTo(MenuSystem.Instance().readyMenu);
	}

	/// <summary>
	/// Leaves this menu for another, which opens with its navigation bar.
	/// </summary>
	public void SlideTo(GameMenu _menu)
	{
		HideMenu();
		_menu.ShowMenu();
		_menu.ShowNav();
	}

	/// <summary>
	/// The same change as SlideTo; only the picture, which is not drawn, differs.
	/// </summary>
	public void FadeTo(GameMenu _menu)
	{
		SlideTo(_menu);
	}
}
