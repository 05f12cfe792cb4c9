using System;
using UnityEngine;

/// <summary>
/// The food picker of the cats menu: selectIndex is the picked food (0 to 2).
/// </summary>
[Serializable]
public class SelectFoodPanel : MonoBehaviour
{
	public int selectIndex;
}
