using UnityEngine;

/// <summary>
/// The run's score: coins picked up and distance flown. The coins go to the player once, when
/// the run ends.
/// </summary>
[System.Serializable]
public class ScoreManager : MonoBehaviour
{
	[System.NonSerialized]
	private static ScoreManager instance;
	
	// Distance flown per second of game time.
	private const float SPEED = 10f;
	
	public int coins;
	private float distance;
	private bool running;
	private bool paid;
	
	public static ScoreManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(ScoreManager)) as ScoreManager;
		return instance;
	}
	
	public virtual void Update()
	{
		if(running)
			distance += SPEED * Time.deltaTime;
	}
	
	public virtual void Reset()
	{
		coins = 0;
		distance = 0;
		running = false;
		paid = false;
		ChestManager.Instance().Reset();
	}
	
	public virtual void onStartGame()
	{
		running = true;
	}
	
	/// <summary>
	/// Stops the distance count, so the result shows the run as it ended.
	/// </summary>
	public virtual void CalculateResult()
	{
		running = false;
	}
	
	/// <summary>
	/// Ends the run and pays its coins; later calls for the same run pay nothing.
	/// </summary>
	public virtual void onGameOver()
	{
		running = false;
		if(paid)
			return;
		paid = true;
		Database.Instance().AddCoins(coins);
		Database.Instance().Save();
	}
	
	public virtual int GetTotalCoins()
	{
		return coins;
	}
	
	public virtual float GetDistance()
	{
		return distance;
	}
}
