using System;
using UnityEngine;

/// <summary>
/// A badge on a menu button: a dot, or a bubble with a number or a short text.
/// </summary>
[Serializable]
public class UIButtonNum : MonoBehaviour
{
	public GameObject point;
	public exSpriteFont numText;

	public virtual void Hide()
	{
		point.SetActive(false);
		numText.gameObject.SetActive(false);
	}

	public virtual void ShowPointOnly()
	{
		point.SetActive(true);
		numText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Zero hides the badge.
	/// </summary>
	public virtual void ShowWithNum(int _num)
	{
		if(_num == 0)
			Hide();
		else
			ShowWithText(_num.ToString());
	}

	public virtual void ShowWithText(string _text)
	{
		point.SetActive(false);
		numText.gameObject.SetActive(true);
		numText.text = _text;
	}
}
