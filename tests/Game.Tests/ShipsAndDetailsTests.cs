/*
 * Checks the ships menu's ship board and the two in-game detail popups, opening each one by
 * message and reading back labels, visibility, the time scale and the saved game. The enemy popup
 * pauses the game while it is shown, and it writes the seen enemy's status into the "Save"
 * preference.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The ships menu, the level detail popup and the enemy detail popup.</summary>
	public class ShipsAndDetailsTests : PlayerTest
	{
		[Fact]
		public void ShipsMenuShowsTheShipBoardAndLeadsBackToTheReadyMenu()
		{
			AtReadyMenu();
			// Both ways out, the back key and the menu's own back button, are run in turn, each
			// after the menu is reopened, and each must land on the ready menu.
			foreach(var leave in new System.Action[] { Engine.Back, () => Engine.Tap("ShipsMenu/backBtn") })
			{
				Engine.Send("ShipsMenu", "ShowMenu", null);
				Engine.Step();
				Assert.Equal("Truck Lv.1", World.Text("ShipsMenu/shipBoard/shipText"));
				Assert.False(World.Shown("ShipsMenu/shipBoard/lockedMark"));
				// Paging right reaches the next ship, which carries the locked mark while the
				// truck does not.
				World.Tap("ShipsMenu/shipBoard/rightBtn");
				Assert.Equal("Tesla Lv.1", World.Text("ShipsMenu/shipBoard/shipText"));
				Assert.True(World.Shown("ShipsMenu/shipBoard/lockedMark"));
				leave();
				Engine.Step();
				Assert.False(World.Shown("ShipsMenu"));
				Assert.True(World.Shown("ReadyMenu"));
			}
			World.NoErrors();
		}

		[Fact]
		public void DetailPopupsShowTheStageAndTheEnemyAndResumeTheGame()
		{
			AtReadyMenu(cleared: 2);
			World.Tap("ReadyMenu/storyModeBtn");
			World.Tap("StoryModeMenu/levelBtns[2]");
			World.Tap("StoryModeReadyPanel/startGameBtn");
			Engine.Wait(2);

			Engine.Send("LevelDetailPanel", "ShowPlayMenu", null);
			Engine.Step();
			Assert.Equal("STAGE 1-3", World.Text("LevelDetailPanel/textTitle"));
			Assert.True(World.Shown("LevelDetailPanel/playBtn"));
			// No Step follows, so the lock view must hide the play button within the same call.
			Engine.Send("LevelDetailPanel", "ShowLockMenu", null);
			Assert.False(World.Shown("LevelDetailPanel/playBtn"));
			World.Tap("LevelDetailPanel/closeBtn");
			Assert.False(World.Shown("LevelDetailPanel"));

			Engine.Send("EnemyDetailPanel", "ShowDetail", null);
			Engine.Step();
			// The popup freezes the game with a time scale of 0 and closing it restores 1; its
			// first showing also saves Fighter's status as 1 while Bomber's stays 0.
			Assert.Equal(0, Time.timeScale);
			Assert.Equal("Fighter", World.Text("EnemyDetailPanel/tName"));
			Assert.StartsWith("A quick fighter", World.Text("EnemyDetailPanel/tDescription"));
			World.Tap("EnemyDetailPanel/closeBtn");
			Assert.Equal(1, Time.timeScale);
			Assert.False(World.Shown("EnemyDetailPanel"));
			var saved = JObject.Parse(PlayerPrefs.GetString("Save"));
			Assert.Equal(1, (int)saved["enemies"]["Fighter"]["status"]);
			Assert.Equal(0, (int)saved["enemies"]["Bomber"]["status"]);

			// With a freshly made Enemy component set at index 0, ShowDetail neither opens the
			// popup nor pauses the game.
			World.Get<EnemyDetailPanel>("EnemyDetailPanel").SetEnemy(new GameObject("enemy").AddComponent<Enemy>(), 0);
			Engine.Send("EnemyDetailPanel", "ShowDetail", null);
			Assert.Equal(1, Time.timeScale);
			Assert.False(World.Shown("EnemyDetailPanel"));
			World.NoErrors();
		}
	}
}
