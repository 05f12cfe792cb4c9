/*
 * Keeps a page count and zero-based index and writes them as one-based text; Init redraws with the
 * index already held.
 */
using System;
using UnityEngine;

/// <summary>
/// A carousel's page indicator, as "page/pages".
/// </summary>
[Serializable]
public class UIPage : MonoBehaviour
{
	public exSpriteFont pageText;

	private int pageCount;
	private int page;

	public virtual void Init(int _pageCount)
	{
		pageCount = _pageCount;
		SetIndex(page);
	}

	public virtual void SetIndex(int _page)
	{
		page = _page;
		// Page 0 of 3 shows "1/3".
		pageText.text = string.Format("{0}/{1}", page + 1, pageCount);
	}
}
