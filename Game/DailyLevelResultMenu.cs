using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The result of a daily level, shown a moment after the run ends; the close button goes back to
/// base.
/// </summary>
[Serializable]
public class DailyLevelResultMenu : BasePanel
{
	public exSpriteFont coinsText;

	private float SHOW_DELAY = 1f;

	public override void Start()
	{
		closeBtn.releaseFunc = GameManager.Instance().SlideToGotobase;
	}

	public virtual IEnumerator ShowResult()
	{
		yield return new WaitForSeconds(SHOW_DELAY);
		ShowMenu();
		coinsText.text = ScoreManager.Instance().GetTotalCoins().ToString();
	}
}
