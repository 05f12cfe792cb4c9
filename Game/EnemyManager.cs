using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Kinds of enemy; the name is the enemy's localisation key (sheet "Enemy").
/// </summary>
public enum EnemyType
{
	Fighter,
	Bomber,
	Carrier,
	Boss
}

/// <summary>
/// Whether the player has seen an enemy kind: 0 = not yet, 1 = seen (saved with the player).
/// </summary>
[System.Serializable]
public class EnemyStatus
{
	public int status;
}

[System.Serializable]
public class EnemyManager : MonoBehaviour
{
	[System.NonSerialized]
	private static EnemyManager instance;
	
	public Level[] levels;
	public Dictionary<EnemyType, EnemyStatus> enemyStatusDict;
	public GameObject newEnemyIcon;
	public bool alive;
	public int difficulty;
	
	private Level curLevel;
	private float timeScale = 1f;
	
	public static EnemyManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(EnemyManager)) as EnemyManager;
		return instance;
	}
	
	/// <summary>
	/// Database.Awake may already have put the saved tables here, so each is built only when it
	/// is still missing: the levels from Levels.json, every enemy kind unseen.
	/// </summary>
	public virtual void Awake()
	{
		if(levels == null)
			levels = Database.LoadTable<Level[]>("Levels");
		if(enemyStatusDict == null)
		{
			enemyStatusDict = new Dictionary<EnemyType, EnemyStatus>();
			foreach(EnemyType type in System.Enum.GetValues(typeof(EnemyType)))
				enemyStatusDict.Add(type, new EnemyStatus());
		}
	}
	
	public virtual void SetupCurLevel(Level _level)
	{
		curLevel = _level;
	}
	
	public virtual Level GetCurLevel()
	{
		return curLevel;
	}
	
	public virtual GameMode GetCurGameMode()
	{
		return curLevel.mode;
	}
	
	/// <summary>
	/// The level's speed, which play runs at and a pause restores: 1 for every level.
	/// </summary>
	public virtual float GetTimeScale()
	{
		return timeScale;
	}
	
	public virtual void GameStart()
	{
		alive = true;
	}
	
	public virtual void Reset()
	{
		DestroyAllEnemies();
		difficulty = 0;
	}
	
	public virtual void DestroyAllEnemies()
	{
		GameManager.Instance().ClearScene();
	}
	
	public virtual void HideNewEnemy()
	{
		newEnemyIcon.SetActive(false);
	}
}
