/*
 * Drives the daily missions panel and the login reward through taps on the running game, then
 * checks the points, chests, bag and player totals they change. Each test backdates a saved date
 * to make the game see a new day without waiting. It uses Reopen and Database.Save to check that
 * the state is stored. The steps run in a fixed order because each assertion reads what the
 * earlier taps left in the menus and managers.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The daily missions and the login reward.</summary>
	public class DailyTests : PlayerTest
	{
		/// <summary>
		/// Leaves 1.5 seconds after the tap so the panel is open and filled before a test reads it.
		/// </summary>
		static void OpenMissions()
		{
			World.Tap("ReadyMenu/dailyMissionBtn");
			Engine.Wait(1.5f);
		}

		/// <summary>
		/// Taps a widget and returns the text of the shared floating window, where chests and
		/// missions show their hint.
		/// </summary>
		static string Hint(string path)
		{
			World.Tap(path);
			return World.Text("MenuSystem/floatingWindow");
		}

		[Fact]
		public void DailyMissionsCountPointsGiveEachChestOnceAndResetOnANewDay()
		{
			AtReadyMenu();
			OpenMissions();
			// At 0 points the first chest's hint names 20 points short, and the first mission's
			// hint says it is worth 30.
			Assert.Equal("0", World.Text("DailyMissionPanel/aPoint"));
			Assert.Equal("完成一次无尽模式", World.Text("DailyMissionPanel/missionItems[0]/desc"));
			Assert.True(World.Shown("DailyMissionPanel/missionItems[0]/readyFlag"));
			Assert.Equal("还差20点活跃度可以领取该奖励", Hint("DailyMissionPanel/RewardBtns[0]"));
			Assert.Equal("完成该任务可以获取30点活跃度", Hint("DailyMissionPanel/missionItems[0]"));
			World.Tap("DailyMissionPanel/closeBtn");

			// An endless run ends: the first mission is done.
			World.Tap("ReadyMenu/storyModeBtn");
			World.Tap("StoryModeMenu/levelBtns[11]");
			World.Tap("StoryModeReadyPanel/startGameBtn");
			Engine.Wait(3);
			// Ends the run by message, without playing it, so only the mission count is tested.
			Engine.Send("GameManager", "GameOver", null);
			Engine.Wait(3);
			// The result screen, a message box and the story menu must each be left in this order
			// before the ready menu badge can be read.
			World.Tap("ResultMenu/closeBtn");
			Engine.Wait(3);
			World.Tap("MessageManager/box/okBtn");
			World.Tap("StoryModeMenu/readyMenuBtn");
			// Once a mission is done the badge shows a claim mark instead of a number.
			Assert.Equal("领", World.Text("ReadyMenu/dailyMissionBtnNum/numText"));
			OpenMissions();
			Assert.Equal("30", World.Text("DailyMissionPanel/aPoint"));
			Assert.Equal(480, World.Get<exSpriteBorder>("DailyMissionPanel/progressBar").width);
			Assert.True(World.Shown("DailyMissionPanel/missionItems[0]/finishFlag"));
			// With 30 points the first chest can be claimed. The second still lacks 20, so its
			// threshold is 50.
			Assert.Equal(new[] { "已经可以领取该奖励", "还差20点活跃度可以领取该奖励" }, new[] { 0, 1 }.Select(i => World.Get<DailyMissionChest>("DailyMissionPanel/chests[" + i + "]").text));
			// Taken before the claim, so the check is on the three cannons the chest adds and not
			// on the total.
			int cannons = ItemManager.Instance().GetItemNumInBag("ITEM_1");
			World.Tap("DailyMissionPanel/RewardBtns[0]");
			Assert.Equal("你获得了 Cannon x3", World.Text("MessageManager/box/message"));
			World.Tap("MessageManager/box/okBtn");
			Assert.Equal("该奖励已经领取", Hint("DailyMissionPanel/RewardBtns[0]"));
			Assert.Equal(cannons + 3, ItemManager.Instance().GetItemNumInBag("ITEM_1"));
			Assert.True(World.Shown("DailyMissionPanel/chests[0]/chestOpenObj"));

			// The same day after a restart: saved, nothing to claim again.
			Reopen();
			World.Tap("titleMenu/readyMenuBtn");
			OpenMissions();
			Assert.Equal("30", World.Text("DailyMissionPanel/aPoint"));
			// Tapping a chest that was already claimed must leave the cannon count unchanged.
			World.Tap("DailyMissionPanel/RewardBtns[0]");
			Assert.Equal(cannons + 3, ItemManager.Instance().GetItemNumInBag("ITEM_1"));

			// The next day the missions and chests start again.
			PlayerPrefs.SetString("DailyMissionDate", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
			// Closing and opening the panel again makes it read the backdated date and start the
			// missions over.
			World.Tap("DailyMissionPanel/closeBtn");
			OpenMissions();
			Assert.Equal("0", World.Text("DailyMissionPanel/aPoint"));
			Assert.True(World.Shown("DailyMissionPanel/missionItems[0]/readyFlag"));
			Assert.Equal("还差20点活跃度可以领取该奖励", World.Get<DailyMissionChest>("DailyMissionPanel/chests[0]").text);
			// After the reset, no reward tier in the config may still be marked clear.
			Assert.DoesNotContain(DailyMissionManager.Instance().dailyMissionRewardConfig.configData, c => c.IsClear());
			World.NoErrors();
		}

		[Fact]
		public void LoginRewardShowsTheDayAndGrantsItsRewardOnceADay()
		{
			// Filled in by the setup callback, so they hold the balances from before the Day 1
			// reward.
			int coins = 0, fish = 0, stamina = 0;
			var player = AtReadyMenu(setup: d =>
			{
				(coins, fish, stamina) = (d.player.coins, d.player.fish, d.player.stamina);
				// Clearing the last reward date makes the login reward due when the ready menu
				// opens.
				DailyRewardManager.Instance().lastRewardDate = default;
			}).player;
			Engine.Wait(1);
			Assert.Equal("Day 1", World.Text("DailyRewardPanel/tLogonDay"));
			Assert.True(World.Shown("DailyRewardPanel/list/todayMarks[0]"));
			// The 1000 coins are already added while the panel is showing, before OK is tapped.
			Assert.Equal(coins + 1000, player.coins);
			World.Tap("DailyRewardPanel/okBtn");
			Assert.False(World.Shown("DailyRewardPanel"));

			// The same day after a restart: saved, not granted again. Then each following day the
			// streak goes on: an item, stamina, fish.
			var days = new (string day, int amount, Func<int> got)[]
			{
				(null, 1000, () => Database.Instance().player.coins - coins),
				("Day 2", 2, () => ItemManager.Instance().GetItemNumInBag("ITEM_1")),
				("Day 3", 5, () => Database.Instance().player.stamina - stamina),
				("Day 4", 5, () => Database.Instance().player.fish - fish),
			};
			// The first entry keeps the same day: the panel must stay hidden and the coin gain
			// stays 1000. Each later entry backdates by one day.
			foreach(var day in days)
			{
				// Backdating by exactly one day keeps the streak going. Saving before Reopen makes
				// the reopened game load that date.
				if(day.day != null) DailyRewardManager.Instance().lastRewardDate = DateTime.Today.AddDays(-1);
				Database.Instance().Save();
				Reopen();
				World.Tap("titleMenu/readyMenuBtn");
				Engine.Wait(0.5f);
				Assert.Equal(day.day != null, World.Shown("DailyRewardPanel"));
				if(day.day != null) Assert.Equal(day.day, World.Text("DailyRewardPanel/tLogonDay"));
				// The Day 2 check reads the whole ITEM_1 count in the bag, not a difference from a
				// start value.
				Assert.Equal(day.amount, day.got());
			}

			// A new day, the connection lost after the start: no server date, nothing granted.
			DailyRewardManager.Instance().lastRewardDate = DateTime.Today.AddDays(-1);
			Database.Instance().Save();
			Host.Server.SeedActivities();
			Reopen();
			// The network goes off only after Reopen, so the game starts connected and loses the
			// link before the ready menu opens.
			Engine.Reachability = NetworkReachability.NotReachable;
			World.Tap("titleMenu/readyMenuBtn");
			Engine.Wait(0.5f);
			Assert.False(World.Shown("DailyRewardPanel"));
			// Fish stays at the Day 4 gain of 5, so no fifth-day reward was given.
			Assert.Equal(5, Database.Instance().player.fish - fish);
			World.NoErrors();
		}
	}
}
