/*
 * Checks the cat slot machine: what each draw costs, how it is confirmed, when the prize is saved
 * and revealed, and which prize a logged roll picks. The two tables and Pick give the expected
 * weights. Draw taps a button, confirms it and returns the first number logged after the tap,
 * which the tests feed to Pick to predict the revealed prize. Fixed UnityEngine.Random seeds make
 * the rolls repeat from run to run.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The cat slot machine.</summary>
	public class SlotTests : PlayerTest
	{
		static string[] Items(params int[] ids) => ids.Select(i => "ITEM_" + i).ToArray();
		/// <summary>
		/// The fifteen cat items, ITEM_300 to ITEM_314.
		/// </summary>
		static readonly string[] Cats = Items(Enumerable.Range(300, 15).ToArray());
		/// <summary>
		/// 25 entries: three items, then the fifteen cats at indexes 3 to 17, then four more items,
		/// then coins and two items.
		/// </summary>
		static readonly string[] NormalTable = Items(100, 101, 102).Concat(Cats).Concat(Items(200, 201, 202, 203))
			.Concat(new[] { "ITEM_COIN", "ITEM_2", "ITEM_3" }).ToArray();
		/// <summary>
		/// 22 entries: the cats at indexes 0 to 14, then seven others, with ITEM_NEWCAT and
		/// ITEM_BLACKSHIP last at 20 and 21.
		/// </summary>
		static readonly string[] AdvanceTable = Cats.Concat(Items(204, 205)).Concat(new[] { "ITEM_FISH", "ITEM_0", "ITEM_1",
			"ITEM_NEWCAT", "ITEM_BLACKSHIP" }).ToArray();

		/// <summary>The entry a roll picks: the first whose running weight reaches it.</summary>
		static string Pick(string[] table, Func<int, float> weight, float roll)
		{
			float sum = 0;
			for(int i = 0; i < table.Length; i++)
			{
				sum += weight(i);
				// For example, a normal roll of 10 runs 4.5, then 9.0, then 13.5 and picks index
				// 2, ITEM_102.
				if(sum >= roll) return table[i];
			}
			// Reached only when the roll exceeds the table's total weight.
			return null;
		}

		/// <summary>
		/// Cats weigh 3.6 and the other ten entries 4.5, a total of 15 × 3.6 + 10 × 4.5 = 99.
		/// </summary>
		static string NormalPick(float roll) => Pick(NormalTable, i => i >= 3 && i <= 17 ? 3.6f : 4.5f, roll);
		/// <summary>
		/// Cats weigh 4.24 + 5.3 = 9.54, indexes 15 to 19 weigh 5.3 and the last two weigh 5, a
		/// total of 143.1 + 26.5 + 10 = 179.6; a roll of 10 runs 9.54, then 19.08, and picks
		/// ITEM_301.
		/// </summary>
		static string AdvancePick(float roll) => Pick(AdvanceTable, i => (i <= 14 ? 4.24f : 0) + (i >= 20 ? 5f : 5.3f), roll);

		/// <summary>A draw from the cat slot menu, confirmed when asked; the roll it logged.</summary>
		static float Draw(string button)
		{
			int logged = Engine.Log.Count;
			World.Tap("CatSlotMenu/" + button);
			// Draws that ask for confirmation get it, while a free draw shows no message and goes
			// straight on.
			if(Message != null) Answer("yesBtn");
			// The roll is the first log line after the tap that parses as a float.
			return float.Parse(Engine.Log.Skip(logged).First(l => float.TryParse(l, out _)));
		}

		[Fact]
		public void NormalDrawSpendsCoinsAndRevealsThePrizeItSavedAfterTheSpin()
		{
			UnityEngine.Random.seed = 3;
			var db = AtReadyMenu(setup: d => d.player.coins = 4500);
			World.Tap("ReadyMenu/catSlotBtn");
			World.Tap("CatSlotMenu/normalSlotBtn");
			Assert.Equal("Spend 4000 coins on a normal draw?", Message);
			Answer("yesBtn");
			// 4500 coins less the 4000 price leaves 500.
			Assert.Equal(500, db.player.coins);
			// The prize is in the bag before the reveal: exactly one item has a count above 0.
			var prize = db.itemsDataList.Single(i => i.num > 0);
			// The back key during the spin changes nothing; the slot panel is still hidden at 0.9
			// s and shown by 1.1 s.
			Engine.Back();
			Engine.Wait(0.9f);
			Assert.True(World.Shown("CatSlotMenu"));
			Assert.False(World.Shown("SlotPanel"));
			Engine.Wait(0.2f);
			Assert.Equal(db.GetItemData(prize.itemID).name + " x1", World.Text("SlotPanel/prizeText"));
			World.Tap("SlotPanel/closeBtn");
			Assert.False(World.Shown("SlotPanel"));
			// After a reopen, the prize and the 500 coins come back from the saved data.
			Reopen();
			Assert.Equal(1, Bag(prize.itemID));
			Assert.Equal(500, Database.Instance().player.coins);
			World.NoErrors();
		}

		[Fact]
		public void DrawTablesPickTheFirstEntryWhoseRunningWeightReachesTheRoll()
		{
			UnityEngine.Random.seed = 11;
			var db = AtReadyMenu(setup: d => { d.player.coins = 1000000; d.player.fish = 1000; });
			World.Tap("ReadyMenu/catSlotBtn");
			// Even draws are normal and odd ones are advance draws, 25 of each.
			for(int n = 0; n < 50; n++)
			{
				float roll = Draw(n % 2 == 0 ? "normalSlotBtn" : "advanceSlotBtn");
				string pick = n % 2 == 0 ? NormalPick(roll) : AdvancePick(roll);
				Engine.Wait(1.1f);
				// ITEM_BLACKSHIP may show the ship or 50 fish, and ITEM_NEWCAT a cat's name or 7
				// of a fossil, so those map to alternatives; every other item reads as its name
				// with x1.
				Assert.Matches("^(" + pick switch
				{
					"ITEM_COIN" => "coins x5000",
					"ITEM_FISH" => "fish x25",
					"ITEM_BLACKSHIP" => "Black Ship|fish x50",
					"ITEM_NEWCAT" => @"\w+|\w+ Fossil x7",
					_ => db.GetItemData(pick).name + " x1",
				} + ")$", World.Text("SlotPanel/prizeText"));
				World.Tap("SlotPanel/closeBtn");
			}
			World.NoErrors();
		}

		[Fact]
		public void CrazyDrawRevealsElevenPrizesOnePerTapWithTheShipLastAndHoldsTheBackKey()
		{
			UnityEngine.Random.seed = 7;
			// The ITEM_CRAZYSLOT token pays for this crazy draw and is used up to 0.
			var db = AtReadyMenu(setup: d => PlayerPrefs.SetInt("ITEM_CRAZYSLOT", 1));
			World.Tap("ReadyMenu/catSlotBtn");
			int logged = Engine.Log.Count;
			World.Tap("CatSlotMenu/crazySlotBtn");
			Assert.Equal("Draw eleven times at once?", Message);
			Answer("yesBtn");
			Assert.Equal(0, PlayerPrefs.GetInt("ITEM_CRAZYSLOT", 0));
			var log = Engine.Log.Skip(logged).ToList();
			// Each logged roll must be followed in the log by the advance-table item it picks.
			for(int i = 0; i + 1 < log.Count; i++)
			{
				if(float.TryParse(log[i], out float roll)) Assert.Equal(AdvancePick(roll), log[i + 1]);
			}
			// Ten rolls for eleven prizes: the eleventh is the Black Ship, granted as ship 100004
			// and revealed last.
			Assert.Equal(10, log.Count(l => float.TryParse(l, out _)));
			Assert.Equal(ItemState.Bought, db.GetShipByID(100004).itemState);
			Engine.Wait(1.1f);
			var reveals = new System.Collections.Generic.List<string>();
			for(int i = 0; i < 11; i++)
			{
				Assert.True(World.Shown("SlotPanel"));
				reveals.Add(World.Text("SlotPanel/prizeText"));
				// Each back key press moves on to the next prize instead of leaving; after the
				// eleventh the panel closes and the slot menu remains.
				Engine.Back();
				Engine.Step();
			}
			Assert.Equal("Black Ship", reveals.Last());
			Assert.False(World.Shown("SlotPanel"));
			Assert.True(World.Shown("CatSlotMenu"));
			World.NoErrors();
		}

		[Fact]
		public void TokensArePaidBeforeFishAndTheCrazyDrawCostsFishOnlyOnCarrierTwo()
		{
			UnityEngine.Random.seed = 1;
			// The ITEM_ADVANCESLOT token pays for the first advance draw, so the fish stay at 250;
			// the next one costs the shown x6, 250 to 244.
			var db = AtReadyMenu(setup: d => { d.player.fish = 250; PlayerPrefs.SetInt("ITEM_ADVANCESLOT", 1); });
			World.Tap("ReadyMenu/catSlotBtn");
			Assert.True(World.Shown("CatSlotMenu/textFree"));
			Draw("advanceSlotBtn");
			Assert.Equal(250, db.player.fish);
			Assert.Equal(0, PlayerPrefs.GetInt("ITEM_ADVANCESLOT", 0));
			Assert.Equal("x6", World.Text("CatSlotMenu/tAdvanceFish"));
			Draw("advanceSlotBtn");
			Assert.Equal(244, db.player.fish);

			// Carrier 3: no token, so the crazy draw is sold (billing answers unpaid).
			World.Tap("CatSlotMenu/crazySlotBtn");
			Answer("yesBtn");
			Assert.Contains("20元", Message);
			Answer("yesBtn");
			Assert.Equal(TransactionState.NotDeal, ShopManager.Instance().transactions.Single().state);
			Assert.Equal(244, db.player.fish);

			// This setup prices the crazy draw at x240 fish. 250 fish buy one draw and leave 10,
			// so the second shows the not-enough-fish panel, with one SlotCrazy event logged and
			// no transaction.
			AtReadyMenu(2, d => d.player.fish = 250);
			World.Tap("ReadyMenu/catSlotBtn");
			Assert.Equal("x240", World.Text("CatSlotMenu/tCrazyFish"));
			World.Tap("CatSlotMenu/crazySlotBtn");
			Answer("yesBtn");
			Assert.Contains(Umeng.Analytics.Calls, c => c.Contains("SlotCrazy"));
			Engine.Wait(1.1f);
			World.Tap("SlotPanel/closeBtn");
			World.Tap("CatSlotMenu/crazySlotBtn");
			Answer("yesBtn");
			Assert.True(World.Shown("NotEnoughFishPanel"));
			Assert.Single(Umeng.Analytics.Calls, c => c.Contains("SlotCrazy"));
			Assert.Empty(ShopManager.Instance().transactions);
			World.NoErrors();
		}

		[Fact]
		public void SlotTutorialDrawIsFreeUnconfirmedAndGivesTheCrownCat()
		{
			// The slot tutorial is pending and the first three story levels are cleared, so the
			// ready menu shows its tip.
			var db = AtReadyMenu(setup: d =>
			{
				d.tutorials[(int)TutorialStage.SlotCat] = 1;
				foreach(var level in EnemyManager.Instance().levels.Where(l => l.mode == GameMode.Story).Take(3)) level.missionList[0].SetClear(true);
			});
			Assert.Equal(Language.Get("SlotCat", "Tutorial"), World.Text("TutorialManager/tipText"));
			World.Tap("ReadyMenu/catSlotBtn");
			Assert.True(World.Shown("CatSlotMenu/textFree"));
			// In the tutorial the advance draw is free and asks no confirmation. It grants the
			// Crown cat, ends the stage and moves the tip on to picking the new cat.
			World.Tap("CatSlotMenu/advanceSlotBtn");
			Assert.Null(Message);
			Assert.Equal(20, db.player.fish);
			Assert.Equal(ItemState.Bought, WeaponManager.Instance().GetState(WeaponType.Crown));
			Assert.Equal(0, db.tutorials[(int)TutorialStage.SlotCat]);
			Assert.Equal(Language.Get("SelectNewCat", "Tutorial"), World.Text("TutorialManager/tipText"));
			Engine.Wait(1.1f);
			Assert.Equal("Crown", World.Text("SlotPanel/prizeText"));
			World.NoErrors();
		}
	}
}
