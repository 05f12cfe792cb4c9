/*
 * Drives the ship upgrade menu through the shared player harness and checks what each upgrade step
 * costs and changes in the database. The helpers either open the menu by message, by ship or by
 * item id, or leave and re-enter the ready menu so that its buttons and tutorial tips are rebuilt
 * from current progress. The tests follow one ship's costs from level 0 upward. They also cover
 * the hand-off from the upgrade tutorial to the item tutorial, and the one-tap upgrade to the top
 * level, which is either sold through billing or paid in fish.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The ship upgrade panel.</summary>
	public class ShipUpgradeTests : PlayerTest
	{
		static void Open(string method, string arg)
		{
			// Sends the named method to the menu object, then steps one frame so the menu's
			// changes are visible before the caller asserts.
			Engine.Send("ShipUpgradeMenu", method, arg);
			Engine.Step();
		}

		/// <summary>Back to the title and into the ready menu again, in the same session.</summary>
		static void ReopenReadyMenu()
		{
			World.Tap("ReadyMenu/backBtn");
			World.Tap("titleMenu/readyMenuBtn");
		}

		[Fact]
		public void ShipsButtonOpensTheUpgradeWhoseStepSpendsCoinsIsLoggedAndEndsTheTutorialThenTheItemTutorialFollows()
		{
			var db = AtReadyMenu(setup: d =>
			{
				// Both the upgrade and item tutorials start pending and the first three story
				// levels are cleared, which the next assertion shows is not yet enough to reveal
				// the ships or items buttons.
				d.tutorials[(int)TutorialStage.UpgradeShip] = d.tutorials[(int)TutorialStage.Item] = 1;
				foreach(var level in EnemyManager.Instance().levels.Where(l => l.mode == GameMode.Story).Take(3)) level.missionList[0].SetClear(true);
			});
			Assert.False(World.Shown("ReadyMenu/shipsBtn") || World.Shown("ReadyMenu/itemBtn"));
			// Clearing 1-4 as well is what the reopened ready menu needs to show the ships button
			// and the upgrade tip.
			EnemyManager.Instance().levels.First(l => l.name == "1-4").missionList[0].SetClear(true);
			ReopenReadyMenu();
			Assert.Equal("Open the ships and upgrade your ship.", World.Text("TutorialManager/tipText"));
			World.Tap("ReadyMenu/shipsBtn");
			Assert.Equal("Truck Lv.1", World.Text("ShipUpgradeMenu/originShipDetail/detailText"));
			Assert.Equal("1000", World.Text("ShipUpgradeMenu/upgradeText"));
			Assert.True(World.Shown("ShipUpgradeMenu/upgradeCoin"));
			World.Tap("ShipUpgradeMenu/upgradeBtn");
			var truck = db.GetShipByID(100000);
			Assert.Equal(1, truck.level);
			// The level 0 step took 1000 coins, leaving 4000, and the next step from level 1 is
			// priced at 3000.
			Assert.Equal(4000, db.player.coins);
			Assert.Equal("3000", World.Text("ShipUpgradeMenu/upgradeText"));
			// The step is logged with the ship's name, clears the UpgradeShip daily mission and
			// ends the upgrade tutorial.
			Assert.Contains(Umeng.Analytics.Calls, c => c.Contains("UpgradeShip") && c.Contains("Truck"));
			Assert.True(DailyMissionManager.Instance().missionList.Single(m => m.type == "UpgradeShip").IsClear());
			Assert.Equal(0, db.tutorials[(int)TutorialStage.UpgradeShip]);
			Assert.False(TutorialManager.Instance().InTutorial());
			World.Tap("ShipUpgradeMenu/closeBtn");
			// The ready menu counts levels from one, so the stored level 1 reads "Lv.2".
			Assert.Equal("Truck Lv.2", World.Text("ReadyMenu/shipSelectBoard/shipText"));

			ReopenReadyMenu();
			// With the upgrade tutorial done, the pending item tutorial takes over the tip;
			// tapping the tip and then the items button opens the item panel.
			Assert.Equal(Language.Get("Tip", "Tutorial"), World.Text("TutorialManager/tipText"));
			World.Tap("TutorialManager/tipBtn");
			World.Tap("ReadyMenu/itemBtn");
			Assert.True(World.Shown("itemPanel"));
			World.NoErrors();
		}

		[Fact]
		public void CostsAreCheckedAndSpentCoinsFishThenBlueprintsAndOnlyTheFirstIsShown()
		{
			// At level 2 with 5 fish, the 2→3 step costs 2000 coins and 10 fish, so the first tap
			// takes the coins (5000 to 3000) and then stops at the fish check, leaving the level
			// at 2.
			var db = AtReadyMenu(setup: d => { d.GetShipByID(100000).level = 2; d.player.fish = 5; });
			var truck = db.GetShipByID(100000);
			World.Tap("ReadyMenu/shipsBtn");
			Assert.Equal("2000", World.Text("ShipUpgradeMenu/upgradeText"));
			World.Tap("ShipUpgradeMenu/upgradeBtn");
			Assert.Equal(3000, db.player.coins);
			Assert.True(World.Shown("NotEnoughFishPanel"));
			Assert.Equal(2, truck.level);

			db.player.fish = 20;
			World.Tap("ShipUpgradeMenu/upgradeBtn");
			Assert.Equal(1000, db.player.coins);
			Assert.Equal(10, db.player.fish);
			// From level 3 the price is 5 fish plus blueprints; the fish are taken (10 to 5) and
			// then the missing blueprints stop the step.
			Assert.Equal("5", World.Text("ShipUpgradeMenu/upgradeText"));
			Assert.True(World.Shown("ShipUpgradeMenu/upgradeFish"));
			World.Tap("ShipUpgradeMenu/upgradeBtn");
			Assert.Equal(5, db.player.fish);
			Assert.Equal("Insufficient blueprints. Collect more Truck Blueprints.", Message);
			Assert.Equal(3, truck.level);

			db.player.coins = 0;
			truck.level = 0;
			// Opening by the item id ITEM_200 with 0 coins: the upgrade is refused for lack of
			// coins and the fish stay at 5.
			Open("ShowMenuWithItemID", "ITEM_200");
			World.Tap("ShipUpgradeMenu/upgradeBtn");
			Answer("okBtn");
			Assert.Equal(5, db.player.fish);
			Assert.Equal("Insufficient coins.", Message);
			Assert.Equal(0, truck.level);

			Answer("noBtn");
			db.player.coins = 1000;
			// Ship 100001 is marked bought and its menu is opened by id, so the step raises only
			// that ship to level 1 while the truck stays at 0.
			db.GetShipByID(100001).itemState = ItemState.Bought;
			Open("ShowMenuWithShipID", "100001");
			World.Tap("ShipUpgradeMenu/upgradeBtn");
			Assert.Equal(1, db.GetShipByID(100001).level);
			Assert.Equal(0, truck.level);
		}

		[Fact]
		public void UpgradeToMaxCostsFishOnceTheShipPackIsGotElseItIsSold()
		{
			var db = AtReadyMenu();
			World.Tap("ReadyMenu/shipsBtn");
			// Without the pack the upgrade-to-max button carries a money price; confirming the
			// billing prompt records one transaction that billing closes unpaid, so the truck
			// stays at level 0.
			Assert.True(World.Shown("ShipUpgradeMenu/payUpgradePay"));
			World.Tap("ShipUpgradeMenu/payUpgradeBtn");
			Assert.Equal("您即将跳转到支付界面，购买价值为20元的商品:“一键升满”，是否确认？", Message);
			Answer("yesBtn");
			Assert.Equal(TransactionState.NotDeal, ShopManager.Instance().transactions.Single().state);
			Assert.Equal(0, db.GetShipByID(100000).level);

			// A fresh setup with presentInfo 16 and 160 fish shows the fish price instead. The tap
			// takes 150 fish (160 to 10), lifts the truck straight to level 5 and hides both
			// upgrade buttons, and no transaction is recorded.
			db = AtReadyMenu(setup: d => { d.player.presentInfo = 16; d.player.fish = 160; });
			Open("ShowMenuWithShipID", "100000");
			Assert.True(World.Shown("ShipUpgradeMenu/payUpgradeFish"));
			World.Tap("ShipUpgradeMenu/payUpgradeBtn");
			Assert.Equal(5, db.GetShipByID(100000).level);
			Assert.Equal(10, db.player.fish);
			Assert.False(World.Shown("ShipUpgradeMenu/upgradeBtn"));
			Assert.False(World.Shown("ShipUpgradeMenu/payUpgradeBtn"));
			Assert.Empty(ShopManager.Instance().transactions);
		}
	}
}
