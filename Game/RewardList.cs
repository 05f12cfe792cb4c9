using System;
using UnityEngine;

/// <summary>
/// The login rewards, one per day, with today's marked.
/// </summary>
[Serializable]
public class RewardList : MonoBehaviour
{
	public GameObject[] todayMarks;

	public virtual void ShowItems(int _level)
	{
		for(int i = 0; i < todayMarks.Length; i++)
			todayMarks[i].SetActive(i == _level);
	}
}
