using System;
using UnityEngine;

/// <summary>
/// The screenshot on the result menu.
/// </summary>
[Serializable]
public class ScreenShotPanel : MonoBehaviour
{
	public GameObject photo;

	/// <summary>
	/// Frees the screenshot once the result menu is left.
	/// </summary>
	public virtual void DestroyTexture()
	{
		photo.SetActive(false);
	}
}
