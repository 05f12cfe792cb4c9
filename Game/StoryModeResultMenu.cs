using System;
using UnityEngine;

/// <summary>
/// The result of a cleared story level: the close button goes back to base, retryBtn plays the
/// level again and slotBtn goes to the cat slot menu.
/// </summary>
[Serializable]
public class StoryModeResultMenu : BasePanel
{
	public CustomButton retryBtn;
	public CustomButton slotBtn;
	public exSpriteFont levelText;
	public exSpriteFont coinsText;

	public override void Start()
	{
		closeBtn.releaseFunc = GameManager.Instance().SlideToGotobase;
		retryBtn.releaseFunc = GameManager.Instance().SlideToRestart;
		slotBtn.releaseFunc = GameManager.Instance().SlideToCatSlotMenu;
	}

	public virtual void ShowResult()
	{
		ShowMenu();
		levelText.text = EnemyManager.Instance().GetCurLevel().name;
		coinsText.text = ScoreManager.Instance().GetTotalCoins().ToString();
	}
}
