using System;
using UnityEngine;

/// <summary>
/// A level reward: its icon, and a button that tells what it is.
/// </summary>
[Serializable]
public class RewardItemSlot : MonoBehaviour
{
	public CustomButton btn;
	public exSprite icon;
}
