using UnityEngine;

/// <summary>
/// Counts the chests dropped in the current run.
/// </summary>
[System.Serializable]
public class ChestManager : MonoBehaviour
{
	[System.NonSerialized]
	private static ChestManager instance;
	
	private int length;
	
	public static ChestManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(ChestManager)) as ChestManager;
		return instance;
	}
	
	public virtual int GetLength()
	{
		return length;
	}
	
	/// <summary>
	/// A chest dropped where the enemy was: counted, and shown by the in-game UI.
	/// </summary>
	public virtual void AddChest(Transform _enemyTransform)
	{
		length++;
		MenuSystem.Instance().inGameUI.OnChestAdd(_enemyTransform);
	}
	
	public virtual void Reset()
	{
		length = 0;
	}
}
