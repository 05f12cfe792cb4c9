using UnityEngine;

/// <summary>
/// An enemy in play; its preview is what the enemy detail panel shows.
/// </summary>
[System.Serializable]
public class Enemy : MonoBehaviour
{
	public GameObject preview;
	public EnemyType type;
}
