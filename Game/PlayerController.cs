using UnityEngine;

/// <summary>
/// A timed buff on the player's ship; its indicator shows in the in-game UI while it is on.
/// </summary>
[System.Serializable]
public class PlayerBuff
{
	public string instruction;
	public float duration;
	private bool on;
	private float endTime;
	
	public PlayerBuff(string _instruction, float _duration)
	{
		instruction = _instruction;
		duration = _duration;
	}
	
	/// <summary>
	/// Localisation key (sheet "Menu") of the buff's tip.
	/// </summary>
	public virtual string Instruction()
	{
		return instruction;
	}
	
	public virtual bool IsOn()
	{
		return on;
	}
	
	public virtual float TimeLeft()
	{
		return endTime - Time.time;
	}
	
	/// <summary>
	/// Starts the buff, or restarts it, for its whole duration.
	/// </summary>
	public virtual void On()
	{
		on = true;
		endTime = Time.time + duration;
		MenuSystem.Instance().inGameUI.PlayerBuffOn(this);
	}
	
	public virtual void Off()
	{
		on = false;
		MenuSystem.Instance().inGameUI.PlayerBuffOff(this);
	}
	
	/// <summary>
	/// Turns the buff off once its time is up.
	/// </summary>
	public virtual void Update()
	{
		if(on && Time.time >= endTime)
			Off();
	}
}

[System.Serializable]
public class PlayerController : MonoBehaviour
{
	[System.NonSerialized]
	private static PlayerController instance;
	
	// Seconds the player has to buy a revive once the ship is destroyed.
	private const float COUNT_DOWN_TIME = 10f;
	
	public Ship ship;
	public PlayerBuff attackUpBuff = new PlayerBuff("AttackUpBuff", 10f);
	public PlayerBuff healBuff = new PlayerBuff("HealBuff", 10f);
	public AudioClip readySound;
	public int continueCount;
	public bool alive;
	public float countDown = COUNT_DOWN_TIME;
	public bool countDownOn;
	
	public static PlayerController Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(PlayerController)) as PlayerController;
		return instance;
	}
	
	/// <summary>
	/// Until a run starts, the ship is the player's current one, so the in-game UI always has one.
	/// </summary>
	public virtual void Start()
	{
		ShipData shipData = Database.Instance().GetCurShip();
		ship = new Ship(shipData, shipData.GetLevel());
	}
	
	/// <summary>
	/// The revive count-down runs in real time, since the game is paused while it shows; at 0 the
	/// run is over.
	/// </summary>
	public virtual void Update()
	{
		attackUpBuff.Update();
		healBuff.Update();
		if(countDownOn)
		{
			countDown -= TimerController.realDeltaTime;
			if(countDown <= 0)
			{
				countDownOn = false;
				GameManager.Instance().GameOver();
			}
		}
	}
	
	/// <summary>
	/// The run's ship is the one GameManager's ship config names, at that level.
	/// </summary>
	public virtual void GameStart()
	{
		GameManager gm = GameManager.Instance();
		ship = new Ship(Database.Instance().GetShipByID(gm.GetCurShipID()), gm.GetCurShipLevel());
		alive = true;
		continueCount = 0;
		countDown = COUNT_DOWN_TIME;
		countDownOn = false;
	}
	
	public virtual void Reset()
	{
		alive = false;
		countDownOn = false;
		attackUpBuff.Off();
		healBuff.Off();
	}
	
	/// <summary>
	/// A power-up picked up in play (sent by the gameplay) starts the buff
	/// with that instruction key.
	/// </summary>
	public virtual void PowerUp(string _instruction)
	{
		(_instruction == healBuff.instruction ? healBuff : attackUpBuff).On();
	}
	
	public virtual void Heal(int _amount)
	{
		ship.HP = Mathf.Clamp(ship.HP + _amount, 0f, ship.maxHP);
	}
	
	public virtual void ResumeCountDown()
	{
		countDownOn = true;
	}
	
	/// <summary>
	/// Revives the ship in place with full HP and lets play go on.
	/// </summary>
	public virtual void Reborn()
	{
		countDownOn = false;
		countDown = COUNT_DOWN_TIME;
		MenuSystem.Instance().countDownMenu.gameObject.SetActive(false);
		ship.HP = ship.maxHP;
		alive = true;
		continueCount++;
		GameManager.Instance().GameResumeWithoutMenu();
	}
}
