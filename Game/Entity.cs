using UnityEngine;

/// <summary>
/// Who fired a shot: the player's side or the enemies'.
/// </summary>
public enum WeaponFlag
{
	Player,
	Enemy
}

/// <summary>
/// Moves its object by velocity (units per second of game time) every frame.
/// </summary>
[System.Serializable]
public class Entity : MonoBehaviour
{
	public Vector3 velocity;
	
	public virtual void Update()
	{
		transform.position = transform.position + velocity * TimerController.deltaTime;
	}
}
