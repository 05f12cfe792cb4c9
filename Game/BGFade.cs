using System;
using UnityEngine;

/// <summary>
/// The dimmed background behind a panel (see ClientCommon.ShowFade).
/// </summary>
[Serializable]
public class BGFade : MonoBehaviour
{
	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}
}
