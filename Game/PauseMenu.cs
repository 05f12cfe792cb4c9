using System;
using UnityEngine;

/// <summary>
/// The pause overlay: its close button (and the back key) resumes the game, quitBtn leaves the
/// run.
/// </summary>
[Serializable]
public class PauseMenu : BasePanel
{
	public CustomButton quitBtn;

	public override void Start()
	{
		closeBtn.releaseFunc = GameManager.Instance().GameResume;
		quitBtn.releaseFunc = GameManager.Instance().QuitGame;
	}
}
