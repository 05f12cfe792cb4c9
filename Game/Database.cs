using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's profile: currencies, stamina, the chosen ship and a few flags.
/// </summary>
[Serializable]
public class PlayerData
{
	public int coins = 5000;
	public int fish = 20;
	public int stamina = 10;
	public int curShip = ShipBoard.FIRST_SHIP_ID;
	public bool infiniteStamina;
	/// <summary>The rating prompt has been answered.</summary>
	public bool rated;
	/// <summary>Games started (WeaponManager.GameStart); drives the rating and present schedule.</summary>
	public int playTimes;
	/// <summary>Bit i set means present i is claimed (PresentManager).</summary>
	public int presentInfo;

	public virtual int GetFish()
	{
		return fish;
	}

	public virtual int GetCoins()
	{
		return coins;
	}
}

/// <summary>
/// The game's item and ship tables, read from Assets/Resources in Awake, and the player's
/// progress, which Save writes to PlayerPrefs "Save" as one JSON string and Awake reads back.
/// </summary>
[Serializable]
public class Database : MonoBehaviour
{
	[NonSerialized]
	private static Database instance;

	public PlayerData player = new PlayerData();
	private List<ItemData> items;
	/// <summary>The bag: the record of every item, num being how many the player holds.</summary>
	public List<ItemInfo> itemsDataList;
	private List<ShipData> ships;
	private CatTeam team;
	/// <summary>Indexed by (int)TutorialStage: 1 while the stage is pending, 0 once it is done.</summary>
	public int[] tutorials;
	public BorderGraphics grayBorder = new BorderGraphics();
	public BorderGraphics purpleBorder = new BorderGraphics();
	/// <summary>Ship preview prefabs by ship id - ShipBoard.FIRST_SHIP_ID.</summary>
	public GameObject[] shipPreviews;
	/// <summary>Level preview prefabs by Level.background.</summary>
	public GameObject[] levelPreviews;

