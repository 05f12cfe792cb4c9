using System;
using UnityEngine;

/// <summary>
/// A cat's slot on the in-game UI.
/// </summary>
[Serializable]
public class WeaponSlot : MonoBehaviour
{
}
