/*
 * Exercises every paid purchase against the billing layer and reads the results from the shop's
 * transaction list, the player's data and the log; PaySDKManager.Pays decides whether billing
 * answers paid or closes unpaid. BuyEverything fires seven purchase requests in one fixed order
 * and returns only the billing lines they logged, so prices can be compared by position. Other
 * tests cover the ads flag, HTTP validation of a fish payment against a local listener, and the
 * not-enough-fish panel's choice of pack. They also cover the console host's refusal of grant
 * messages and the timed discount pack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The shop and billing, the not-enough-fish panel, the discount panel.</summary>
	public class ShopTests : PlayerTest
	{
		/// <summary>
		/// Live view of the shop's transaction list, fetched again on each access.
		/// </summary>
		static List<TransactionRecord> Deals => ShopManager.Instance().transactions;

		/// <summary>Every purchase request the game makes outside the slot, present and upgrade
		/// menus, as its buttons and callers make it; the billing lines they logged.</summary>
		static List<string> BuyEverything()
		{
			// Only log lines written after this count belong to this run, so the final filter
			// skips the earlier ones.
			int logged = Engine.Log.Count;
			World.Tap("ReadyMenu/discountBtn2");
			World.Tap("FishPanel/shopItemBtns[1]");
			Engine.Send("StaminaPanel", "ShowMenu", null);
			Engine.Step();
			World.Tap("StaminaPanel/buyBtn");
			World.Tap("StaminaPanel/infiniteBtn");
			Engine.Send("ShopManager", "BuyShip", null);
			Engine.Send("ShopManager", "UpgradeCatToMax", "Calico");
			// BuyItem is sent while the game is paused without a menu; the unpaid case then
			// expects the time scale back at EnemyManager's value.
			Engine.Send("GameManager", "GamePauseWithoutMenu", null);
			Engine.Send("ShopManager", "BuyItem", "ITEM_1");
			Engine.Send("CountDownMenu", "ShowMenu", null);
			Engine.Step();
			World.Tap("CountDownMenu/rebornBtn");
			// Each kept line has the form "PaySDKManager pay <product> <price>: <outcome>", as the
			// expected lists spell out.
			return Engine.Log.Skip(logged).Where(l => l.StartsWith("PaySDKManager pay")).ToList();
		}

		[Fact]
		public void EveryPurchaseAsksBillingForItsPriceAndIsCancelledUnpaid()
		{
			var db = AtReadyMenu();
			var asked = BuyEverything();
			// The names are the billing product names and the numbers their prices, in the order
			// BuyEverything sends them: 5, 0, 8, 0, 20, 5 and 2.
			Assert.Equal(new[] { "50 fish 5", "立即补满 0", "无限能量饼干 8", "获得 0", "一键升满 20", "补充 5", "原地复活 2" }
				.Select(p => "PaySDKManager pay " + p + ": closed unpaid"), asked);
			Assert.Equal(7, Deals.Count);
			Assert.All(Deals, d => Assert.Equal(TransactionState.NotDeal, d.state));
			// Every request gets its own deal id, so there are seven records with seven distinct
			// ids.
			Assert.Equal(7, Deals.Select(d => d.dealID).Distinct().Count());
			// Nothing is granted when billing closes unpaid: 20 fish, 10 stamina, no infinite
			// stamina and no ITEM_1 stay as they started.
			Assert.Equal((20, 10, false, 0), (db.player.fish, db.player.stamina, db.player.infiniteStamina, Bag("ITEM_1")));
			Assert.Equal(EnemyManager.Instance().GetTimeScale(), Time.timeScale);
			// The countdown stays on because the revive was not paid.
			Assert.True(PlayerController.Instance().countDownOn);
			World.NoErrors();
		}

		[Fact]
		public void PaidPurchasesAreGrantedByTypeAndDoneWithTheirTime()
		{
			var db = AtReadyMenu();
			PaySDKManager.Pays = true;
			BuyEverything();
			// With billing paying, each purchase is granted by its type. Fish go 20 + 50 = 70 and
			// stamina 10 + 5 = 15, infinite stamina turns on and hides its button, and ship 100005
			// is bought and made current. Calico rises to level 9, ITEM_1 reaches 5 and the player
			// is revived.
			Assert.Equal(70, db.player.fish);
			Assert.Equal(15, db.player.stamina);
			Assert.True(db.player.infiniteStamina);
			Assert.False(World.Shown("StaminaPanel/infiniteBtn"));
			Assert.Equal(ItemState.Bought, db.GetShipByID(100005).itemState);
			Assert.Equal(100005, db.player.curShip);
			Assert.Equal("Star Ship", World.Text("SlotPanel/prizeText"));
			Assert.Equal(9, WeaponManager.Instance().weapons[(int)WeaponType.Calico].level);
			Assert.Equal(5, Bag("ITEM_1"));
			Assert.True(PlayerController.Instance().alive);
			Assert.False(World.Shown("CountDownMenu"));
			// Each grant raises its own message; the loop answers them until none is left, so the
			// next taps reach the menus.
			Assert.Equal("Purchase complete: you got 50 fish.", Message);
			while(Message != null) Answer("okBtn");

			World.Tap("ReadyMenu/catSlotBtn");
			World.Tap("CatSlotMenu/crazySlotBtn");
			// The crazy draw needs two confirmations here, one for the draw and one for the
			// billing prompt; paid, it brings ship 100004.
			Answer("yesBtn");
			Answer("yesBtn");
			Assert.Equal(ItemState.Bought, db.GetShipByID(100004).itemState);
			Engine.Send("ShipUpgradeMenu", "ShowMenuWithShipID", "100005");
			Engine.Step();
			World.Tap("ShipUpgradeMenu/payUpgradeBtn");
			Answer("yesBtn");
			Assert.Equal(5, db.GetShipByID(100005).level);
			// The seven deals from BuyEverything plus the crazy draw and the upgrade make 9, each
			// one done with a success time inside the last minute.
			Assert.Equal(9, Deals.Count);
			Assert.All(Deals, d => Assert.Equal(TransactionState.Done, d.state));
			Assert.All(Deals, d => Assert.InRange(DateTime.Parse(d.purchaseSuccessTime), DateTime.Now.AddMinutes(-1), DateTime.Now));
			World.NoErrors();
		}

		[Fact]
		public void AdsStayOnUntilAStartAfterAPaidPurchase()
		{
			AtReadyMenu();
			Assert.True(Stats.Analytics.adsOn);
			World.Tap("ReadyMenu/discountBtn2");
			World.Tap("FishPanel/shopItemBtns[1]");
			// An unpaid purchase leaves ads on across a reopen.
			Reopen();
			Assert.True(Stats.Analytics.adsOn);
			PaySDKManager.Pays = true;
			World.Tap("titleMenu/readyMenuBtn");
			World.Tap("ReadyMenu/discountBtn2");
			World.Tap("FishPanel/shopItemBtns[1]");
			// A paid purchase does not switch ads off within the same session; they read off only
			// after the next reopen.
			Assert.True(Stats.Analytics.adsOn);
			Reopen();
			Assert.False(Stats.Analytics.adsOn);
		}

		[Fact]
		public void FishPaymentIsValidatedOverHttpAndGrantedOnceOnSuccess()
		{
			// The listener answers in this order: a "fail" body, then "success", then HTTP 500
			// with an empty body.
			var answers = new Queue<(int, string)>(new[] { (200, "fail"), (200, "success"), (500, "") });
			var asked = new List<string>();
			using var listener = new HttpListener();
			// Binding to port 0 lets the system pick a free loopback port, and the probe is
			// stopped at once so that the HttpListener can take the same port.
			var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(() =>
			{
				try
				{
					while(true)
					{
						// GetContext throws once the listener is disposed at the end of the test,
						// and Dequeue throws after the three answers are used up; either one ends
						// the loop quietly through the catch.
						var context = listener.GetContext();
						lock(asked) asked.Add(context.Request.Url.Query);
						var (status, text) = answers.Dequeue();
						context.Response.StatusCode = status;
						context.Response.Close(System.Text.Encoding.UTF8.GetBytes(text), false);
					}
				}
				catch(Exception) { }
			}) { IsBackground = true }.Start();

			var db = AtReadyMenu();
			// Points validation requests at the local listener.
			HTTP.Request.LocalHost = "http://127.0.0.1:" + port;
			var shop = ShopManager.Instance();
			// A fish purchase billing has not answered yet, as the store plugin leaves it.
			var pack = shop.shopPacks[1];
			var deal = new TransactionRecord { state = TransactionState.Todo, dealID = "4242", fish = pack.fish, detail = pack.detail };
			shop.AddTransaction(deal);
			Engine.Send("ShopManager", "ValidateCurrTransaction", null);
			Until(() => asked.Count == 1);
			Engine.Step(3);
			Assert.Equal((TransactionState.Todo, 20), (deal.state, db.player.fish));
			// Waiting five seconds lets validation ask again; the "success" answer sets the deal
			// Done and grants the pack's 50 fish once, 20 to 70.
			Engine.Wait(5);
			Until(() => deal.state == TransactionState.Done);
			Engine.Step();
			// Both requests carry the same query naming deal 4242.
			Assert.Equal(Enumerable.Repeat("?coco_req=req_tra_res&&param_tn=4242", 2), asked);
			Assert.Equal(70, db.player.fish);
			Assert.Equal("Purchase complete: you got fish 50.", Message);
			Answer("okBtn");

			// With no pending deal, RetryValidate sends no request and the count stays at 2.
			Engine.Send("ShopManager", "RetryValidate", null);
			Engine.Wait(1);
			Assert.Equal(2, asked.Count);

			// Deal 77 meets the 500 answer. A waiting panel covers the request, then a network
			// error message follows, then a prompt to retry, and the fish stay at 70.
			var second = new TransactionRecord { state = TransactionState.Todo, dealID = "77", fish = 50, detail = pack.detail };
			shop.AddTransaction(second);
			Engine.Send("ShopManager", "RetryValidate", null);
			Assert.True(World.Shown("WaitingPanel"));
			Until(() => !World.Shown("WaitingPanel"));
			Engine.Step();
			Assert.Equal("Network error (500).", Message);
			Answer("okBtn");
			Assert.Equal("Payment 77 is not confirmed yet. Try again?", Message);
			Assert.Equal(70, db.player.fish);
		}

		/// <summary>
		/// Polls the condition for up to 500 rounds, stepping the engine and sleeping 10 ms between
		/// checks, which is about five seconds of real time. It then asserts the condition, so one
		/// that is never met fails the test.
		/// </summary>
		static void Until(Func<bool> done)
		{
			for(int i = 0; i < 500 && !done(); i++)
			{
				Engine.Step();
				Thread.Sleep(10);
			}
			Assert.True(done());
		}

		[Fact]
		public void NotEnoughFishOffersTheSmallPackThenTheFishPanel()
		{
			// With 0 fish the advance draw cannot be paid, so the not-enough-fish panel opens.
			var db = AtReadyMenu(setup: d => d.player.fish = 0);
			World.Tap("ReadyMenu/catSlotBtn");
			World.Tap("CatSlotMenu/advanceSlotBtn");
			Answer("yesBtn");
			Assert.True(World.Shown("NotEnoughFishPanel"));
			int logged = Engine.Log.Count;
			PaySDKManager.Pays = true;
			// Billing pays the direct buy of the small pack priced 0.1, which takes the fish from
			// 0 to 12 and closes the panel.
			World.Tap("NotEnoughFishPanel/DirectBuyFishBtn");
			Assert.Contains("PaySDKManager pay 小猫鱼礼包 0.1: paid", Engine.Log.Skip(logged));
			Assert.Equal(12, db.player.fish);
			Assert.False(World.Shown("NotEnoughFishPanel"));
			Answer("okBtn");
			// After that purchase the fish panel opens with a grey button, without its first shop
			// item, and shows the new total of 12.
			Engine.Send("NotEnoughFishPanel", "ShowNotEnoughFishPanel", "6");
			World.Tap("NotEnoughFishPanel/OpenFishPanelBtn");
			Assert.True(World.Shown("FishPanel"));
			Assert.True(World.Shown("FishPanel/greyBtn"));
			Assert.False(World.Shown("FishPanel/shopItemBtns[0]"));
			Assert.Equal("12", World.Text("FishPanel/fishText"));
			World.NoErrors();
		}

		[Fact]
		public void TheShortfallChoosesThePack()
		{
			// Each case pairs a shortfall with the pack the direct buy should bill. There is none
			// for 0 or for anything above 360, the small pack at 12, and otherwise the fish pack
			// named after the shortfall (50, 123, 360).
			var cases = new[] { (0, null), (12, "小猫鱼礼包"), (50, "50 fish"), (123, "123 fish"), (360, "360 fish"), (361, null) };
			AtReadyMenu();
			foreach(var (fish, pack) in cases)
			{
				int logged = Engine.Log.Count;
				Engine.Send("NotEnoughFishPanel", "ShowNotEnoughFishPanel", fish.ToString());
				Engine.Step();
				World.Tap("NotEnoughFishPanel/DirectBuyFishBtn");
				// SingleOrDefault also fails if one tap logs two billing lines; a null line means
				// no pack was billed and the fish panel opened instead.
				string asked = Engine.Log.Skip(logged).SingleOrDefault(l => l.StartsWith("PaySDKManager pay"));
				// The failure text carries the shortfall and the logged line, so a failing case
				// can be told apart.
				Assert.True(pack == null ? asked == null : asked.StartsWith("PaySDKManager pay " + pack + " "), fish + ": " + asked);
				Assert.Equal(pack == null, World.Shown("FishPanel"));
				if(World.Shown("FishPanel")) World.Tap("FishPanel/closeBtn");
			}
			// A new setup with presentInfo 64 bills the 50 fish pack for a shortfall of 12,
			// instead of the small pack.
			AtReadyMenu(setup: d => d.player.presentInfo = 64);
			int before = Engine.Log.Count;
			Engine.Send("NotEnoughFishPanel", "ShowNotEnoughFishPanel", "12");
			Engine.Step();
			World.Tap("NotEnoughFishPanel/DirectBuyFishBtn");
			Assert.Contains("PaySDKManager pay 50 fish 5: closed unpaid", Engine.Log.Skip(before));
		}

		[Fact]
		public void TheHostsSendReachesNoBillingCallbackAndNoGrant()
		{
			// Runs the console host's Main on a script fed through standard input: a wait, sends
			// of PurchaseItemSuccess and AddFish, a QuitGame send, then quit.
			World.New();
			var output = new System.IO.StringWriter();
			var console = Console.Out;
			Console.SetIn(new System.IO.StringReader("wait 4\nsend ShopManager PurchaseItemSuccess\nsend Database AddFish 100\nsend GameManager QuitGame\nquit\n"));
			Console.SetOut(output);
			// Standard output is restored in finally, so a Main that throws does not leave the
			// runner writing into the buffer.
			try { Host.Program.Main(new string[0]); }
			finally { Console.SetOut(console); }
			// Only output lines starting with "cannot" are compared, each cut at its first ':';
			// both grant sends are refused and the fish stay at 20.
			Assert.Equal(new[] { "cannot send PurchaseItemSuccess to ShopManager", "cannot send AddFish to Database" },
				output.ToString().Split('\n').Where(l => l.StartsWith("cannot")).Select(l => l.Split(':')[0]));
			Assert.Equal(20, Database.Instance().player.fish);
		}

		[Fact]
		public void DiscountPanelOpensOnlyWithADiscountPackAndSellsItThroughBilling()
		{
			// The end lies 1 day, 2 h and 30 min ahead. The countdown text carries only the hours
			// and minutes, 2h and 29 or 30 minutes, depending on how much time passes before it is
			// read.
			var end = DateTime.Now.AddDays(1).AddHours(2).AddMinutes(30);
			AtReadyMenu(setup: d => ProfileManager.Instance().discounts.Add(end));
			Reopen();
			World.Tap("titleMenu/readyMenuBtn");
			// The pack's price on the shop reads 18 while the discount runs.
			Assert.Equal("18", World.Text("ShopManager/specialPack/textPay"));
			World.Tap("ReadyMenu/discountBtn");
			Assert.True(World.Shown("DiscountPanel"));
			// The panel shows 40 before and 18 after, 1 to get, and -55%, since 18 is 45% of 40.
			Assert.Equal(("40", "18", "1", "-55%"), (World.Text("DiscountPanel/tBeforePrice"), World.Text("DiscountPanel/tNewPrice"),
				World.Text("DiscountPanel/tGet"), World.Text("DiscountPanel/textDiscount")));
			Assert.Matches(@"^Ends in 2h (29|30)m \d+s$", World.Text("DiscountPanel/tCountDown"));
			int logged = Engine.Log.Count;
			World.Tap("DiscountPanel/buyBtn");
			Assert.Contains("PaySDKManager pay 限时特惠大礼包 18: closed unpaid", Engine.Log.Skip(logged));
			Assert.Equal(TransactionState.NotDeal, Deals.Single().state);

			// An end one minute in the past counts as no discount: the button is hidden, the price
			// is back to 40 and ShowMenu leaves the panel closed.
			AtReadyMenu(setup: d => ProfileManager.Instance().discounts.Add(DateTime.Now.AddMinutes(-1)));
			Reopen();
			World.Tap("titleMenu/readyMenuBtn");
			Assert.False(World.Shown("ReadyMenu/discountBtn"));
			Assert.Equal("40", World.Text("ShopManager/specialPack/textPay"));
			Engine.Send("DiscountPanel", "ShowMenu", null);
			Assert.False(World.Shown("DiscountPanel"));
			World.NoErrors();
		}
	}
}
