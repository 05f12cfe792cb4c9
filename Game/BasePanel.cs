using UnityEngine;

/// <summary>
/// A popup panel. ShowMenu activates it and lets the device back key press its close button;
/// HideMenu deactivates it. The close button hides the panel unless a panel points it elsewhere.
/// </summary>
[System.Serializable]
public class BasePanel : MonoBehaviour
{
	public CustomButton closeBtn;

	/// <summary>
	/// The dimmed background a panel may show behind itself (ClientCommon.ShowFade).
	/// </summary>
	protected BGFade bgFade;

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		closeBtn.releaseFunc = HideMenu;
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Also works on a panel that is already shown; its back function is then only moved to the
	/// top.
	/// </summary>
	public virtual void ShowMenu()
	{
		gameObject.SetActive(true);
		InputManager.Instance().RemoveBackFunction(PressClose);
		InputManager.Instance().AddBackFunction(PressClose);
	}

	public virtual void HideMenu()
	{
		gameObject.SetActive(false);
		InputManager.Instance().RemoveBackFunction(PressClose);
	}

	/// <summary>
	/// Panels whose content changes redraw it here.
	/// </summary>
	public virtual void RefreshMenu()
	{
	}

	private void PressClose()
	{
		closeBtn.releaseFunc();
	}
}