	public static Database Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(Database)) as Database;
		return instance;
	}

	/// <summary>
	/// Reads the JSON table Assets/Resources/_name.json.
	/// </summary>
	public static T LoadTable<T>(string _name)
	{
		return JsonConvert.DeserializeObject<T>(Resources.Load<TextAsset>(_name).text);
	}

	/// <summary>
	/// A new player has the two starting cats in the team, every tutorial pending and no purchases;
	/// a saved game then replaces each area it holds.
	/// </summary>
	public virtual void Awake()
	{
		items = LoadTable<List<ItemData>>("Items");
		itemsDataList = items.Select(d => d.item).ToList();
		ships = LoadTable<List<ShipData>>("Ships");
		team = new CatTeam();
		team.weapons = new WeaponType[] { WeaponType.Calico, WeaponType.Persian };
		tutorials = Enumerable.Repeat(1, Enum.GetValues(typeof(TutorialStage)).Length).ToArray();
		ShopManager.Instance().transactions = new List<TransactionRecord>();
		ActivityManager.Instance().LoadActivityData(null);
		if(PlayerPrefs.HasKey("Save"))
		{
			JsonSerializerSettings settings = new JsonSerializerSettings();
			settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
			JsonConvert.PopulateObject(PlayerPrefs.GetString("Save"), new Progress(this), settings);
		}
	}

	public virtual void Save()
	{
		PlayerPrefs.SetString("Save", JsonConvert.SerializeObject(new Progress(this)));
	}

	public virtual void AddCoins(int _coins)
	{
		player.coins += _coins;
	}

	/// <summary>
	/// A negative amount spends fish.
	/// </summary>
	public virtual void AddFish(int _fish)
	{
		player.fish += _fish;
	}

	public virtual void AddStamina(int _stamina)
	{
		player.stamina += _stamina;
	}

	public virtual ShipData GetShipByID(int _id)
	{
		return ships.Find(s => s.id == _id);
	}

	public virtual ShipData GetCurShip()
	{
		return GetShipByID(player.curShip);
	}

	/// <summary>
	/// One slot per cat the current ship takes: slots a bigger ship adds are empty, a smaller ship
	/// drops the last ones.
	/// </summary>
	public virtual CatTeam GetCurTeam()
	{
		int cats = GetCurShip().cats;
		if(team.weapons.Length != cats)
		{
			WeaponType[] weapons = Enumerable.Repeat(WeaponType.None, cats).ToArray();
			Array.Copy(team.weapons, weapons, Math.Min(cats, team.weapons.Length));
			team.weapons = weapons;
		}
		return team;
	}

	/// <summary>
	/// Null for an unknown id.
	/// </summary>
	public virtual ItemData GetItemData(string _itemID)
	{
		return items.Find(d => d.id == _itemID);
	}

	public virtual ItemData GetBlueprintData(int _shipID)
	{
		return items.Find(d => d.item.type == ItemType.Blueprint && d.item.shipID == _shipID);
	}

	/// <summary>
	/// A fossil is owned when its cat is, a blueprint when its ship is.
	/// </summary>
	public virtual bool ItemIsOwned(string _itemID)
	{
		ItemInfo item = GetItemData(_itemID).item;
		if(item.type == ItemType.Fossil)
			return WeaponManager.Instance().GetState(item.catType) == ItemState.Bought;
		return GetShipByID(item.shipID).itemState == ItemState.Bought;
	}

	public virtual void ShipUnlock(int _shipID)
	{
		GetShipByID(_shipID).itemState = ItemState.Bought;
	}

	public virtual void CatUnlock(WeaponType _type)
	{
		WeaponManager.Instance().weapons[(int)_type].itemState = ItemState.Bought;
	}

	/// <summary>
	/// The number of story levels cleared (their first mission is clear).
	/// </summary>
	public virtual int GetPlayerLevel()
	{
		return EnemyManager.Instance().levels.Count(l => l.mode == GameMode.Story && l.missionList[0].IsClear());
	}

	/// <summary>
	/// True while a story level is still to be cleared.
	/// </summary>
	public virtual bool CheckNewLevel()
	{
		return EnemyManager.Instance().levels.Any(l => l.mode == GameMode.Story && !l.missionList[0].IsClear());
	}

	public virtual string GetCurStageName()
	{
		return string.Format("{0} {1}", Language.Get("STAGE", "Menu"), EnemyManager.Instance().GetCurLevel().name);
	}

	/// <summary>
	/// After a game (WeaponManager.catsMoodOn) every cat of the team loses a tenth of its mood;
	/// feeding raises it again.
	/// </summary>
	public virtual void UpdateCatsMood()
	{
		WeaponManager wm = WeaponManager.Instance();
		if(!wm.catsMoodOn)
			return;
		wm.catsMoodOn = false;
		foreach(WeaponType type in team.weapons)
		{
			if(type != WeaponType.None)
				wm.weapons[(int)type].mood = Math.Max(0f, wm.weapons[(int)type].mood - 0.1f);
		}
		Save();
	}

	/// <summary>
	/// The saved areas of progress. Each property reads or replaces live data, so Save serialises
	/// one of these and Awake populates one from the saved string.
	/// </summary>
	private class Progress
	{
		private Database db;

		public Progress(Database _db)
		{
			db = _db;
		}

		public PlayerData player { get { return db.player; } set { db.player = value; } }
		public Dictionary<string, int> bag
		{
			get { return db.itemsDataList.Where(i => i.num > 0).ToDictionary(i => i.itemID, i => i.num); }
			set { foreach(ItemInfo i in db.itemsDataList) value.TryGetValue(i.itemID, out i.num); }
		}
		public List<string> newItems
		{
			get { return db.itemsDataList.Where(i => i.isNew).Select(i => i.itemID).ToList(); }
			set { foreach(ItemInfo i in db.itemsDataList) i.isNew = value.Contains(i.itemID); }
		}
		public List<ShipData> ships { get { return db.ships; } set { db.ships = value; } }
		public CatTeam team { get { return db.team; } set { db.team = value; } }
		public int[] tutorials { get { return db.tutorials; } set { db.tutorials = value; } }
		public Weapon[] cats { get { return WeaponManager.Instance().weapons; } set { WeaponManager.Instance().weapons = value; } }
		public Level[] levels { get { return EnemyManager.Instance().levels; } set { EnemyManager.Instance().levels = value; } }
		public Dictionary<EnemyType, EnemyStatus> enemies { get { return EnemyManager.Instance().enemyStatusDict; } set { EnemyManager.Instance().enemyStatusDict = value; } }
		public MissionDetail[] dailyMissions { get { return DailyMissionManager.Instance().missionList; } set { DailyMissionManager.Instance().missionList = value; } }
		public DailyMissionRewardConfig dailyMissionRewards { get { return DailyMissionManager.Instance().dailyMissionRewardConfig; } set { DailyMissionManager.Instance().dailyMissionRewardConfig = value; } }
		public int loginDay { get { return DailyRewardManager.Instance().currentRewardLevel; } set { DailyRewardManager.Instance().currentRewardLevel = value; } }
		public DateTime loginDate { get { return DailyRewardManager.Instance().lastRewardDate; } set { DailyRewardManager.Instance().lastRewardDate = value; } }
		public List<TransactionRecord> transactions { get { return ShopManager.Instance().transactions; } set { ShopManager.Instance().transactions = value; } }
		public ActivityData[] activities { get { return ActivityManager.Instance().GetData().ToArray(); } set { ActivityManager.Instance().LoadActivityData(value); } }
		public List<DateTime> discounts { get { return ProfileManager.Instance().discounts; } set { ProfileManager.Instance().discounts = value; } }
	}
}
