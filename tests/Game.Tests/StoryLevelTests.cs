/*
 * Plays story levels end to end through the harness, from a level's ready panel through departure,
 * game events sent by message, the in-game UI and the result. It checks analytics calls and saved
 * progress along the way. The helpers wrap the usual sequence of Open, Start, Send for game events
 * and Quit back to the story mode menu, and Play joins the first two. Level buttons are indexes
 * into the story mode menu, so button 0 opens 1-1, button 2 opens 1-3 and button 11 the endless
 * level.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A story level from the ready panel to its result, the tutorial game,
	/// the in-game UI and the play field's pieces.</summary>
	public class StoryLevelTests : PlayerTest
	{
		/// <summary>
		/// Shorthands for the singletons, fetched again on each access.
		/// </summary>
		static Database Db => Database.Instance();
		static GameManager Gm => GameManager.Instance();
		static PlayerController Player => PlayerController.Instance();
		/// <summary>
		/// Path prefix of the in-game UI, joined to child names such as "puaseBtn".
		/// </summary>
		const string UI = "MenuSystem/inGameUI/";

		static Level Lv(string name)
		{
			// First throws when no level has that name.
			return EnemyManager.Instance().levels.First(l => l.name == name);
		}

		static void Clear(string level, int missions = 1)
		{
			// Marks the level's first missions clear, in order from index 0.
			for(int i = 0; i < missions; i++) Lv(level).missionList[i].SetClear(true);
		}

		/// <summary>Picks the level in the story mode menu (index of its button).</summary>
		static void Open(int button)
		{
			// From the ready menu the story mode button is tapped first; from the story mode menu
			// or an open ready panel, the level button is tapped directly.
			if(World.Shown("ReadyMenu")) World.Tap("ReadyMenu/storyModeBtn");
			World.Tap("StoryModeMenu/levelBtns[" + button + "]");
		}

		/// <summary>Starts the panel's level and waits for the departure to end in play.</summary>
		static void Start()
		{
			World.Tap("StoryModeReadyPanel/startGameBtn");
			Engine.Wait(3.2f);
		}

		static void Play(int button)
		{
			Open(button);
			Start();
		}

		/// <summary>
		/// The path defaults to GameManager and is given last, after the argument, when another
		/// object receives the message.
		/// </summary>
		static void Send(string method, string arg = null, string path = "GameManager")
		{
			Engine.Send(path, method, arg);
			Engine.Step();
		}

		/// <summary>The run ends from the pause menu's quit, back on the story mode menu.</summary>
		static void Quit()
		{
			// Sends QuitGame to GameManager and allows 2.2 s for the return to the story mode
			// menu.
			Send("QuitGame");
			Engine.Wait(2.2f);
		}

		static int Calls(string call)
		{
			// Counts exact matches only, so the argument must be the whole call as logged.
			return Umeng.Analytics.Calls.Count(c => c == call);
		}

		static ItemInfo Item(string id)
		{
			return Db.GetItemData(id).item;
		}

		[Fact]
		public void LevelButtonOpensTheReadyPanelWithTeamShipStarsRewardsAndMissions()
		{
			AtReadyMenu(setup: db => Clear("1-2"));
			Open(1);
			Assert.Equal("STAGE 1-2", World.Text("StoryModeReadyPanel/titleText"));
			// The team bar lists Calico and Persian, with the third slot empty.
			Assert.Equal(new[] { "Calico", "Persian", "" }, Enumerable.Range(0, 3).Select(i => World.Text("StoryModeReadyPanel/catTeamBar/catTexts[" + i + "]")));
			Assert.Equal("Lv.1", World.Text("StoryModeReadyPanel/shipLevel"));
			// Exactly one ship model sits under the ship transform.
			Assert.Equal(1, Engine.Find("StoryModeReadyPanel/shipTransform").transform.childCount);
			// The stars' sprite indexes are 1 for the cleared first mission and 0 for the other
			// two.
			Assert.Equal(new[] { 1, 0, 0 }, Enumerable.Range(0, 3).Select(i => World.Get<exSprite>("StoryModeReadyPanel/stars[" + i + "]").index));
			Assert.True(World.Shown("StoryModeReadyPanel/rewardItemSlots[1]"));
			World.Tap("StoryModeReadyPanel/rewardItemSlots[1]/btn");
			// Tapping a reward slot opens the floating window with the item's name and
			// description.
			Assert.Equal("Mag\nCat food: feeding it cheers a cat up.", World.Text("MenuSystem/floatingWindow"));
			Assert.Equal("No cat is knocked out", World.Text("StoryModeReadyPanel/missionBoard/missionTexts[1]"));
			Open(2);
			Assert.Equal("STAGE 1-3", World.Text("StoryModeReadyPanel/titleText"));
			// 1-3 has no second reward slot.
			Assert.False(World.Shown("StoryModeReadyPanel/rewardItemSlots[1]"));
			World.NoErrors();
		}

		[Fact]
		public void ReadyPanelSellsSkillItemsForFishAndSendsAShortTeamToTheSlot()
		{
			AtReadyMenu(setup: db => db.player.fish = 7);
			Open(0);
			World.Tap("StoryModeReadyPanel/buySkillBtn[0]");
			// Cannon costs 5 fish, taking them from 7 to 2, so the second skill item is
			// unaffordable; its purchase opens the not-enough-fish panel and ITEM_0 stays at 0.
			Assert.Equal("Buy Cannon for 5 fish?", Message);
			World.Tap("MessageManager/box/yesBtn");
			Assert.Equal(2, Db.player.fish);
			Assert.Equal("1", World.Text("StoryModeReadyPanel/skillNum[0]"));
			World.Tap("StoryModeReadyPanel/buySkillBtn[1]");
			World.Tap("MessageManager/box/yesBtn");
			Assert.Equal(2, Db.player.fish);
			Assert.Equal(0, Item("ITEM_0").num);
			Assert.True(World.Shown("NotEnoughFishPanel"));
			World.Tap("NotEnoughFishPanel/closeBtn");

			// With ship 100001 and the default team the start is refused for lack of cats, and the
			// prompt sends the player to the slot instead of starting.
			Db.player.curShip = 100001;
			World.Tap("StoryModeReadyPanel/startGameBtn");
			Assert.Equal(Language.Get("NotEnoughCat", "Tip"), Message);
			Assert.Equal("Go to slot", World.Text("MessageManager/box/textYes"));
			World.Tap("MessageManager/box/yesBtn");
			Assert.True(World.Shown("CatSlotMenu"));
			Assert.False(Gm.isInGamePlay);
			World.NoErrors();
		}

		[Fact]
		public void DepartureSpendsStaminaStartsTheLevelAndEndsTheTutorialDepartureStep()
		{
			AtReadyMenu(setup: db =>
			{
				// The new-cat tutorial is pending and Calico is flagged new, so the ready menu
				// shows that tip and opening a level moves it to the departure step.
				db.tutorials[(int)TutorialStage.SelectNewCat] = 1;
				WeaponManager.Instance().weapons[(int)WeaponType.Calico].newGet = 1;
			});
			Assert.Equal(Language.Get("SelectNewCat", "Tutorial"), World.Text("TutorialManager/tipText"));
			Open(0);
			Assert.Equal(Language.Get("Departure", "Tutorial"), World.Text("TutorialManager/tipText"));
			World.Tap("StoryModeReadyPanel/startGameBtn");
			// The tap itself takes one stamina (10 to 9), logs the tutorial event, ends the stage,
			// hides the tip and clears Calico's new flag; play begins only after the wait.
			Assert.Equal(9, Db.player.stamina);
			Assert.Equal(1, Calls("Event(TapGameStartInTutorial)"));
			Assert.Equal(0, Db.tutorials[(int)TutorialStage.SelectNewCat]);
			Assert.False(World.Shown("TutorialManager/tipText"));
			Assert.Equal(0, WeaponManager.Instance().weapons[(int)WeaponType.Calico].newGet);
			Assert.False(Gm.isInGamePlay);
			Engine.Wait(3.2f);
			Assert.True(Gm.isInGamePlay);
			Assert.Equal(1, Calls("StartLevel(1-1)"));
			Assert.True(World.Shown(UI + "puaseBtn"));
			Assert.False(World.Shown("StoryModeMenu") || World.Shown("StoryModeReadyPanel"));
			// The equipped weapons follow the default team, Calico then Persian.
			Assert.Equal(new[] { WeaponType.Calico, WeaponType.Persian }, WeaponManager.Instance().equippedWeapons);
			World.NoErrors();
		}

		[Fact]
		public void DepartureNeedsAFullTeamAndAbortsOnAnEmptySlot()
		{
			AtReadyMenu(setup: db => db.GetCurTeam().weapons = new[] { WeaponType.Calico, WeaponType.None });
			Open(0);
			World.Tap("StoryModeReadyPanel/startGameBtn");
			// The empty slot stops departure after only Calico is equipped, no stamina is taken
			// and play never starts.
			Assert.Equal(Language.Get("AssignCatTip", "Tip"), Message);
			Assert.Equal(new[] { WeaponType.Calico }, WeaponManager.Instance().equippedWeapons);
			Assert.Equal(10, Db.player.stamina);
			Engine.Wait(3.2f);
			Assert.False(Gm.isInGamePlay);
			World.NoErrors();
		}

		[Fact]
		public void DepartureWithoutStaminaOffersTheStaminaPanelUnlessStaminaIsInfinite()
		{
			// With 0 stamina the tap asks the player to get more, and closing the stamina panel
			// leaves the game unstarted.
			AtReadyMenu(setup: db => db.player.stamina = 0);
			Open(0);
			World.Tap("StoryModeReadyPanel/startGameBtn");
			Assert.Equal("Not enough Stamina !", Message);
			Assert.Equal("GET NOW", World.Text("MessageManager/box/textYes"));
			World.Tap("MessageManager/box/yesBtn");
			Assert.True(World.Shown("StaminaPanel"));
			World.Tap("StaminaPanel/closeBtn");
			Engine.Wait(3.2f);
			Assert.False(Gm.isInGamePlay);

			// Infinite stamina lets the same tap depart without spending, so stamina stays at 0.
			Db.player.infiniteStamina = true;
			World.Tap("StoryModeReadyPanel/startGameBtn");
			Engine.Wait(2.1f);
			Assert.True(Gm.isInGamePlay);
			Assert.Equal(0, Db.player.stamina);
			World.NoErrors();
		}

		[Fact]
		public void LevelConfigsComeFromTheLevelJsonOrFromThePlayersShipAndTeam()
		{
			// Clearing 1-1 to 1-5 makes the daily level reachable from the ready menu's bLevel
			// button.
			AtReadyMenu(setup: db => { foreach(var name in new[] { "1-1", "1-2", "1-3", "1-4", "1-5" }) Clear(name); });
			World.Tap("ReadyMenu/bLevel");
			Assert.Equal("STAGE Daily", World.Text("StoryModeReadyPanel/titleText"));
			Start();
			Assert.Equal("Daily", EnemyManager.Instance().GetCurLevel().name);
			// The daily level brings its own ship (100001 at level 2 with 160 HP) and its own cat
			// levels without Crown, and it is not logged as a started level.
			Assert.Equal(100001, Gm.GetCurShipID());
			Assert.Equal(2, Gm.GetCurShipLevel());
			Assert.Equal(160, Player.ship.maxHP);
			Assert.Equal(new[] { 3, 3, 0, 0 }, new[] { WeaponType.Tabby, WeaponType.Siamese, WeaponType.Calico, WeaponType.Persian }.Select(Gm.GetCatLevel));
			Assert.False(Gm.HasCat(WeaponType.Crown));
			Assert.Equal(0, Calls("StartLevel(Daily)"));
			Quit();

			// A story level uses the player's own ship and team: the truck at level 0 and two cats
			// in catConfig, with Persian at the level just set.
			WeaponManager.Instance().weapons[(int)WeaponType.Persian].level = 2;
			Open(0);
			Start();
			Assert.Equal(100000, Gm.GetCurShipID());
			Assert.Equal(0, Gm.GetCurShipLevel());
			Assert.Equal(2, Gm.catConfig.Count);
			Assert.Equal(2, Gm.GetCatLevel(WeaponType.Persian));
			World.NoErrors();
		}

		[Fact]
		public void PauseByButtonBackKeyOrBackgroundingAndResumeAtTheLevelsTimeScale()
		{
			AtReadyMenu(setup: db => Clear("1-1", 3));
			Play(0);
			// Speed 1.5 is set first, yet closing the pause menu sets the time scale to 1, the
			// level's value, rather than the chosen speed.
			World.Tap(UI + "speedBtn");
			Assert.Equal(1.5f, Time.timeScale);
			World.Tap(UI + "puaseBtn");
			Assert.True(World.Shown("PauseMenu"));
			Assert.Equal(0, Time.timeScale);
			World.Tap("PauseMenu/closeBtn");
			Assert.False(World.Shown("PauseMenu"));
			Assert.Equal(1, Time.timeScale);
			// The back key opens the pause menu, and a second press closes it.
			Engine.Back();
			Engine.Step();
			Assert.True(World.Shown("PauseMenu"));
			Engine.Back();
			Engine.Step();
			Assert.False(World.Shown("PauseMenu"));
			// Sending the app to the background pauses a running level.
			Engine.ApplicationPause(true);
			Assert.True(World.Shown("PauseMenu"));
			World.Tap("PauseMenu/quitBtn");
			Engine.Wait(2.2f);
			Assert.True(World.Shown("StoryModeMenu"));
			Assert.Equal(1, Time.timeScale);
			// Outside play, backgrounding does not open the pause menu.
			Engine.ApplicationPause(true);
			Assert.False(World.Shown("PauseMenu"));
			World.NoErrors();
		}

		[Fact]
		public void LevelFinishClearsAndSavesMissionsAndShowsTheResult()
		{
			AtReadyMenu();
			Play(0);
			// The run's 120 coins are shown on the result menu and added to the player's coins.
			ScoreManager.Instance().coins = 120;
			int coins = Db.player.coins;
			Send("LevelFinish");
			Assert.True(World.Shown("StoryModeResultMenu"));
			Assert.Equal("1-1", World.Text("StoryModeResultMenu/levelText"));
			Assert.Equal("120", World.Text("StoryModeResultMenu/coinsText"));
			Assert.False(World.Shown(UI + "puaseBtn"));
			Assert.Equal(1, Calls("FinishLevel(1-1)"));
			Assert.Equal(1, Calls("Event(FinishLevelOne)"));
			Assert.Equal(coins + 120, Db.player.coins);
			// After a reopen, the saved missions of 1-1 read clear, clear, not clear.
			Reopen();
			Assert.Equal(new[] { true, true, false }, Lv("1-1").missionList.Select(m => m.IsClear()));
			World.NoErrors();
		}

		[Fact]
		public void TheNewCatMissionNeedsACatBesidesTheStartingTwo()
		{
			// Crown is unlocked, but the default team of the two starting cats does not clear
			// 1-3's third mission.
			AtReadyMenu(setup: d => d.CatUnlock(WeaponType.Crown));
			Play(2);
			Send("LevelFinish");
			Assert.False(Lv("1-3").missionList[2].IsClear());
			Quit();
			Open(2);
			// After the team bar's second slot is tapped, the next finish of 1-3 clears its third
			// mission.
			World.Tap("StoryModeReadyPanel/catTeamBar/slotBtns[1]");
			Start();
			Send("LevelFinish");
			Assert.True(Lv("1-3").missionList[2].IsClear());
		}

		[Fact]
		public void SkillItemsBoughtForARunFailItsNoItemMissionOnly()
		{
			AtReadyMenu();
			Open(3);
			// A skill item bought for the run fails only 1-4's third mission, and the next run
			// without one clears it.
			World.Tap("StoryModeReadyPanel/buySkillBtn[1]");
			World.Tap("MessageManager/box/yesBtn");
			Start();
			Send("LevelFinish");
			Assert.Equal(new[] { true, true, false }, Lv("1-4").missionList.Select(m => m.IsClear()));
			Quit();
			Play(3);
			Send("LevelFinish");
			Assert.True(Lv("1-4").missionList[2].IsClear());
			World.NoErrors();
		}

		[Fact]
		public void PresentPopsUpOnFirstClearsOfItsLevelsJudgedBeforeTheMissionCheck()
		{
			AtReadyMenu();
			// Each pair is a level button and whether finishing it pops the present. 1-2, 1-4 and
			// the level at button 9 pop on a first clear, 1-3 and button 10 do not, and replaying
			// 1-2 does not.
			foreach(var (button, popup) in new[] { (1, true), (2, false), (3, true), (9, true), (10, false), (1, false) })
			{
				Play(button);
				Send("LevelFinish");
				// The first mission already reads clear when the popup shows, so the first-clear
				// decision is taken from the state before the finish.
				Assert.True(EnemyManager.Instance().GetCurLevel().missionList[0].IsClear());
				Assert.Equal(popup, World.Shown("SinglePresentMenu"));
				Assert.Equal(!popup, World.Shown("StoryModeResultMenu"));
				// Closing the present leaves the result menu showing.
				if(popup) World.Tap("SinglePresentMenu/closeBtn");
				Assert.True(World.Shown("StoryModeResultMenu"));
				Quit();
			}
			// With PopUpInLevel off, a first clear of button 5's level gives no popup.
			PresentManager.Instance().PopUpInLevel = false;
			Play(5);
			Send("LevelFinish");
			Assert.False(World.Shown("SinglePresentMenu"));
			World.NoErrors();
		}

		[Fact]
		public void GameOverLogsTheRunAndShowsTheFailMenuOrTheEndlessMissionResult()
		{
			AtReadyMenu();
			Play(0);
			ScoreManager.Instance().coins = 150;
			Send("GameOver");
			// 150 coins fall in the "100~200" bucket and the distance in "0~100", and the whole
			// event string must match exactly.
			Assert.Equal(1, Calls("Event(GameOver, {\"ShipName\":\"Truck\",\"ShipLevel\":\"0\",\"Coin\":\"100~200\",\"Distance\":\"0~100\",\"Continue\":\"0\",\"Difficulty\":\"0\"})"));
			Assert.Equal(1, Calls("FailLevel(1-1)"));
			Assert.True(World.Shown("ResultMenu"));
			Assert.False(World.Shown(UI + "puaseBtn"));
			World.Tap("ResultMenu/closeBtn");
			Engine.Wait(2.2f);

			// On the endless level there is no FailLevel call, and its mission panel shows for
			// about two seconds before the result menu.
			Play(11);
			Send("GameOver");
			Assert.Equal(0, Calls("FailLevel(Endless)"));
			Assert.True(World.Shown("MissionPanel"));
			Assert.False(World.Shown("ResultMenu"));
			Engine.Wait(2.1f);
			Assert.False(World.Shown("MissionPanel"));
			Assert.True(World.Shown("ResultMenu"));
			World.NoErrors();
		}

		[Fact]
		public void DailyLevelFinishShowsItsResultAfterASecond()
		{
			// The same clears as in the level config test, to reach the daily level.
			AtReadyMenu(setup: db => { foreach(var name in new[] { "1-1", "1-2", "1-3", "1-4", "1-5" }) Clear(name); });
			World.Tap("ReadyMenu/bLevel");
			Start();
			ScoreManager.Instance().coins = 80;
			int coins = Db.player.coins;
			// The pause button hides at once but the result menu appears only after one second,
			// and the 80 run coins are added.
			Send("DailyLevelFinish");
			Assert.False(World.Shown(UI + "puaseBtn"));
			Assert.False(World.Shown("DailyLevelResultMenu"));
			Engine.Wait(1);
			Assert.True(World.Shown("DailyLevelResultMenu"));
			Assert.Equal("80", World.Text("DailyLevelResultMenu/coinsText"));
			Assert.Equal(coins + 80, Db.player.coins);
			World.Tap("DailyLevelResultMenu/closeBtn");
			Engine.Wait(2.2f);
			Assert.True(World.Shown("ReadyMenu"));
			World.NoErrors();
		}

		[Fact]
		public void BackToBaseRestartsGoesToTheSlotOrTheStoryMenuAndOffersActivitiesOnce()
		{
			AtReadyMenu();
			// The network is set unreachable, so the trip to the slot shows the cannot-connect
			// message.
			Engine.Reachability = NetworkReachability.NotReachable;
			Play(0);
			Send("LevelFinish");
			// Retry restarts 1-1, giving two StartLevel calls and two stamina spent over the two
			// starts, 10 to 8.
			World.Tap("StoryModeResultMenu/retryBtn");
			Engine.Wait(5.2f);
			Assert.Equal(2, Calls("StartLevel(1-1)"));
			Assert.Equal(8, Db.player.stamina);
			Assert.False(World.Shown("StoryModeResultMenu"));
			Send("LevelFinish");
			// The slot button leaves the game for the slot menu, and the in-game UI root, named by
			// UI without its trailing slash, is gone.
			World.Tap("StoryModeResultMenu/slotBtn");
			Engine.Wait(2.2f);
			Assert.True(World.Shown("CatSlotMenu"));
			Assert.False(Gm.isInGamePlay || World.Shown(UI.TrimEnd('/')));
			Assert.Equal(Language.Get("CannotConnectNetwork", "Tip"), Message);
			World.Tap("MessageManager/box/okBtn");

			World.Tap("CatSlotMenu/backBtn");
			Play(0);
			Send("LevelFinish");
			// The close button returns to the story mode menu, and the offline message is not
			// raised a second time.
			World.Tap("StoryModeResultMenu/closeBtn");
			Engine.Wait(2.2f);
			Assert.True(World.Shown("StoryModeMenu"));
			Assert.False(World.Shown("MessageManager/box"));
			World.NoErrors();
		}

		[Fact]
		public void RatingIsDueAtPlayCountsOfTheSeriesFiveEightThirteen()
		{
			AtReadyMenu();
			// Each case sets the play count and the rated flag before one run, and shown is the
			// running total of rating prompts. A run from 4 is the fifth play and prompts, runs
			// from 5 and 19 do not, and runs from 7 and 12 do, as plays 8 and 13. A rated player
			// at 12 is not prompted.
			foreach(var (plays, rated, shown) in new[] { (4, false, 1), (5, false, 1), (7, false, 2), (12, false, 3), (19, false, 3), (12, true, 3) })
			{
				Db.player.playTimes = plays;
				Db.player.rated = rated;
				Play(0);
				Quit();
				Assert.Equal(shown, Engine.Log.Count(l => l == "Show rating"));
			}
		}

		[Fact]
		public void TitleStartOfANewPlayerPlaysTheTutorialGame()
		{
			// A new player's first start from the title goes straight into the tutorial game on
			// levels[3], with the machine gun and repair robot, the truck and the game tutorial's
			// tip.
			World.StartGame();
			World.Tap("titleMenu/readyMenuBtn");
			Assert.True(Gm.isInGamePlay);
			Assert.Same(EnemyManager.Instance().levels[3], EnemyManager.Instance().GetCurLevel());
			Assert.Equal(new[] { WeaponType.MachineGun, WeaponType.RepairRobot }, WeaponManager.Instance().equippedWeapons);
			Assert.Equal(100000, Gm.GetCurShipID());
			Assert.Equal(0, Gm.GetCatLevel(WeaponType.RepairRobot));
			Assert.Equal(1, Calls("Event(PlayTutorial)"));
			Assert.Equal(Language.Get("Game", "Tutorial"), World.Text("TutorialManager/tipText"));
			// The pause and skill buttons are hidden in the tutorial, and neither the back key nor
			// backgrounding opens the pause menu.
			Assert.False(World.Shown(UI + "puaseBtn") || World.Shown(UI + "skillBtn"));
			Engine.Step();
			Assert.True(World.Get<SkillButton>(UI + "fireBtn").alive);
			Engine.Back();
			Engine.ApplicationPause(true);
			Engine.Step();
			Assert.False(World.Shown("PauseMenu"));
			// Game over returns to the ready menu, ends the game tutorial and moves the tip to the
			// gift step.
			Send("GameOver");
			Engine.Wait(2.2f);
			Assert.True(World.Shown("ReadyMenu"));
			Assert.Equal(0, Db.tutorials[(int)TutorialStage.Game]);
			Assert.True(World.Shown("TutorialManager/tipText"));
			Assert.Equal(Language.Get("GetGift", "Tutorial"), World.Text("TutorialManager/tipText"));
			World.NoErrors();
		}

		[Fact]
		public void InGameUIShowsBuffsChestsSkillButtonsAndArmor()
		{
			// Two ITEM_1 charges feed the fire button, and the current ship is set to level 1.
			AtReadyMenu(setup: db => { Item("ITEM_1").num = 2; db.GetCurShip().level = 1; });
			Play(0);
			// The attack buff fills the first indicator with 0:09 on its timer, its button shows
			// the buff's text, and the indicator is gone after 10 seconds.
			Send("PowerUp", "AttackUpBuff", "PlayerController");
			Assert.True(World.Shown(UI + "buffIndicators[0]"));
			Assert.False(World.Shown(UI + "buffIndicators[1]"));
			Assert.Equal("0:09", World.Text(UI + "buffIndicators[0]/buffTimers[0]"));
			World.Tap(UI + "buffIndicators[0]/buffButtons[0]");
			Assert.Equal("Attack up: your cats hit harder for a while.", World.Text("MenuSystem/floatingWindow"));
			Engine.Wait(10);
			Assert.False(World.Shown(UI + "buffIndicators[0]"));

			// The chest count appears only after about a second.
			Send("AddChest", "PlayerController", "ChestManager");
			Assert.False(World.Shown(UI + "chestNumText"));
			Engine.Wait(1.1f);
			Assert.Equal("x1", World.Text(UI + "chestNumText"));

			Assert.Equal("2", World.Text(UI + "fireBtn/countText"));
			// Firing uses one charge (2 to 1) and starts a cooldown; after 10.1 s the button is
			// ready again and plays the ready sound.
			World.Tap(UI + "fireBtn");
			Engine.Step();
			Assert.Equal(1, Item("ITEM_1").num);
			Assert.False(World.Get<SkillButton>(UI + "fireBtn").alive);
			Assert.True(World.Shown(UI + "fireBtn/coolDownMask"));
			var audio = AudioManager.Instance().audioSource;
			// The clip is cleared first, so the later Same check shows that the ready sound was
			// set anew.
			audio.clip = null;
			Engine.Wait(10.1f);
			Assert.True(World.Get<SkillButton>(UI + "fireBtn").alive);
			Assert.Same(Player.readySound, audio.clip);
			Assert.Equal("1", World.Text(UI + "fireBtn/countText"));
			// The skill button stays unusable while no ITEM_0 is held.
			Assert.False(World.Get<SkillButton>(UI + "skillBtn").alive);

			var bar = Engine.Find(UI + "armorBarGameObject/armorBar").transform;
			Assert.True(World.Shown(UI + "armorBarGameObject"));
			Assert.Equal(1, bar.localScale.x);
			Player.ship.armor.armor = 5;
			Engine.Step();
			// Armor 5 gives a bar scale of 0.5, so the bar shows armor over a full value of 10,
			// and armor 0 hides the bar.
			Assert.Equal(0.5f, bar.localScale.x);
			Player.ship.armor.armor = 0;
			Engine.Step();
			Assert.False(World.Shown(UI + "armorBarGameObject"));
			World.NoErrors();
		}

		[Fact]
		public void SpeedToggleCyclesOnStoryLevelsWithThreeMissionsClearAndIsLockedBefore()
		{
			AtReadyMenu(setup: db => Clear("1-1", 3));
			// 1-1 has all three missions clear but 1-2 does not, so 1-2 shows the locked speed
			// button with its hint, while the endless level shows neither speed button.
			Play(1);
			Assert.False(World.Shown(UI + "speedBtn"));
			World.Tap(UI + "speedLockedBtn");
			Assert.Equal("Clear 3 missions to unlock.", World.Text("MenuSystem/floatingWindow"));
			Quit();
			Play(11);
			Assert.False(World.Shown(UI + "speedLockedBtn"));
			Quit();
			Play(0);
			Assert.False(World.Shown(UI + "speedLockedBtn"));
			Assert.Equal("x1", World.Text(UI + "speedBtn/speedText"));
			// Each tap steps the cycle x1 → x1.5 → x2 → x1 and sets the time scale and the
			// matching icon.
			foreach(var (text, scale, icon) in new[] { ("x1.5", 1.5f, "speedUpIcon"), ("x2", 2f, "speedMaxIcon"), ("x1", 1f, "speedNormalIcon") })
			{
				World.Tap(UI + "speedBtn");
				Assert.Equal(text, World.Text(UI + "speedBtn/speedText"));
				Assert.Equal(scale, Time.timeScale);
				Assert.True(World.Shown(UI + "speedBtn/" + icon));
			}
			Quit();
			Play(11);
			Assert.False(World.Shown(UI + "speedBtn"));
			World.NoErrors();
		}

		/// <summary>
		/// Reports whether the icon's alpha drops below 1 on any of three frames.
		/// </summary>
		static bool Flashing(string button)
		{
			var icon = World.Get<exSprite>(UI + button + "/icon");
			bool dim = false;
			for(int i = 0; i < 3; i++)
			{
				Engine.Step();
				dim |= icon.color.a < 1;
			}
			return dim;
		}

		[Fact]
		public void FireButtonFlashesBetweenFifteenAndThirtyPercentHPAndShieldBelowThirty()
		{
			AtReadyMenu(setup: db => { Item("ITEM_0").num = 1; Item("ITEM_1").num = 1; });
			Play(0);
			// HP 29 and 16 make the fire button flash while 30 and 15 do not, and the shield
			// flashes at every value below 30.
			foreach(var (hp, fire, shield) in new[] { (50f, false, false), (30f, false, false), (29f, true, true), (15f, false, true), (16f, true, true), (5f, false, true) })
			{
				Player.ship.HP = hp;
				Assert.Equal((fire, shield), (Flashing("fireBtn"), Flashing("skillBtn")));
			}
		}

		[Fact]
		public void RepairBulletHealsOnAHitAndIsReusedDoorLightsFollowProgressFlashBarFlashes()
		{
			AtReadyMenu();
			Play(0);
			// From 50 HP, a hit by the repair bullet heals 10 and hides the bullet.
			Player.ship.HP = 50;
			Send("Reset", "PlayerController", "RepairBullet");
			Assert.True(World.Shown("RepairBullet"));
			Send("OnTriggerEnter", "PlayerController", "RepairBullet");
			Assert.Equal(60, Player.ship.HP);
			Assert.False(World.Shown("RepairBullet"));
			// Reset reuses the same object, which then rises and is gone after about 1.1 s.
			Send("Reset", "PlayerController", "RepairBullet");
			float y = Engine.Find("RepairBullet").transform.position.y;
			Engine.Wait(0.5f);
			Assert.True(Engine.Find("RepairBullet").transform.position.y > y);
			Engine.Wait(0.6f);
			Assert.False(World.Shown("RepairBullet"));

			// Progress 0.5 lights the first two of the four lights (green 1) and leaves the others
			// at 0, and LightOff turns them off.
			Send("SetProgress", "0.5", UI + "doorLight");
			Engine.Wait(0.3f);
			Assert.Equal(new[] { 1f, 1f, 0f, 0f }, Enumerable.Range(0, 4).Select(i => World.Get<exSpriteBorder>(UI + "doorLight/lights[" + i + "]").color.g));
			Send("LightOff", null, UI + "doorLight");
			Engine.Wait(0.3f);
			Assert.Equal(0f, World.Get<exSpriteBorder>(UI + "doorLight/lights[0]").color.g);

			var bar = World.Get<exSprite>(UI + "flashBar");
			// Flash starts near full alpha and fades to 0 within 0.5 s. PingPongFlash swings
			// between near 1 and near 0 over 30 frames until Stop sets the alpha to 0.
			Send("Flash", null, UI + "flashBar");
			Assert.True(bar.color.a > 0.9f);
			Engine.Wait(0.5f);
			Assert.Equal(0f, bar.color.a);
			Send("PingPongFlash", null, UI + "flashBar");
			var seen = Enumerable.Range(0, 30).Select(i => { Engine.Step(); return bar.color.a; }).ToList();
			Assert.True(seen.Max() > 0.9f && seen.Min() < 0.1f);
			Send("Stop", null, UI + "flashBar");
			Assert.Equal(0f, bar.color.a);
			World.NoErrors();
		}
	}
}
