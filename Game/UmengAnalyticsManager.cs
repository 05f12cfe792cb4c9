/// <summary>
/// A scene singleton with named analytics hooks for app start, tutorial taps and level events, each
/// of which has an empty body and so does nothing when called.
/// </summary>
[System.Serializable]
public class UmengAnalyticsManager : UnityEngine.MonoBehaviour {
	
	[System.NonSerialized]
	private static UmengAnalyticsManager instance;
	/// <summary>
	/// Caches the first UmengAnalyticsManager found in the scene and returns null when there is
	/// none.
	/// </summary>
	public static UmengAnalyticsManager Instance ()
	{
		if (instance == null) {
			instance = UnityEngine.Object.FindObjectOfType (typeof(UmengAnalyticsManager)) as UmengAnalyticsManager;
		}
		return instance;
	}
	public virtual void Start ()
	{
	}
	public virtual void Update ()
	{
	}
	public virtual void AppStart ()
	{
	}
	public virtual void TapStartInTitleMenu ()
	{
	}
	public virtual void TapOKInGameTutorial ()
	{
	}
	public virtual void TapPresentButtonInTutorial ()
	{
	}
	public virtual void TapGetFreePresentInTutorial ()
	{
	}
	public virtual void TapSelectLevelInTutorial ()
	{
	}
	public virtual void TapLevelOneInTutorial ()
	{
	}
	public virtual void TapCatSelectInTutorial ()
	{
	}
	public virtual void TapGameStartInTutorial ()
	{
	}
	public virtual void FinishLevelOne ()
	{
	}
	public virtual void TapCatMenuInTutorial ()
	{
	}
	public virtual void TapDailyRewardOK ()
	{
	}
	public virtual void LevelStart ()
	{
	}
	public virtual void LevelFinish ()
	{
	}
	public virtual void LevelSuccess ()
	{
	}
	public virtual void LevelFail ()
	{
	}
}
