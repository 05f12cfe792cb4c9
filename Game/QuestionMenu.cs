using System;
using UnityEngine;

/// <summary>
/// The question popup of the daily reward panel.
/// </summary>
[Serializable]
public class QuestionMenu : MonoBehaviour
{
}
