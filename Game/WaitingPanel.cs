using System;
using UnityEngine;

/// <summary>
/// "Please wait" while the network answers. Its close button, once ShowCloseBtn shows it, hides
/// the panel, which the callers take as a cancel.
/// </summary>
[Serializable]
public class WaitingPanel : BasePanel
{
	public override void ShowMenu()
	{
		base.ShowMenu();
		closeBtn.gameObject.SetActive(false);
	}

	public virtual void ShowCloseBtn()
	{
		closeBtn.gameObject.SetActive(true);
	}
}
