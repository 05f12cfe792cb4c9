using System;
using UnityEngine;

/// <summary>
/// The revive count-down after the ship is destroyed. Showing it runs PlayerController's
/// count-down; rebornBtn buys a revive (the count-down waits meanwhile, and goes on if the purchase
/// fails), the close button gives up and ends the run.
/// </summary>
[Serializable]
public class CountDownMenu : BasePanel
{
	public CustomButton rebornBtn;
	public exSpriteFont countText;

	public override void Start()
	{
		closeBtn.releaseFunc = GiveUp;
		rebornBtn.releaseFunc = BuyReborn;
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		PlayerController.Instance().ResumeCountDown();
	}

	public override void Update()
	{
		countText.text = Mathf.FloorToInt(PlayerController.Instance().countDown).ToString();
	}

	private void BuyReborn()
	{
		PlayerController.Instance().countDownOn = false;
		ShopManager.Instance().Reborn();
	}

	private void GiveUp()
	{
		PlayerController.Instance().countDownOn = false;
		HideMenu();
		GameManager.Instance().GameOver();
	}
}
