using UnityEngine;

/// <summary>
/// A touch button: a tap runs releaseFunc while the button is alive; a null releaseFunc does
/// nothing.
/// </summary>
[System.Serializable]
public class CustomButton : MonoBehaviour
{
	public System.Action releaseFunc;
	public bool alive = true;

	public virtual void SetEnabled(bool _enabled)
	{
		alive = _enabled;
	}

	private void OnMouseUpAsButton()
	{
		if(alive && releaseFunc != null)
			releaseFunc();
	}
}
