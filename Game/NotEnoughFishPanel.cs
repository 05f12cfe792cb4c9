/*
 * Prompt for a fish shortfall: ShowNotEnoughFishPanel stores the amount, and the buttons wired in
 * Start buy a matching pack or open the fish panel.
 */
using System;
using UnityEngine;

[Serializable]
public class NotEnoughFishPanel : BasePanel
{
	public CustomButton DirectBuyFishBtn;

	public CustomButton OpenFishPanelBtn;

	private int needFish;

	public override void Start()
	{
		base.Start();
		this.OpenFishPanelBtn.releaseFunc = this.ShowFishPanel;
		this.DirectBuyFishBtn.releaseFunc = this.DirectBuyFish;
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
	}

	public virtual void ShowNotEnoughFishPanel(int _needFish)
	{
		this.needFish = _needFish;
		this.ShowMenu();
	}

	/// <summary>
	/// Picks a pack by shortfall, e.g. 40 passes the 12 tier and buys shopPacks[1]; up to 12 buys
	/// pack 0 once unless SmallFish was got, and zero or above 360 opens the fish panel.
	/// </summary>
	public virtual void DirectBuyFish()
	{
		if (this.needFish <= 0)
		{
			MenuSystem.Instance().fishPanel.ShowMenu();
		}
		else if (this.needFish <= 12)
		{
			if (PresentManager.Instance().GetPresentGot(PresentType.SmallFish))
			{
				ShopManager.Instance().shopPacks[1].Buy();
			}
			else
			{
				ShopManager.Instance().shopPacks[0].BuyOnce();
			}
		}
		else if (this.needFish <= 50)
		{
			ShopManager.Instance().shopPacks[1].Buy();
		}
		else if (this.needFish <= 123)
		{
			ShopManager.Instance().shopPacks[2].Buy();
		}
		else if (this.needFish <= 360)
		{
			ShopManager.Instance().shopPacks[3].Buy();
		}
		else
		{
			MenuSystem.Instance().fishPanel.ShowMenu();
		}
		base.HideMenu();
	}

	public virtual void ShowFishPanel()
	{
		MenuSystem.Instance().fishPanel.ShowMenu();
		base.HideMenu();
	}
}
