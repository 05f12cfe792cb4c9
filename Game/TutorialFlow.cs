using UnityEngine;

/// <summary>
/// One tutorial: a row of steps, each named by what the player does there. Its stage is its slot
/// in Database.tutorials (1 pending, 0 done) and in TutorialManager.flows.
/// </summary>
[System.Serializable]
public class TutorialFlow
{
	public TutorialStage stage;
	public TutorialStage[] steps;
	private int step;
	
	public virtual TutorialStage CurStage()
	{
		return steps[step];
	}
	
	public virtual void StartTutorial()
	{
		step = 0;
		TutorialManager.Instance().curTutorial = this;
		ShowMenu();
	}
	
	/// <summary>
	/// Shows the current step's tip (sheet "Tutorial", keyed by the step's stage).
	/// </summary>
	public virtual void ShowMenu()
	{
		TutorialManager.Instance().ShowTip(Language.Get(steps[step].ToString(), "Tutorial"));
	}
	
	/// <summary>
	/// Goes on to the next step; after the last one the tutorial is saved as done and ends.
	/// </summary>
	public virtual void NextStage()
	{
		step++;
		if(step < steps.Length)
		{
			ShowMenu();
		}
		else
		{
			SaveFinish();
			FinishTutorial();
		}
	}
	
	public virtual void SaveFinish()
	{
		Database.Instance().tutorials[(int)stage] = 0;
		Database.Instance().Save();
	}
	
	public virtual void FinishTutorial()
	{
		TutorialManager tm = TutorialManager.Instance();
		tm.curTutorial = null;
		tm.tutorialOn = false;
		tm.HideTip();
	}
}
