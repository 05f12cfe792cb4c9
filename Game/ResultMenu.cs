using System;
using UnityEngine;

/// <summary>
/// The result of a run (and of a failed story level): the close button goes back to base and
/// retryBtn plays the level again.
/// </summary>
[Serializable]
public class ResultMenu : BasePanel
{
	public CustomButton retryBtn;
	public ScreenShotPanel screenShotPanel;
	public exSpriteFont shipLevelText;

	public override void Start()
	{
		closeBtn.releaseFunc = GameManager.Instance().SlideToGotobase;
		retryBtn.releaseFunc = GameManager.Instance().SlideToRestart;
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		UpdateLevelUpTimes();
	}

	/// <summary>
	/// Shows the current ship's level, which an upgrade from this screen may have raised.
	/// </summary>
	public virtual void UpdateLevelUpTimes()
	{
		shipLevelText.text = string.Format("Lv.{0}", Database.Instance().GetCurShip().GetLevel() + 1);
	}
}
