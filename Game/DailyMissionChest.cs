using System;
using UnityEngine;

/// <summary>
/// A daily mission reward chest: closed or open, its reward label, and its hint text.
/// </summary>
[Serializable]
public class DailyMissionChest : MonoBehaviour
{
	public BoxCollider boxCollider;
	public GameObject chestObj;
	public GameObject chestOpenObj;
	public GameObject rewardText;
	public string text;
}
