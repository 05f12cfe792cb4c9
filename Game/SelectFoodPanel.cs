using System;
using UnityEngine;

/// <summary>
/// The food picker of the cats menu: selectIndex is the picked food (0 to 2), foodBtns[i] picks
/// food i.
/// </summary>
[Serializable]
public class SelectFoodPanel : MonoBehaviour
{
	public int selectIndex;
	public CustomButton[] foodBtns;

	public virtual void Start()
	{
		for(int i = 0; i < foodBtns.Length; i++)
		{
			int food = i;
			foodBtns[i].releaseFunc = () => selectIndex = food;
		}
	}
}
