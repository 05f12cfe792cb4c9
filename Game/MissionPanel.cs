using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A level's missions on a mission board: the story mode's mission list, and the mission result
/// after an endless run, which then leads on to the result menu.
/// </summary>
[Serializable]
public class MissionPanel : BasePanel
{
	public MissionBoard missionBoard;

	private float RESULT_TIME = 2f;

	public virtual void SetLevel(Level _level)
	{
		MissionManager.Instance().LoadMission(_level);
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		missionBoard.UpdateMissionText();
	}

	public virtual IEnumerator ShowResultMissionMenu()
	{
		ShowMenu();
		yield return new WaitForSeconds(RESULT_TIME);
		HideMenu();
		GameManager.Instance().resultMenu.ShowMenu();
	}
}
