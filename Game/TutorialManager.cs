using UnityEngine;

/// <summary>
/// Tutorial stages. Game to SelectNewCat and ExchangeNewCat are tutorials (their value is their
/// slot in Database.tutorials and TutorialManager.flows); all are also step kinds, with Departure
/// (leave for a level) and Tip (read the tip and tap it) used only as steps.
/// </summary>
public enum TutorialStage
{
	Game,
	UpgradeCat,
	SlotCat,
	UpgradeShip,
	FeedCat,
	Item,
	GetGift,
	SelectNewCat,
	Departure,
	Tip,
	ExchangeNewCat
}

/// <summary>
/// Runs at most one tutorial at a time (curTutorial) and shows its current step's tip. The flows
/// are read from TutorialFlows.json.
/// </summary>
[System.Serializable]
public class TutorialManager : MonoBehaviour
{
	[System.NonSerialized]
	private static TutorialManager instance;
	
	public TutorialFlow curTutorial;
	public TutorialFlow[] flows;
	public bool tutorialOn;
	public CustomButton tipBtn;
	public exSpriteFont tipText;
	
	public static TutorialManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(TutorialManager)) as TutorialManager;
		return instance;
	}
	
	public virtual void Awake()
	{
		flows = new TutorialFlow[System.Enum.GetValues(typeof(TutorialStage)).Length];
		foreach(TutorialFlow flow in Database.LoadTable<TutorialFlow[]>("TutorialFlows"))
			flows[(int)flow.stage] = flow;
		HideTip();
	}
	
	public virtual void Start()
	{
		tipBtn.releaseFunc = TapTip;
	}
	
	/// <summary>
	/// The first-game tutorial lasts as long as that run.
	/// </summary>
	public virtual void Update()
	{
		EndGameTutorial();
	}
	
	private void EndGameTutorial()
	{
		if(InTutorial(TutorialStage.Game) && !GameManager.Instance().isInGamePlay)
		{
			curTutorial.SaveFinish();
			curTutorial.FinishTutorial();
		}
	}
	
	public virtual void ShowTip(string _text)
	{
		tipText.text = _text;
		tipText.gameObject.SetActive(true);
		tipBtn.gameObject.SetActive(true);
	}
	
	public virtual void HideTip()
	{
		tipText.gameObject.SetActive(false);
		tipBtn.gameObject.SetActive(false);
	}
	
	private void TapTip()
	{
		if(InTutorial(TutorialStage.Tip))
			curTutorial.NextStage();
	}
	
	/// <summary>
	/// Shows the current step's tip again, over a menu just opened.
	/// </summary>
	public virtual void ShowMenu()
	{
		if(curTutorial != null)
			curTutorial.ShowMenu();
	}
	
	public virtual void TutorialStart()
	{
		flows[(int)TutorialStage.Game].StartTutorial();
	}
	
	public virtual bool InTutorial()
	{
		return curTutorial != null;
	}
	
	public virtual bool InTutorial(TutorialStage _stage)
	{
		return curTutorial != null && curTutorial.CurStage() == _stage;
	}
	
	/// <summary>
	/// A tutorial is due while it is pending and _unlocked holds, unless another one runs. A due
	/// tutorial is started unless it already runs.
	/// </summary>
	private bool Check(TutorialStage _stage, bool _unlocked)
	{
		TutorialFlow flow = flows[(int)_stage];
		if(Database.Instance().tutorials[(int)_stage] == 0 || !_unlocked || (curTutorial != null && curTutorial != flow))
			return false;
		if(curTutorial != flow)
			flow.StartTutorial();
		return true;
	}
	
	private bool Done(TutorialStage _stage)
	{
		return Database.Instance().tutorials[(int)_stage] == 0;
	}
	
	/// <summary>
	/// Comes first on the ready menu, so a first game just over ends its tutorial here.
	/// </summary>
	public virtual bool CheckTutorialGift()
	{
		EndGameTutorial();
		return Check(TutorialStage.GetGift, Done(TutorialStage.Game));
	}
	
	public virtual bool CheckTutorialUpgradeCat()
	{
		return Check(TutorialStage.UpgradeCat, MissionManager.Instance().curMissionIndex >= (int)StoryUnlockKind.Cats);
	}
	
	public virtual bool CheckTutorialFeedCat()
	{
		return Check(TutorialStage.FeedCat, Done(TutorialStage.UpgradeCat));
	}
	
	public virtual bool CheckTutorialUpgradeShip()
	{
		return Check(TutorialStage.UpgradeShip, MissionManager.Instance().curMissionIndex >= (int)StoryUnlockKind.Ships);
	}
	
	public virtual bool CheckTutorialSlotCat()
	{
		return Check(TutorialStage.SlotCat, MissionManager.Instance().curMissionIndex >= (int)StoryUnlockKind.SlotCat);
	}
	
	/// <summary>
	/// The first new cat after the slot tutorial is put into the team.
	/// </summary>
	public virtual bool CheckTutorialSelectNewCat()
	{
		return Check(TutorialStage.SelectNewCat, Done(TutorialStage.SlotCat) && WeaponManager.Instance().CheckNew());
	}
	
	/// <summary>
	/// Only tells whether the exchange tutorial is due (a later new cat, with no tutorial running);
	/// ReadyMenu starts flows[10] itself.
	/// </summary>
	public virtual bool CheckExchangeNewCat()
	{
		return curTutorial == null && !Done(TutorialStage.ExchangeNewCat) && Done(TutorialStage.SelectNewCat) && WeaponManager.Instance().CheckNew();
	}
	
	/// <summary>
	/// The item tutorial only points at the items button, which ReadyMenu unlocks from
	/// tutorials[5], so it is saved as done as soon as it starts.
	/// </summary>
	public virtual bool CheckTutorialItem()
	{
		if(!Check(TutorialStage.Item, MissionManager.Instance().curMissionIndex >= (int)StoryUnlockKind.Item))
			return false;
		curTutorial.SaveFinish();
		return true;
	}
}
