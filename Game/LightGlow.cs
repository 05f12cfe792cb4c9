using System;
using UnityEngine;

/// <summary>
/// The glow behind a food: small for the better food, big for the best.
/// </summary>
[Serializable]
public class LightGlow : MonoBehaviour
{
	public GameObject small;
	public GameObject big;

	public virtual void ShowSmall()
	{
		small.SetActive(true);
		big.SetActive(false);
	}

	public virtual void ShowBig()
	{
		small.SetActive(false);
		big.SetActive(true);
	}

	public virtual void Hide()
	{
		small.SetActive(false);
		big.SetActive(false);
	}
}
