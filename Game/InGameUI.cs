/*
 * Drives the in-game HUD each frame: buff countdowns, fire and skill button readiness and
 * cooldown, and the armor bar, all read from the PlayerController singleton cached in Awake. Buff
 * slots are matched by position: playerBuffs holds the attack-up and heal buffs in that order, and
 * buffIndicators, buffTimers and buffButtons must hold at least as many entries in the same order.
 * OnGameStart and OnGameOver reset per-round state, and PlayerBuffOn and PlayerBuffOff switch one
 * slot's indicator and tip button. The speed button cycles Time.timeScale through 1, 1.5 and 2 in
 * Story mode, and a dropped chest feeds the chest counter.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class InGameUI : MonoBehaviour
{
	public exSpriteFont chestNumText;

	public GameObject chestPrefab;

	public HPbar armorBar;

	public GameObject armorBarGameObject;

	public GameObject[] buffIndicators;

	public exSpriteFont[] buffTimers;

	public CustomButton[] buffButtons;

	public GameObject buffInfo;

	public exSpriteFont buffInfoText;

	public SkillButton fireBtn;

	public SkillButton skillBtn;

	public CustomButton speedBtn;

	public CustomButton speedLockedBtn;

	public GameObject speedNormalIcon;

	public GameObject speedUpIcon;

	public GameObject speedMaxIcon;

	public exSpriteFont speedText;

	public WeaponSlot[] weaponSlots;

	private GameObject chestGameObject;

	private List<PlayerBuff> playerBuffs;

	/// <summary>
	/// Accumulates seconds while buffInfo is active and is compared against buffInfoInterval, which
	/// the constructor sets to 3 seconds.
	/// </summary>
	private float buffInfoTimer;

	private float buffInfoInterval;

	/// <summary>
	/// Holds "Normal", "1.5" or "2"; TimeScaleToggle advances it and UpdateSpeedBtn mirrors it in
	/// the icons and text.
	/// </summary>
	private string speedUpState;

	private EnemyManager em;

	private PlayerController player;

	public InGameUI()
	{
		this.playerBuffs = new List<PlayerBuff>();
		this.buffInfoInterval = 3f;
		this.speedUpState = "Normal";
	}

	/// <summary>
	/// Unity runs Awake before Start, so playerBuffs is filled before Start loops over its count;
	/// the add order fixes which indicator, timer and button each buff uses.
	/// </summary>
	public virtual void Awake()
	{
		this.em = EnemyManager.Instance();
		this.player = PlayerController.Instance();
		this.playerBuffs.Add(this.player.attackUpBuff);
		this.playerBuffs.Add(this.player.healBuff);
	}

	/// <summary>
	/// Hides every buff slot and clears its tip handler, plus the chest counter and buff info, so
	/// nothing shows before a buff turns on.
	/// </summary>
	public virtual void Start()
	{
		this.chestNumText.gameObject.SetActive(false);
		int i = 0;
		int count = this.playerBuffs.Count;
		while (i < count)
		{
			this.buffIndicators[i].SetActive(false);
			this.buffButtons[i].releaseFunc = null;
			i++;
		}
		this.buffInfo.SetActive(false);
	}

	/// <summary>
	/// Each step reads the player's state itself, so the HUD is refreshed by polling rather than by
	/// events.
	/// </summary>
	public virtual void Update()
	{
		this.UpdatePlayerBuff();
		this.UpdateSkillButton();
		this.UpdateArmor();
	}

	/// <summary>
	/// Resets the speed display to x1 through UpdateSpeedBtn, which changes icons and text but does
	/// not touch Time.timeScale.
	/// </summary>
	public virtual void OnGameStart()
	{
		this.chestNumText.gameObject.SetActive(false);
		this.InitSkillButton();
		if (EnemyManager.Instance().GetCurGameMode() == GameMode.Story)
		{
			this.speedUpState = "Normal";
			this.UpdateSpeedBtn();
			this.speedBtn.releaseFunc = this.TimeScaleToggle;
			this.speedLockedBtn.releaseFunc = delegate
			{
				MenuSystem.Instance().ShowFloatingWindow(Language.Get("ThreeStarMissionUnlock", "Tip"), this.speedLockedBtn.transform, new Vector3(0f, -100f, 0f));
			};
			// The speed control is usable only when the current level reports 3 completed
			// missions; otherwise the locked button shows a localized tip below itself.
			if (EnemyManager.Instance().GetCurLevel().GetMissionCompleteNum() == 3)
			{
				this.speedBtn.gameObject.SetActive(true);
				this.speedLockedBtn.gameObject.SetActive(false);
			}
			else
			{
				this.speedBtn.gameObject.SetActive(false);
				this.speedLockedBtn.gameObject.SetActive(true);
			}
		}
		else
		{
			// Outside Story mode both speed buttons stay hidden.
			this.speedBtn.gameObject.SetActive(false);
			this.speedLockedBtn.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Repeats the buff-slot reset from Start so indicators and tips from this round do not carry
	/// into the next.
	/// </summary>
	public virtual void OnGameOver()
	{
		int i = 0;
		int count = this.playerBuffs.Count;
		while (i < count)
		{
			this.buffIndicators[i].SetActive(false);
			this.buffButtons[i].releaseFunc = null;
			i++;
		}
		this.buffInfo.SetActive(false);
	}

	/// <summary>
	/// If _buff is not in playerBuffs, i ends equal to Count and the array access below throws.
	/// </summary>
	public virtual void PlayerBuffOn(PlayerBuff _buff)
	{
		// Linear search by equality; on a match the loop breaks with i at that slot.
		int i = 0;
		int count = this.playerBuffs.Count;
		while (i < count)
		{
			if (RuntimeServices.EqualityOperator(this.playerBuffs[i], _buff))
			{
				break;
			}
			i++;
		}
		this.buffIndicators[i].SetActive(true);
		// The closure captures i, which does not change after the loop, so the button shows that
		// slot's buff instruction, localized from the Menu table, offset 100 right and 175 down
		// from the button.
		this.buffButtons[i].releaseFunc = delegate
		{
			MenuSystem.Instance().ShowFloatingWindow(Language.Get(this.playerBuffs[i].Instruction(), "Menu"), this.buffButtons[i].transform, new Vector3(100f, -175f, 0f));
		};
	}

	/// <summary>
	/// Unlike PlayerBuffOn, it checks every slot and does nothing when the buff is absent.
	/// </summary>
	public virtual void PlayerBuffOff(PlayerBuff _buff)
	{
		int i = 0;
		int count = this.playerBuffs.Count;
		while (i < count)
		{
			if (RuntimeServices.EqualityOperator(this.playerBuffs[i], _buff))
			{
				this.buffButtons[i].releaseFunc = null;
				this.buffIndicators[i].SetActive(false);
			}
			i++;
		}
	}

	/// <summary>
	/// First runs the auto-hide countdown for buffInfo on TimerController.deltaTime, then rewrites
	/// the timer text of each active buff; null entries are skipped.
	/// </summary>
	public virtual void UpdatePlayerBuff()
	{
		if (this.buffInfo.activeInHierarchy)
		{
			if (this.buffInfoTimer < this.buffInfoInterval)
			{
				this.buffInfoTimer += TimerController.deltaTime;
			}
			else
			{
				this.buffInfo.SetActive(false);
			}
		}
		int i = 0;
		int count = this.playerBuffs.Count;
		while (i < count)
		{
			if (!RuntimeServices.EqualityOperator(this.playerBuffs[i], null))
			{
				if (this.playerBuffs[i].IsOn())
				{
					// Formats time left as m:ss, e.g. 75.4 seconds gives minutes 1 and seconds 15,
					// shown as 1:15, and 7.9 seconds gives 0:07.
					float timeLeft = this.playerBuffs[i].TimeLeft();
					int minutes = Mathf.FloorToInt(timeLeft / 60f);
					int seconds = Mathf.FloorToInt(timeLeft % 60f);
					string secondsText = null;
					if (seconds < 10)
					{
						secondsText = RuntimeServices.op_Addition("0", seconds.ToString());
					}
					else
					{
						secondsText = seconds.ToString();
					}
					this.buffTimers[i].text = string.Format("{0}:{1}", minutes.ToString(), secondsText);
				}
			}
			i++;
		}
	}

	/// <summary>
	/// Spawns a chest at the given enemy's position with z lowered by 100; a chest still present
	/// from before is destroyed first and the counter is refreshed through SetChestNum.
	/// </summary>
	public virtual void OnChestAdd(Transform _enemyTransform)
	{
		if (this.chestGameObject != null)
		{
			UnityEngine.Object.Destroy(this.chestGameObject);
			this.SetChestNum();
		}
		Vector3 position = _enemyTransform.position;
		position.z -= 100f;
		this.chestGameObject = (GameObject)UnityEngine.Object.Instantiate(this.chestPrefab, position, Quaternion.identity);
		if (!(this.chestGameObject == null))
		{
			// The counter text transform is handed over only when the spawned chest has a
			// DropChestAnimHandler component.
			DropChestAnimHandler dropChestAnimHandler = this.chestGameObject.GetComponent(typeof(DropChestAnimHandler)) as DropChestAnimHandler;
			if (!(dropChestAnimHandler == null))
			{
				dropChestAnimHandler.SetTextTransform(this.chestNumText.transform);
			}
		}
	}

	/// <summary>
	/// Cycles Normal to 1.5 to 2 and back, setting Time.timeScale to 1.5, 2 and 1; any other state
	/// leaves the scale unchanged and only refreshes the display.
	/// </summary>
	public virtual void TimeScaleToggle()
	{
		string state = this.speedUpState;
		if (state == "Normal")
		{
			this.speedUpState = "1.5";
			Time.timeScale = 1.5f;
		}
		else if (state == "1.5")
		{
			this.speedUpState = "2";
			Time.timeScale = 2f;
		}
		else if (state == "2")
		{
			this.speedUpState = "Normal";
			Time.timeScale = 1f;
		}
		this.UpdateSpeedBtn();
	}

	/// <summary>
	/// Shows exactly one of the three icons, with the matching x1, x1.5 or x2 text.
	/// </summary>
	private void UpdateSpeedBtn()
	{
		string state = this.speedUpState;
		if (state == "Normal")
		{
			this.speedNormalIcon.SetActive(true);
			this.speedUpIcon.SetActive(false);
			this.speedMaxIcon.SetActive(false);
			this.speedText.text = "x1";
		}
		else if (state == "1.5")
		{
			this.speedNormalIcon.SetActive(false);
			this.speedUpIcon.SetActive(true);
			this.speedMaxIcon.SetActive(false);
			this.speedText.text = "x1.5";
		}
		else if (state == "2")
		{
			this.speedNormalIcon.SetActive(false);
			this.speedUpIcon.SetActive(false);
			this.speedMaxIcon.SetActive(true);
			this.speedText.text = "x2";
		}
	}

	/// <summary>
	/// Armor as a fraction of its max, e.g. 30 of 120 gives 0.25.
	/// </summary>
	private void UpdateArmor()
	{
		float armorFraction = this.player.ship.armor.Get() / this.player.ship.armor.GetMax();
		this.SetArmorValue(armorFraction);
	}

	/// <summary>
	/// Clamps to 0..1 and hides the bar entirely at zero instead of drawing it empty.
	/// </summary>
	private void SetArmorValue(float _value)
	{
		_value = Mathf.Clamp(_value, 0f, 1f);
		if (!(_value <= 0f))
		{
			this.armorBarGameObject.SetActive(true);
			this.armorBar.SetValue(_value);
		}
		else
		{
			this.armorBarGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Zero chests hide the counter; otherwise it punch-scales the counter and shows x plus the
	/// count, e.g. x3.
	/// </summary>
	private void SetChestNum()
	{
		int length = ChestManager.Instance().GetLength();
		if (this.chestGameObject != null)
		{
			UnityEngine.Object.Destroy(this.chestGameObject);
		}
		if (length == 0)
		{
			this.chestNumText.gameObject.SetActive(false);
		}
		else
		{
			iTween.PunchScale(this.chestNumText.gameObject, new Vector3(1.1f, 1.1f, 1f), 1f);
			this.chestNumText.gameObject.SetActive(true);
			this.chestNumText.text = RuntimeServices.op_Addition("x", length.ToString());
		}
	}

	/// <summary>
	/// The skill button is shown only outside the tutorial and when the ship has a shield skill,
	/// and only then is it bound to FireSkill.
	/// </summary>
	private void InitSkillButton()
	{
		this.fireBtn.releaseFunc = this.player.ship.FireWeapon;
		this.fireBtn.SetIcon(this.player.ship.fire.icon);
		this.skillBtn.gameObject.SetActive(false);
		if (TutorialManager.Instance().tutorialOn)
		{
			this.skillBtn.gameObject.SetActive(false);
		}
		else if (this.player.ship.shield != null)
		{
			this.skillBtn.gameObject.SetActive(true);
			this.skillBtn.SetIcon(this.player.ship.shield.icon);
			this.skillBtn.releaseFunc = this.player.ship.FireSkill;
		}
		else
		{
			this.skillBtn.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// For each skill, readiness drives its button: when ready, a button that is not alive is
	/// enabled and plays the ready sound once; while cooling down, it is disabled and shows
	/// GetCDRate.
	/// </summary>
	private void UpdateSkillButton()
	{
		ShipSkill fire = this.player.ship.fire;
		ShipSkill shield = null;
		if (fire != null)
		{
			if (fire.Ready)
			{
				if (!this.fireBtn.alive)
				{
					AudioManager.Instance().PlaySFX(PlayerController.Instance().readySound);
					this.fireBtn.SetEnabled(true);
				}
				// In the tutorial the count badge is hidden and the flash state is left as it is.
				if (TutorialManager.Instance().tutorialOn)
				{
					this.fireBtn.SetCount(false, 0);
				}
				else
				{
					this.fireBtn.SetCount(true, fire.ItemNum());
					float hpFraction = PlayerController.Instance().ship.HP / PlayerController.Instance().ship.maxHP;
					// Flashes only while HP is above 15% and below 30% of max, e.g. 25 of 100
					// flashes but 10 of 100 does not.
					if (!(hpFraction >= 0.3f) && !(hpFraction <= 0.15f))
					{
						this.fireBtn.PingPongFlash();
					}
					else
					{
						this.fireBtn.StopPingPongFlash();
					}
				}
				this.fireBtn.SetCoolDown(false, 0f);
			}
			else
			{
				if (this.fireBtn.alive)
				{
					this.fireBtn.SetEnabled(false);
				}
				this.fireBtn.SetCoolDown(true, fire.GetCDRate());
			}
		}
		shield = this.player.ship.shield;
		if (shield != null)
		{
			if (shield.Ready)
			{
				Database database = Database.Instance();
				if (!this.skillBtn.alive)
				{
					AudioManager.Instance().PlaySFX(PlayerController.Instance().readySound);
					this.skillBtn.SetEnabled(true);
				}
				this.skillBtn.SetCount(true, shield.ItemNum());
				this.skillBtn.SetCoolDown(false, 0f);
				float hpFraction = PlayerController.Instance().ship.HP / PlayerController.Instance().ship.maxHP;
				// Unlike the fire button, the skill button flashes at any HP below 30%, with no
				// lower bound.
				if (!(hpFraction >= 0.3f))
				{
					this.skillBtn.PingPongFlash();
				}
				else
				{
					this.skillBtn.StopPingPongFlash();
				}
			}
			else
			{
				if (this.skillBtn.alive)
				{
					this.skillBtn.SetEnabled(false);
				}
				this.skillBtn.SetCoolDown(true, shield.GetCDRate());
			}
		}
	}
}
