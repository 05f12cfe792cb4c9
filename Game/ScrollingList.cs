using System;
using UnityEngine;

public enum ScrollingDirection
{
	Horizontal,
	Vertical
}

/// <summary>
/// A list dragged by touch: a press on its object starts a drag, the pointer's moves carry target
/// along direction, and releaseFunc runs on release. Horizontal lists run leftward, so target's x
/// stays between -start and -end; vertical lists run downward, so its y stays between -end and
/// start.
/// </summary>
[Serializable]
public class ScrollingList : MonoBehaviour
{
	public GameObject target;
	public ScrollingDirection direction;
	public float start;
	public float end;
	public Action releaseFunc;

	private bool dragging;
	private Vector3 lastPointer;

	/// <summary>
	/// The list takes touches from its first frame.
	/// </summary>
	public virtual void Start()
	{
		dragging = false;
	}

	private void OnMouseDown()
	{
		dragging = true;
		lastPointer = Input.mousePosition;
	}

	private void Update()
	{
		if(!dragging)
			return;
		if(Input.GetMouseButtonUp(0))
		{
			dragging = false;
			releaseFunc();
		}
		else if(Input.GetMouseButton(0))
		{
			Vector3 move = Input.mousePosition - lastPointer;
			lastPointer = Input.mousePosition;
			Vector3 pos = target.transform.localPosition;
			if(direction == ScrollingDirection.Vertical)
				pos.y = Mathf.Clamp(pos.y + move.y, -end, start);
			else
				pos.x = Mathf.Clamp(pos.x + move.x, -start, -end);
			target.transform.localPosition = pos;
		}
	}
}
