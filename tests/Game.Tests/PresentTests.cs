/*
 * Tests the presents: the free gift popup, the paged carousel, purchases that go through only when
 * billing pays, the bitmask that records claimed gifts, cat gifts and their reveals, the one-hour
 * present window, and the gift count and price table for each carrier. Block and Got build widget
 * paths and read the got marker. PaySDKManager.Pays controls whether a purchase succeeds.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The presents, their carousel and their purchase.</summary>
	public class PresentTests : PlayerTest
	{
		/// <summary>
		/// Each present block and its widgets carry the same index, so block 2's button is
		/// presentBlocks[2]/presentButtons[2].
		/// </summary>
		static string Block(int i, string widget)
		{
			return "PresentMenu/scrollingList/target/presentBlocks[" + i + "]/" + widget + "[" + i + "]";
		}

		/// <summary>
		/// A gift counts as got only when its got marker is shown and its buy button is hidden.
		/// </summary>
		static bool Got(int i)
		{
			return World.Shown(Block(i, "presentGotButtons")) && !World.Shown(Block(i, "presentButtons"));
		}

		[Fact]
		public void FreeGiftIsGivenAndPaidGiftsOnlyWhenBillingPays()
		{
			var db = AtReadyMenu();
			Assert.Equal("5", World.Text("ReadyMenu/presentBtnNum/numText"));
			Assert.Equal("5 cannons, 5 shields", World.Text("SinglePresentMenu/presentText"));
			World.Tap("SinglePresentMenu/getBtn");
			// Claiming the free gift adds 5 of ITEM_0 and 5 of ITEM_1, and the badge goes down
			// from 5 to 4.
			Assert.Equal("You got:\n5 cannons, 5 shields", Message);
			Assert.Equal(5, Bag("ITEM_0"));
			Assert.Equal(5, Bag("ITEM_1"));
			Answer("okBtn");
			Assert.False(World.Shown("SinglePresentMenu"));
			Assert.Equal("4", World.Text("ReadyMenu/presentBtnNum/numText"));
			World.Tap("ReadyMenu/presentBtn");
			// The menu opens on page 2, with page 1 already marked got.
			Assert.Equal("2/5", World.Text("PresentMenu/uiPage/pageText"));
			World.Tap("PresentMenu/leftButton");
			Assert.Equal("1/5", World.Text("PresentMenu/uiPage/pageText"));
			Assert.True(Got(0));
			World.Tap("PresentMenu/rightButton");
			Assert.Equal("2/5", World.Text("PresentMenu/uiPage/pageText"));
			Assert.Equal("售价: 6元", World.Text("PresentMenu/scrollingList/target/presentBlocks[1]/pricesText[0]"));
			World.Tap(Block(1, "presentButtons"));
			// With billing not paying, the transaction stays NotDeal and fish stays at 20.
			Assert.Equal(TransactionState.NotDeal, ShopManager.Instance().transactions.Last().state);
			Assert.Equal(20, db.player.fish);
			Assert.False(Got(1));
			PaySDKManager.Pays = true;
			World.Tap(Block(1, "presentButtons"));
			Assert.Equal(TransactionState.Done, ShopManager.Instance().transactions.Last().state);
			// Once paid, fish rises by 50 to 70, coins reach 55000 and ITEM_0 goes from 5 to 10.
			Assert.Equal(70, db.player.fish);
			Assert.Equal(55000, db.player.coins);
			Assert.Equal(10, Bag("ITEM_0"));
			Assert.Equal("You got:\n50 fish, 50000 coins, items", Message);
			Assert.True(Got(1));
			World.Tap("PresentMenu/closeBtn");
			Assert.Equal("3", World.Text("ReadyMenu/presentBtnNum/numText"));
			World.NoErrors();
		}

		[Fact]
		public void ClaimedGiftsAreSavedAsBitsAndReadBackAsGotMarkers()
		{
			var db = AtReadyMenu();
			PaySDKManager.Pays = true;
			World.Tap("ReadyMenu/presentBtn");
			World.Tap(Block(0, "presentButtons"));
			World.Tap(Block(4, "presentButtons"));
			// Claiming blocks 0 and 4 sets bits 1 and 16, giving 17. Block 4 also marks ship
			// 100001 as bought.
			Assert.Equal(1 + 16, db.player.presentInfo);
			Assert.Equal(ItemState.Bought, db.GetShipByID(100001).itemState);

			// 2 + 8 marks blocks 1 and 3 as claimed. The badge then shows 3, which is five gifts
			// minus two.
			AtReadyMenu(setup: d => d.player.presentInfo = 2 + 8);
			Assert.Equal("3", World.Text("ReadyMenu/presentBtnNum/numText"));
			World.Tap("ReadyMenu/presentBtn");
			Assert.Equal(new[] { false, true, false, true, false }, Enumerable.Range(0, 5).Select(Got));
			Assert.Equal("1/5", World.Text("PresentMenu/uiPage/pageText"));

			// 63 sets all six bits, so no block is left unclaimed.
			Database.Instance().player.presentInfo = 63;
			// Run on a task with a 5-second limit, so that if the random pick never ends when
			// nothing is left unclaimed, the test fails instead of hanging.
			Assert.True(System.Threading.Tasks.Task.Run(World.Get<PresentMenu>("PresentMenu").ShowMenuWithRandom).Wait(5000));
			Assert.Equal("1/5", World.Text("PresentMenu/uiPage/pageText"));
		}

		[Fact]
		public void CatGiftsRevealThreeNewCatsOnePerTapOrSevenFossilsOnceAllAreOwned()
		{
			// Seed 4 fixes which three cats the gift picks.
			UnityEngine.Random.seed = 4;
			AtReadyMenu();
			PaySDKManager.Pays = true;
			var cats = WeaponManager.Instance().weapons;
			// Cats owned before the purchase, so the new ones can be found with Except.
			var owned = cats.Where(w => w.itemState == ItemState.Bought).Select(w => w.type).ToArray();
			World.Tap("ReadyMenu/presentBtn");
			World.Tap(Block(2, "presentButtons"));
			var got = cats.Where(w => w.itemState == ItemState.Bought).Select(w => w.type).Except(owned).ToArray();
			Assert.Equal(3, got.Length);
			Assert.All(got, t => Assert.Equal(1, cats[(int)t].newGet));
			var reveals = new System.Collections.Generic.List<string>();
			for(int i = 0; i < 3; i++)
			{
				// No message box shows while a reveal is open. Each close tap moves on to the next
				// cat.
				Assert.Null(Message);
				reveals.Add(World.Text("SlotPanel/prizeText"));
				Assert.False(World.Shown("SlotPanel/ownedText"));
				World.Tap("SlotPanel/closeBtn");
			}
			// Both lists are sorted because only the set of revealed cats is checked, not the
			// order they come in.
			Assert.Equal(got.Select(t => t.ToString()).OrderBy(n => n), reveals.OrderBy(n => n));
			Assert.False(World.Shown("SlotPanel"));
			Engine.Step();
			// The summary message comes one step after the last reveal closes.
			Assert.Equal("You got:\n3 cats", Message);

			var db = AtReadyMenu(setup: d => { foreach(var w in WeaponManager.Instance().weapons) w.itemState = ItemState.Bought; });
			PaySDKManager.Pays = true;
			World.Tap("ReadyMenu/presentBtn");
			World.Tap(Block(3, "presentButtons"));
			// With every cat owned, block 3 gives fossils instead: 3 times 7, summed over all
			// fossil items.
			Assert.Equal(3 * 7, db.itemsDataList.Where(i => i.type == ItemType.Fossil).Sum(i => i.num));
			Assert.True(World.Shown("SlotPanel/ownedText"));
			Assert.Equal(220, db.player.fish);
			World.NoErrors();
		}

		[Fact]
		public void PresentWindowLastsOneHourFromItsSavedStart()
		{
			AtReadyMenu();
			var presents = PresentManager.Instance();
			// No present window is open until InitPresent saves a start time.
			Assert.False(presents.CheckPresent());
			presents.InitPresent();
			Assert.True(presents.CheckPresent());
			Assert.InRange(presents.GetPresentTimeLeft().TotalMinutes, 59.9, 60);
			foreach(var (minutes, open) in new[] { (-59, true), (-61, false) })
			{
				// A saved start 59 minutes ago is still open, and one 61 minutes ago is closed.
				// Reopen makes the game read the saved value again.
				PlayerPrefs.SetString("PresentStartTime", DateTime.Now.AddMinutes(minutes).ToString());
				Reopen();
				Assert.Equal(open, PresentManager.Instance().CheckPresent());
			}
			// Debug mode keeps the window open even after it has expired. The finally block turns
			// it off again so later tests are not affected.
			DebugMgr.IsOn = true;
			try { Assert.True(PresentManager.Instance().CheckPresent()); }
			finally { DebugMgr.IsOn = false; }
		}

		[Fact]
		public void CarriersSetTheGiftCountAndThePriceTable()
		{
			var expected = new[]
			{
				(1, new[] { "6", "20", "25", "30", "30" }, "20元"),
				(2, new[] { "6", "15" }, "省10元"),
				(3, new[] { "6", "20", "20", "20" }, "20元"),
			};
			foreach(var (carrier, prices, upgradePrice) in expected)
			{
				AtReadyMenu(carrier);
				// The free gift plus one block for each paid price.
				int count = prices.Length + 1;
				Assert.Equal(count.ToString(), World.Text("ReadyMenu/presentBtnNum/numText"));
				World.Tap("ReadyMenu/presentBtn");
				Engine.Step();
				Assert.Equal("1/" + count, World.Text("PresentMenu/uiPage/pageText"));
				// Six blocks are counted, so blocks removed for this carrier must not be shown.
				Assert.Equal(count, Enumerable.Range(0, 6).Count(i => World.Shown(Block(i, "presentButtons"))));
				// Block i shows its price in pricesText[i - 1], because block 0 is the free gift.
				Assert.Equal(prices.Select(p => "售价: " + p + "元"), Enumerable.Range(1, prices.Length)
					.Select(i => World.Text("PresentMenu/scrollingList/target/presentBlocks[" + i + "]/pricesText[" + (i - 1) + "]")));
				// Opens the upgrade menu for ship 100000 by message, to read that carrier's
				// upgrade price.
				Engine.Send("ShipUpgradeMenu", "ShowMenuWithShipID", "100000");
				Engine.Step();
				Assert.Equal(upgradePrice, World.Text("ShipUpgradeMenu/textBuyPrice"));
			}
		}
	}
}
