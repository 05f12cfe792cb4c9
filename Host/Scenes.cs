using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The game's scenes, built as the Unity scene files would hold them, with the inspector values
	/// the components need.
	/// </summary>
	public static class Scenes
	{
		public static void RegisterAll()
		{
			Engine.RegisterScene("GATest", BuildGATest);
			Engine.RegisterScene("Loading", BuildLoading);
			Engine.RegisterScene("Game", BuildGame);
			// Not a scene: the sample content tool, run by name like one.
			Engine.RegisterScene("GenerateActivityInfo", () => new GenerateActivityInfo());
		}

		/// <summary>The loading screen: the loader with its widgets and the main camera. It loads the
		/// game scene additively.</summary>
		static void BuildLoading()
		{
			var loader = new Wiring().Root<LevelLoadManager>();
			loader.addLoad = true;
			loader.cam.gameObject.tag = "MainCamera";
		}

		/// <summary>Array sizes, by Class.field, as the callers index them.</summary>
		static readonly Dictionary<string, int> GameArrays = new Dictionary<string, int>
		{
			{ "InGameUI.buffIndicators", 2 }, { "InGameUI.buffTimers", 2 }, { "InGameUI.buffButtons", 2 },
			{ "StoryModeReadyPanel.stars", 3 }, { "StoryModeReadyPanel.rewardItemSlots", 2 },
			{ "StoryModeReadyPanel.buySkillBtn", 2 }, { "StoryModeReadyPanel.skillNum", 2 },
			{ "PresentMenu.presentBlocks", 6 }, { "PresentMenu.presentButtons", 6 }, { "PresentMenu.presentBtnText", 6 },
			{ "PresentMenu.presentGotButtons", 6 }, { "PresentMenu.presentText", 6 }, { "PresentMenu.pricesText", 5 },
			{ "ShopManager.shopPacks", 4 }, { "FishPanel.shopItemBtns", 4 },
			{ "DailyMissionPanel.chests", 3 }, { "DailyMissionPanel.RewardBtns", 3 },
			{ "MissionBoard.missionTexts", 3 }, { "CatTeamBar.catTexts", 3 }, { "CatTeamBar.slotBtns", 3 }, { "RewardList.todayMarks", 7 },
			{ "Database.shipPreviews", 6 }, { "Database.levelPreviews", 4 }, { "SelectFoodPanel.foodBtns", 3 },
			{ "DailyMissionPanel.missionItems", 3 }, { "ActivityPanel.activityBtns", 5 }, { "ActivityPanel.activityDetails", 5 },
			{ "ActivityPanel.activityTitleTexts", 5 }, { "ActivityPanel.activityReadButtonNums", 5 }, { "ActivityPanel.activity_01_btns", 4 },
			{ "ActivityPanel.activity_01_btnTexts", 4 }, { "ActivityPanel.activity_01_descriptionText", 4 },
			{ "StoryModeMenu.levelBtns", 12 },
		};

		/// <summary>Menus, panels and the message box wait hidden until they are shown.</summary>
		static bool StartsInactive(Type type)
		{
			for(var t = type; t != null; t = t.BaseType)
			{
				if(t.Name == "BasePanel" || t.Name == "GameMenu" || t.Name == "MessageBox") return true;
			}
			return false;
		}

		/// <summary>The game: every manager, MenuSystem with all its menus and panels, the shop,
		/// presents, activities, messages and analytics, with their inspector values.</summary>
		static void BuildGame()
		{
			var wiring = new Wiring(GameArrays, StartsInactive);
			// The timers' clock comes first, so every Update reads this frame's steps.
			wiring.Root(typeof(TimerController), "TimerController");
			var singles = typeof(GameManager).Assembly.GetTypes()
				.Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && Wiring.IsSingle(t))
				.OrderBy(t => t == typeof(Database) ? 0 : 1).ThenBy(t => t.Name);
			foreach(var type in singles) wiring.Root(type, type.Name);
			SetUpAnalytics(wiring.Root<Stats.Analytics>());

			wiring.Root<MessageManager>().msgs = new List<MessageData>();
			var game = wiring.Root<GameManager>();
			game.countDownMenu = wiring.Root<CountDownMenu>().gameObject;
			game.puaseBtn.gameObject.SetActive(false);
			wiring.Root<ReadyMenu>().sNewShip.SetActive(false);
			wiring.Root<EnemyDetailPanel>().tDescription.gameObject.AddComponent<WrapText>();
			var presents = wiring.Root<PresentManager>();
			presents.PopUpAtStart = true;
			presents.presentText = new[]
			{
				"5 cannons, 5 shields", "50 fish, 50000 coins, items", "3 cats", "3 cats, 200 fish, 10000 coins, 15 cannons",
				"a ship, 300 fish, 30 cannons, 10 shields", "500 fish, 10 cannons, 10 shields", "12 fish"
			};
			// Feeding: three foods (the bag's ITEM_100 to ITEM_102), shown while a cat eats.
			var feeding = wiring.Root<CatsMenu>().foodSlotMenu;
			feeding.food = new[] { Food(feeding, 500, "Mag"), Food(feeding, 1000, "CPU"), Food(feeding, 2000, "Cub") };
			feeding.gameObject.SetActive(false);
			var shop = wiring.Root<ShopManager>();
			shop.staminaFreeBtn.gameObject.SetActive(false);
			shop.fishFreeBtn.gameObject.SetActive(false);
			shop.coinsFreeBtn.gameObject.SetActive(false);
			SetPack(shop.shopPacks[0], 12, "0.1");
			SetPack(shop.shopPacks[1], 50, "5");
			SetPack(shop.shopPacks[2], 123, "10");
			SetPack(shop.shopPacks[3], 360, "25");
			SetPack(shop.specialPack, 40, "40");
			shop.specialPack.coins = 1000;
			shop.specialPack.stamina = 1;
			shop.specialPack.discountPrice = "18";
			// The carousel: block i (present i) moves with the list's target and holds its own
			// widgets; pricesText[i] is the price of present i + 1.
			var presentMenu = wiring.Root<PresentMenu>();
			var list = presentMenu.scrollingList;
			list.direction = ScrollingDirection.Horizontal;
			list.blockNum = 6;
			list.blockSize = 400;
			list.scrollingMargin = 60;
			list.end = -200;
			list.start = list.end + list.blockNum * list.blockSize;
			for(int i = 0; i < list.blockNum; i++)
			{
				var block = presentMenu.presentBlocks[i].transform;
				block.parent = list.target.transform;
				block.localPosition = new Vector3(i * list.blockSize, 0, 0);
				presentMenu.presentButtons[i].transform.parent = block;
				presentMenu.presentGotButtons[i].transform.parent = block;
				presentMenu.presentGotButtons[i].AddComponent<exSpriteFont>().text = "GOT";
				presentMenu.presentBtnText[i].transform.parent = presentMenu.presentButtons[i].transform;
				presentMenu.presentText[i].transform.parent = block;
				presentMenu.presentText[i].text = presents.presentText[i];
				if(i > 0) presentMenu.pricesText[i - 1].transform.parent = block;
			}

			SetUpPlay(wiring);

			// The activity panel's detail pages (by ActivityType) hold their own widgets.
			var act = wiring.Root<ActivityPanel>();
			var pages = new Component[][]
			{
				act.activity_01_btns.Concat<Component>(act.activity_01_btnTexts).Concat(act.activity_01_descriptionText).ToArray(),
				new Component[] { act.activity_02_btn, act.activity_02_btnText, act.activity_02_StatusText, act.activity_02_TipText, act.activity_02_Mask.transform },
				new Component[0], new Component[0], new Component[] { act.activity_05_btn },
			};
			for(int i = 0; i < pages.Length; i++)
				foreach(var c in pages[i]) c.transform.parent = act.activityDetails[i].transform;

			// Buttons are touched through their collider and framed by a border sprite.
			foreach(var root in Engine.Roots())
			{
				foreach(var button in Buttons(root))
				{
					button.gameObject.AddComponent<BoxCollider>();
					button.gameObject.AddComponent<exSpriteBorder>();
				}
			}
		}

		/// <summary>A level's play: the level buttons' labels; the in-game UI's widgets inside the
		/// objects that show and hide them (the pause button shows only in play); the player's ship,
		/// which the repair bullet hits, and its skills' ready sound; the pieces of the play field no
		/// class holds: the pooled repair bullet, the door lights and the flash bar.</summary>
		static void SetUpPlay(Wiring wiring)
		{
			var levels = Database.LoadTable<Level[]>("Levels").Where(l => l.mode == GameMode.Story || l.mode == GameMode.Endless).ToArray();
			var levelBtns = wiring.Root<StoryModeMenu>().levelBtns;
			for(int i = 0; i < levelBtns.Length; i++) levelBtns[i].gameObject.AddComponent<exSpriteFont>().text = levels[i].name;
			wiring.Root<PresentManager>().PopUpInLevel = true;

			var ui = wiring.Root<MenuSystem>().inGameUI;
			Under(wiring.Root<GameManager>().puaseBtn.gameObject, ui.gameObject);
			for(int i = 0; i < ui.buffIndicators.Length; i++)
			{
				Under(ui.buffButtons[i].gameObject, ui.buffIndicators[i]);
				Under(ui.buffTimers[i].gameObject, ui.buffIndicators[i]);
			}
			Under(ui.buffInfoText.gameObject, ui.buffInfo);
			foreach(var icon in new[] { ui.speedNormalIcon, ui.speedUpIcon, ui.speedMaxIcon, ui.speedText.gameObject }) Under(icon, ui.speedBtn.gameObject);
			ui.speedBtn.gameObject.SetActive(false);
			ui.speedLockedBtn.gameObject.SetActive(false);
			Under(ui.armorBar.gameObject, ui.armorBarGameObject);
			ui.chestPrefab.AddComponent<DropChestAnimHandler>();

			var player = wiring.Root<PlayerController>();
			player.readySound = new AudioClip { name = "ready" };
			player.gameObject.tag = "Player";
			player.gameObject.AddComponent<BoxCollider>();
			wiring.Root(typeof(RepairBullet), "RepairBullet").gameObject.AddComponent<Entity>();
			var door = (DoorLight)wiring.Root(typeof(DoorLight), "doorLight");
			Under(door.gameObject, ui.gameObject);
			door.lights = Enumerable.Range(0, 4).Select(i => new LightState { exborder = new GameObject("lights[" + i + "]").AddComponent<exSpriteBorder>() }).ToArray();
			foreach(var light in door.lights)
			{
				Under(light.exborder.gameObject, door.gameObject);
				light.exborder.color = new Color(1, 0, 0, 1);
			}
			var flash = wiring.Root(typeof(FlashBar), "flashBar").gameObject;
			Under(flash, ui.gameObject);
			flash.AddComponent<exSprite>().color = new Color(1, 1, 1, 0);
		}

		static void Under(GameObject child, GameObject parent)
		{
			child.transform.parent = parent.transform;
		}

		static IEnumerable<CustomButton> Buttons(GameObject go)
		{
			var own = go.GetComponents<CustomButton>();
			return own.Concat(Enumerable.Range(0, go.transform.childCount).SelectMany(i => Buttons(go.transform.GetChild(i).gameObject)));
		}

		static FoodSlot Food(FoodSlotMenu _menu, int _exp, string _name)
		{
			var food = new GameObject(_name);
			food.transform.parent = _menu.transform;
			food.SetActive(false);
			return new FoodSlot { exp = _exp, food = food, foodName = _name };
		}

		static void SetPack(ShopPack pack, int fish, string price)
		{
			pack.fish = fish;
			pack.price = price;
			pack.productName = fish + " fish";
		}

		/// <summary>The PELTARO test scene: the test component, the manager and Stats.Analytics.</summary>
		static void BuildGATest()
		{
			var wiring = new Wiring();
			wiring.Root<GATest>();
			wiring.Root<PELTARO.AnalyticsManager>();
			SetUpAnalytics(wiring.Root<Stats.Analytics>());
		}

		static void SetUpAnalytics(Stats.Analytics analytics)
		{
			analytics.bundleVersion = "1.0.0";
			analytics.enableDebug = true;
			analytics.locationsToCache = new List<CBLocation> { new CBLocation { showRate = 3 } };
		}
	}
}
