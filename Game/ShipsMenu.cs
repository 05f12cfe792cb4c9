/// <summary>
/// Shows the ship board and sends both the back button and the device back input to a slide back to
/// the ready menu, clearing earlier back handlers first.
/// </summary>
[System.Serializable]
public class ShipsMenu : GameMenu {
    public CustomButton backBtn;

    public ShipBoard shipBoard;

    public override void Start() {
        backBtn.releaseFunc = SlideToReadyMenu;
    }

    public override void ShowMenu() {
        base.ShowMenu();
        shipBoard.Show();
        InputManager.Instance().ClearBackFunction();
        InputManager.Instance().AddBackFunction(SlideToReadyMenu);
    }

    public override void SlideToReadyMenu() {
        SlideTo(MenuSystem.Instance().readyMenu);
    }
}
