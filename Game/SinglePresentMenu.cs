using System;
using UnityEngine;

/// <summary>
/// Offers one present, the first one not yet got: at start from the ready menu, or after a first
/// level clear, where closing it leads on to the level's result.
/// </summary>
[Serializable]
public class SinglePresentMenu : BasePanel
{
	public CustomButton getBtn;
	public exSpriteFont presentText;

	private int index;
	private bool inLevel;

	public override void Start()
	{
		base.Start();
		getBtn.releaseFunc = GetPresent;
	}

	public virtual void ShowMenuAtStart()
	{
		inLevel = false;
		ShowPresent();
	}

	public virtual void ShowMenuInLevel()
	{
		inLevel = true;
		ShowPresent();
	}

	/// <summary>
	/// Called after any present was got: the offer is over.
	/// </summary>
	public virtual void AfterGetPresent()
	{
		HideMenu();
	}

	public override void HideMenu()
	{
		base.HideMenu();
		if(inLevel)
		{
			inLevel = false;
			MenuSystem.Instance().storyModeResultMenu.ShowResult();
		}
		else
			MenuSystem.Instance().readyMenu.UpdatePresentBtn();
	}

	private void ShowPresent()
	{
		PresentManager presentManager = PresentManager.Instance();
		index = 0;
		while(index < presentManager.MAX_PRESENT_NUM - 1 && presentManager.GetPresentGot((PresentType)index))
			index++;
		presentText.text = presentManager.presentText[index];
		ShowMenu();
	}

	private void GetPresent()
	{
		PresentManager.Instance().GetPresent((PresentType)index);
	}
}
