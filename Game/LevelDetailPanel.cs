/// <summary>
/// Pops the level detail panel in from 80% to full scale with a spring tween and shows the current
/// stage name; the play and lock variants differ only in whether the play button is active.
/// </summary>
[System.Serializable]
public class LevelDetailPanel : BasePanel {
    public exSpriteFont textTitle;
    public exSpriteFont textDexription;
    public CustomButton playBtn;

    public override void ShowMenu() { // 地图面板
        gameObject.SetActive(true);

        transform.localScale = new UnityEngine.Vector3(0.8f, 0.8f, transform.localScale.z);

        iTween.ScaleTo(gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.2f, "easetype", iTween.EaseType.spring));
        textTitle.text = Database.Instance().GetCurStageName();
    }

    public virtual void ShowPlayMenu() { // 开始关卡
        playBtn.gameObject.SetActive(true);
        ShowMenu();
    }

    public virtual void ShowLockMenu() {
        playBtn.gameObject.SetActive(false);
        ShowMenu();
    }

    public override void HideMenu() {
        gameObject.SetActive(false);
    }
}
