using System;
using UnityEngine;

/// <summary>
/// The map preview on the ready menu.
/// </summary>
[Serializable]
public class MapPreview : MonoBehaviour
{
}
