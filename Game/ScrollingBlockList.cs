/*
 * Snaps a scrolled strip of equal-size blocks to one block at a time. Awake hooks EndScrolling to
 * the base release callback and computes the strip's edges from the base start and end plus
 * margins. On release, the current position is turned into a block index and the strip tweens to
 * that block's centre. afterSetIndexFunc fires if the index changed.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using Boo.Lang;

[Serializable]
public class ScrollingBlockList : ScrollingList
{
	public int blockNum;
	
	public float startMargin;
	public float endMargin;
	public float scrollingMargin;
	public float blockSize;
	
	/// <summary>
	/// Called with no arguments when a release settles on a different block.
	/// </summary>
	public ICallable afterSetIndexFunc;
	
	private int index;
	private float blockListStart;
	private float blockListEnd;

	public virtual void Awake()
	{
		releaseFunc = EndScrolling;
		
		UpdateBlockRange();
		UpdateIndex();
	}

	public override void Start()
	{
	    base.Start();
	}
	
	public virtual int GetIndex()
	{
		return index;
	}
	
	public virtual void SetIndex(int _index)
	{
		index = Mathf.Clamp(_index, 0, blockNum - 1);
		
		if (direction == ScrollingDirection.Vertical)
		{
			// Centres block _index. For example, blockListStart 100, blockSize 40 and index 2 give
			// y = 100 - 2.5 * 40 = 0. Horizontal mode uses -blockListEnd - (index + 0.5) *
			// blockSize.
			var newBlockPosY = blockListStart - ((_index + 0.5f) * blockSize);
			var newBlockPos = target.transform.localPosition;
			newBlockPos.y = newBlockPosY;
			target.transform.localPosition = newBlockPos;
		}
		else
		{
			var newBlockPosX = -blockListEnd - ((_index + 0.5f) * blockSize);
			var newBlockPos = target.transform.localPosition;
			newBlockPos.x = newBlockPosX;
			target.transform.localPosition = newBlockPos;
		}
	}
	
	public virtual void MoveToIndex(int _index)
	{
		index = Mathf.Clamp(_index, 0, blockNum - 1);
		
		// Same target position as SetIndex, but tweened in local space over 0.1 s.
		if (direction == ScrollingDirection.Vertical)
			iTween.MoveTo(target.gameObject, iTween.Hash("islocal", true, "y", blockListStart - ((_index + 0.5f) * blockSize), "time", 0.1f, "easetype", iTween.EaseType.easeOutQuad));
		else
			iTween.MoveTo(target.gameObject, iTween.Hash("islocal", true, "x", -blockListEnd - ((_index + 0.5f) * blockSize), "time", 0.1f, "easetype", iTween.EaseType.easeOutQuad));
	}
	
	public virtual void RemoveBlock(int _blockIndex)
	{
		if ((_blockIndex < 0) || (_blockIndex >= blockNum))
			return;
		
		// Shrinks the scroll range by one block, from end when vertical and from start when
		// horizontal, then recomputes the edges.
		blockNum--;
		if (direction == ScrollingDirection.Vertical)
			end -= blockSize;
		else
			start -= blockSize;
			
		UpdateBlockRange();
	}

	public virtual void EndScrolling()
	{
		var oldIndex = index;
		UpdateIndex();
		if (index != oldIndex)
		{
			AfterSetIndex();
			
			AudioManager.Instance().PlaySound(AudioManager.Instance().menuPush);
		}
		MoveToIndex(index);
	}
	
	private void UpdateBlockRange()
	{
		blockListStart = start - startMargin;
		blockListEnd = end + endMargin;
	}
	
	private void UpdateIndex()
	{
		if (direction == ScrollingDirection.Vertical)
			index = (int)((blockListStart - target.transform.localPosition.y) / blockSize);
		else
		{
			var oldIndex = index;
			var blockListPos = target.transform.localPosition.x;
			if ((blockListPos > -blockListEnd - ((oldIndex + 2) * blockSize)) &&
			(blockListPos < (-blockListEnd - (((oldIndex + 1) * blockSize) - scrollingMargin))))
			{
				index = index + 1;
			}
			else if ((blockListPos > (-blockListEnd - (oldIndex * blockSize + scrollingMargin ))) &&
			(blockListPos < -blockListEnd - ((oldIndex - 1) * blockSize)))
			{
				index = index - 1;
			}
			else
				index = (int)((-blockListEnd - target.transform.localPosition.x) / blockSize);
		}
		
		// Drags beyond either end settle on the first or last block.
		index = Mathf.Clamp(index, 0, blockNum - 1);
	}
	
	private void AfterSetIndex()
	{
		if (afterSetIndexFunc != null)
			afterSetIndexFunc.Call(new object[0]);
	}
}
