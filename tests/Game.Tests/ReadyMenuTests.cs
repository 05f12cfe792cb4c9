/*
 * Tests the ready menu: its buttons and the back key, unlock hints for locked features, badges and
 * their refresh, and the order of the tutorial and popups when the menu opens. The cleared and
 * setup arguments of AtReadyMenu set progress before the menu opens. OpenReadyMenu goes through
 * the title again so the menu rebuilds its state.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The ready menu, its buttons, unlock hints, badges and back key.</summary>
	public class ReadyMenuTests : PlayerTest
	{
		/// <summary>
		/// Leaves half a second after the tap for the menu to finish opening.
		/// </summary>
		static void OpenReadyMenu()
		{
			World.Tap("titleMenu/readyMenuBtn");
			Engine.Wait(0.5f);
		}

		/// <summary>
		/// True when the named widget under the ready menu is shown.
		/// </summary>
		static bool Mark(string name)
		{
			return World.Shown("ReadyMenu/" + name);
		}

		[Fact]
		public void ReadyMenuButtonsLeadToTheirMenusAndBackToTheTitle()
		{
			// Five cleared missions unlock every button in the list below. The free gift popup is
			// closed first so it does not cover them.
			AtReadyMenu(cleared: 5);
			Engine.Wait(0.5f);
			Assert.True(World.Shown("ReadyMenu"));
			Assert.True(World.Shown("SinglePresentMenu"));
			World.Tap("SinglePresentMenu/closeBtn");
			var opens = new[]
			{
				("catsBtn", "CatsMenu"), ("storyModeBtn", "StoryModeMenu"), ("itemBtn", "itemPanel"), ("bagBtn", "BagPanel"),
				("optionBtn", "OptionPanel"), ("subshipBtn", "subshipMenu"), ("discountBtn2", "FishPanel"),
				("dailyMissionBtn", "DailyMissionPanel"), ("presentBtn", "PresentMenu"),
			};
			foreach(var (button, target) in opens)
			{
				World.Tap("ReadyMenu/" + button);
				Engine.Wait(0.5f);
				Assert.True(World.Shown(target), button + " opens " + target);
				// The back key must close each menu and go back to the ready menu, not to the
				// title.
				Engine.Back();
				Engine.Wait(0.5f);
				Assert.False(World.Shown(target), "back closes " + target);
				Assert.True(World.Shown("ReadyMenu"));
			}
			World.Tap("ReadyMenu/catSlotBtn");
			Assert.True(World.Shown("CatSlotMenu"));
			// The cat slot menu is left by its own back button.
			World.Tap("CatSlotMenu/backBtn");
			Assert.True(World.Shown("ReadyMenu"));

			// The daily level opens on the ready panel, which the ready button opens again.
			World.Tap("ReadyMenu/bLevel");
			Assert.Equal("STAGE Daily", World.Text("StoryModeReadyPanel/titleText"));
			World.Tap("StoryModeReadyPanel/closeBtn");
			Engine.Wait(0.5f);
			Assert.False(World.Shown("StoryModeReadyPanel"));
			World.Tap("ReadyMenu/readyBtn");
			Assert.True(World.Shown("StoryModeReadyPanel"));

			// No activities on the server.
			World.Tap("ReadyMenu/activityBtn");
			Engine.Wait(0.5f);
			Assert.Equal("There are no activities now.", World.Text("MessageManager/box/message"));
			World.Tap("MessageManager/box/okBtn");

			// A ship not bought cannot depart.
			World.Tap("ReadyMenu/shipSelectBoard/rightBtn");
			// Moving to a ship that is not bought hides the story mode and subship buttons. Moving
			// back shows them again.
			Assert.False(Mark("storyModeBtn") || Mark("subshipBtn"));
			World.Tap("ReadyMenu/shipSelectBoard/leftBtn");
			Assert.True(Mark("storyModeBtn") && Mark("subshipBtn"));

			World.Tap("ReadyMenu/backBtn");
			Assert.True(World.Shown("titleMenu"));
			Assert.False(World.Shown("ReadyMenu"));
			World.NoErrors();
		}

		[Fact]
		public void LockedFeaturesTellHowManyMissionsAreLeft()
		{
			// With 2 missions cleared, the cats button is unlocked but the other three are still
			// locked.
			AtReadyMenu(cleared: 2, setup: db => db.tutorials[(int)TutorialStage.SlotCat] = db.tutorials[(int)TutorialStage.UpgradeShip] = db.tutorials[(int)TutorialStage.Item] = 1);
			Engine.Wait(0.5f);
			Assert.True(Mark("catsBtn"));
			Assert.False(Mark("catSlotBtn") || Mark("shipsBtn") || Mark("itemBtn"));
			World.Tap("ReadyMenu/catSlotEmptyBtn");
			World.Tap("ReadyMenu/shipsEmptyBtn");
			World.Tap("ReadyMenu/itemEmptyBtn");
			// The three taps queue three messages, shown in tap order: 1, then 2, then 2 missions
			// left.
			foreach(var left in new[] { 1, 2, 2 })
			{
				Assert.Equal("Clear " + left + " more missions to unlock this.", World.Text("MessageManager/box/message"));
				World.Tap("MessageManager/box/okBtn");
			}
			Assert.False(World.Shown("MessageManager/box"));
		}

		[Fact]
		public void BadgesShowWhatIsWaiting()
		{
			var db = AtReadyMenu(cleared: 2, arrange: Host.Server.SeedActivities, setup: d =>
			{
				WeaponManager.Instance().weapons[(int)WeaponType.Tabby].newGet = 1;
				d.itemsDataList.First(i => i.itemID == "ITEM_0").isNew = true;
				d.itemsDataList.First(i => i.itemID == "ITEM_300").num = 10;
				d.player.presentInfo = 1;
				DailyMissionManager.Instance().missionList[1].SetClear(true);
				DailyMissionManager.Instance().dailyMissionRewardConfig.configData[0].SetClear(true);
			});
			var dm = DailyMissionManager.Instance();
			Engine.Wait(0.5f);
			Assert.True(Mark("sNewCat") && Mark("sNewLevel") && Mark("bagBtnNew") && Mark("bagBtnFlag") && Mark("activityBtnNum/point"));
			// presentInfo 1 marks one gift as claimed, so the badge reads 4.
			Assert.Equal("4", World.Text("ReadyMenu/presentBtnNum/numText"));
			Assert.Equal("2", World.Text("ReadyMenu/dailyMissionBtnNum/numText"));

			// Everything seen, got and cleared; a reward tier reached.
			WeaponManager.Instance().weapons[(int)WeaponType.Tabby].newGet = 0;
			db.itemsDataList.First(i => i.itemID == "ITEM_0").isNew = false;
			// 10 of ITEM_300 shows the bag flag and 9 does not.
			db.itemsDataList.First(i => i.itemID == "ITEM_300").num = 9;
			// 127 sets every present bit, which hides the whole present button.
			db.player.presentInfo = 127;
			foreach(var level in EnemyManager.Instance().levels) level.missionList[0].SetClear(true);
			dm.missionList[2].SetClear(true);
			// Marks each activity as seen by its saved id.
			foreach(var info in ActivityManager.Instance().GetInfos()) PlayerPrefs.SetInt(info.id, 1);
			// Badges are read when the menu opens, so the test goes to the title and back to
			// refresh them.
			World.Tap("ReadyMenu/backBtn");
			OpenReadyMenu();
			Assert.False(Mark("sNewCat") || Mark("sNewShip") || Mark("sNewLevel") || Mark("bagBtnNew") || Mark("bagBtnFlag") || Mark("presentBtn") || Mark("activityBtnNum/point"));
			// With a reward tier reached, the daily mission badge shows the claim mark instead of
			// a count.
			Assert.Equal("领", World.Text("ReadyMenu/dailyMissionBtnNum/numText"));
		}

		[Fact]
		public void OpeningStartsADueTutorialAndLeavesThePopupsForLater()
		{
			AtReadyMenu(cleared: 1, loginDue: true, setup: db => db.tutorials[(int)TutorialStage.UpgradeCat] = 1);
			Engine.Wait(0.5f);
			// A due tutorial starts on opening, and the gift popup and the login reward are held
			// back.
			Assert.True(TutorialManager.Instance().InTutorial(TutorialStage.UpgradeCat));
			Assert.True(World.Shown("TutorialManager/tipBtn"));
			Assert.False(World.Shown("SinglePresentMenu") || World.Shown("DailyRewardPanel"));
			World.Tap("ReadyMenu/catsBtn");
			Assert.True(World.Shown("CatsMenu"));
			Assert.Contains("Event(TapCatMenuInTutorial)", Umeng.Analytics.Calls);
		}

		[Fact]
		public void BackKeyClosesTheTopPanelFirstThenLeavesForTheTitle()
		{
			AtReadyMenu(loginDue: true);
			Engine.Wait(0.5f);
			Assert.True(World.Shown("SinglePresentMenu"));
			// Both popups are up at once. The back key closes the login reward first, then the
			// gift popup.
			Assert.Equal("Day 2", World.Text("DailyRewardPanel/tLogonDay"));
			Engine.Back();
			Engine.Step();
			Assert.False(World.Shown("DailyRewardPanel"));
			Assert.True(World.Shown("SinglePresentMenu"));
			Engine.Back();
			Engine.Step();
			Assert.False(World.Shown("SinglePresentMenu"));
			World.Tap("ReadyMenu/bagBtn");
			World.Tap("ReadyMenu/optionBtn");
			// Panels close in reverse order of opening: Option first, then Bag. The ready menu
			// stays open after each one.
			foreach(var panel in new[] { "OptionPanel", "BagPanel" })
			{
				Engine.Back();
				Engine.Step();
				Assert.False(World.Shown(panel));
				Assert.True(World.Shown("ReadyMenu"));
			}
			// With no panel left open, the back key returns to the title.
			Engine.Back();
			Engine.Step();
			Assert.True(World.Shown("titleMenu"));
			Assert.False(World.Shown("ReadyMenu"));

			// Once a session: the popup and the login reward do not come again.
			OpenReadyMenu();
			Assert.False(World.Shown("SinglePresentMenu") || World.Shown("DailyRewardPanel"));
		}
	}
}
