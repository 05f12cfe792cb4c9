/*
 * Drives the game through its UI to check the activity panel, its badges and the claims it allows.
 * Start seeds the local server's Activity collection, opens every activity from a day ago to a day
 * ahead, lets a test narrow one activity's window, and only then brings the game to the ready
 * menu. Each test then taps controls by path and reads back texts, shown flags, PlayerPrefs and
 * the activity data held by ActivityManager. Server fetches the collection on every access, and
 * tests edit its entries in place to change what the game is served. Several tests call Reopen and
 * then check that claimed tiers and plan days are still recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The activities and GenerateActivityInfo, and the rules they rest on.</summary>
	public class ActivityTests : PlayerTest
	{
		const string AddUp = "act-addup-payment", Plan = "act-financial-plan", Double = "act-double-experience";
		/// <summary>
		/// Path prefixes for the controls of the add-up tier page (first detail) and the financial
		/// plan page (second detail); a suffix such as btns[0], btnTexts[1] or StatusText completes
		/// them.
		/// </summary>
		const string Tiers = "ActivityPanel/activityDetails[0]/activity_01_", PlanPage = "ActivityPanel/activityDetails[1]/activity_02_";

		static List<Dictionary<string, object>> Server { get { return ParseServer.Collection("Activity"); } }

		/// <summary>The host's activities seeded, each open from a day ago to a day from now unless the
		/// test moves it; the game started on the ready menu with the tutorials done.</summary>
		static void Start(Action<List<Dictionary<string, object>>> server = null)
		{
			// The arrange callback edits the server before the game reaches the ready menu, so the
			// first activity request already sees these windows; the optional server callback gets
			// the same collection so a test can move one activity.
			AtReadyMenu(arrange: () =>
			{
				Host.Server.SeedActivities();
				// Windows are set relative to the current time so the tests pass on any day; -24
				// and 24 give the 0天23小时59分钟 countdown that the panel test checks.
				foreach(var a in Server) Window(a, -24, 24);
				server?.Invoke(Server);
			});
			Engine.Wait(1);
		}

		static void Window(Dictionary<string, object> activity, double fromHours, double toHours)
		{
			// Each date goes out as an object holding an iso string in UTC with milliseconds and a
			// Z suffix, so an hour offset stays exact whatever the machine's time zone.
			activity["StartTime"] = new Dictionary<string, object> { { "iso", DateTime.UtcNow.AddHours(fromHours).ToString("yyyy-MM-ddTHH:mm:ss.fffZ") } };
			activity["EndTime"] = new Dictionary<string, object> { { "iso", DateTime.UtcNow.AddHours(toHours).ToString("yyyy-MM-ddTHH:mm:ss.fffZ") } };
		}

		static Dictionary<string, object> Activity(string id)
		{
			// First throws when the id is not in the collection, which fails the test at once.
			return Server.First(a => (string)a["Id"] == id);
		}

		static void OpenPanel()
		{
			World.Tap("ReadyMenu/activityBtn");
			Engine.Wait(0.5f);
		}

		/// <summary>Back to the title menu and in again, so the ready menu sets its badges.</summary>
		static void ReenterReadyMenu()
		{
			World.Tap("ReadyMenu/backBtn");
			World.Tap("titleMenu/readyMenuBtn");
		}

		static void Pay(int pack)
		{
			// Pays is held true only around the pack tap and is cleared before the shop closes, so
			// no later tap can buy anything.
			PaySDKManager.Pays = true;
			World.Tap("ReadyMenu/discountBtn2");
			World.Tap("FishPanel/shopItemBtns[" + pack + "]");
			PaySDKManager.Pays = false;
			World.Tap("FishPanel/closeBtn");
			World.Tap("MessageManager/box/okBtn");
		}

		static string TakeMessage()
		{
			// The text is read before okBtn is tapped, so it belongs to the box shown now.
			string text = World.Text("MessageManager/box/message");
			World.Tap("MessageManager/box/okBtn");
			return text;
		}

		static Hashtable PlanData()
		{
			return ActivityManager.Instance().GetActivityDataByIDAndType(Plan, ActivityType.FinancialPlan).GetData();
		}

		static int TimeLeftSeconds()
		{
			// The countdown holds four numbers in order: days, hours, minutes and seconds. For
			// example 0, 23, 59 and 30 give ((0*24+23)*60+59)*60+30 = 86370 seconds.
			var n = Regex.Matches(World.Text("ActivityPanel/activityTimeLeftText"), @"\d+").Select(m => int.Parse(m.Value)).ToArray();
			return ((n[0] * 24 + n[1]) * 60 + n[2]) * 60 + n[3];
		}

		[Fact]
		public void ActivityPanelShowsTheServersActivitiesInTabsWithTheirTimes()
		{
			// Double now opens an hour from now, so its tab counts down to the start and shows
			// 0天0小时59分钟 once a moment has passed.
			Start(s => Window(Activity(Double), 1, 48));
			Assert.True(World.Shown("ReadyMenu/activityBtnNum/point"));
			OpenPanel();
			Assert.Equal(new[] { "累计充值", "萌猫理财计划", "双倍经验", "每日登陆" }, Enumerable.Range(0, 4).Select(i => World.Text("ActivityPanel/activityTitleTexts[" + i + "]")));
			// Four activities fill four tabs, and the fifth tab button stays hidden.
			Assert.False(World.Shown("ActivityPanel/activityBtns[4]"));
			Assert.True(World.Shown("ActivityPanel/activityDetails[0]"));
			Assert.Equal("充值5元即送免费使劲抽x1、Cannonx5", World.Text(Tiers + "descriptionText[0]"));
			Assert.Equal("未达成", World.Text(Tiers + "btnTexts[0]"));
			// The add-up window ends 24 hours after seeding, and some time has passed since then,
			// hence 23 hours 59 minutes.
			Assert.StartsWith("距离结束: 0天23小时59分钟", World.Text("ActivityPanel/activityTimeLeftText"));
			// The dates are compared with the local date a day either way, because the panel
			// prints the UTC window in local time.
			Assert.Equal("活动时间: " + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + " ~ " + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"), World.Text("ActivityPanel/activityTimeText"));

			World.Tap("ActivityPanel/activityBtns[2]");
			Assert.True(World.Shown("ActivityPanel/activityDetails[3]"));
			Assert.False(World.Shown("ActivityPanel/activityDetails[0]"));
			Assert.Equal("活动期间猫咪获得双倍经验", World.Text("ActivityPanel/activityDescriptionText"));
			Assert.StartsWith("距离开始: 0天0小时59分钟", World.Text("ActivityPanel/activityTimeLeftText"));

			World.Tap("ActivityPanel/activityBtns[3]");
			Assert.True(World.Shown("ActivityPanel/activityDetails[4]"));
			// The daily login page only links on to DailyRewardPanel, which opens on its first
			// day.
			World.Tap("ActivityPanel/activityDetails[4]/activity_05_btn");
			Assert.True(World.Shown("DailyRewardPanel"));
			Assert.Equal("Day 1", World.Text("DailyRewardPanel/tLogonDay"));
			World.NoErrors();
		}

		[Fact]
		public void AddUpPaymentTierIsClaimedOnceInsideTheWindow()
		{
			Start();
			// Pack 2 reaches the first tier only, so its button reads 领取 (claim) while the other
			// three read 未达成 (not reached).
			Pay(2);
			OpenPanel();
			Assert.Equal(new[] { "领取", "未达成", "未达成", "未达成" }, Enumerable.Range(0, 4).Select(i => World.Text(Tiers + "btnTexts[" + i + "]")));
			World.Tap(Tiers + "btns[0]");
			Engine.Wait(0.5f);
			Assert.Equal("领取成功", TakeMessage());
			// The tier's reward, one of the first item and five of the second as its description
			// lists, lands in PlayerPrefs and in the bag.
			Assert.Equal(1, PlayerPrefs.GetInt("ITEM_ADVANCESLOT", 0));
			Assert.Equal(5, ItemManager.Instance().GetItemNumInBag("ITEM_1"));
			Assert.Equal("已领取", World.Text(Tiers + "btnTexts[0]"));
			// A second tap on a tier that is already claimed adds nothing, and the count stays at
			// 5.
			World.Tap(Tiers + "btns[0]");
			Assert.Equal(5, ItemManager.Instance().GetItemNumInBag("ITEM_1"));
			World.Tap("ActivityPanel/closeBtn");
			OpenPanel();
			Assert.Equal(new[] { "已领取", "未达成" }, new[] { World.Text(Tiers + "btnTexts[0]"), World.Text(Tiers + "btnTexts[1]") });
			World.NoErrors();
			Reopen();
			// After Reopen the saved states read Got for pay1 and NotGot for the rest, so the
			// claim was stored.
			var tiers = ActivityManager.Instance().GetActivityDataByIDAndType(AddUp, ActivityType.AddUpPayment).GetData();
			Assert.Equal(new[] { "Got", "NotGot", "NotGot", "NotGot" }, new[] { "pay1", "pay2", "pay3", "pay4" }.Select(k => tiers[k]));
		}

		[Fact]
		public void FinancialPlanCosts200FishThenPays50FishADay()
		{
			Start();
			// 230 fish: the plan's 200-fish price leaves 30, and the first day's 50 fish bring it
			// to 80.
			Database.Instance().player.fish = 230;
			OpenPanel();
			World.Tap("ActivityPanel/activityBtns[1]");
			Assert.Equal("您尚未加入萌猫理财计划。", World.Text(PlanPage + "StatusText"));
			World.Tap(PlanPage + "btn");
			Engine.Wait(0.5f);
			Assert.Equal("购买成功！", TakeMessage());
			Assert.Equal(30, Database.Instance().player.fish);
			Assert.Equal("您已加入萌猫理财计划，今日可领取：", World.Text(PlanPage + "StatusText"));
			World.Tap(PlanPage + "btn");
			Engine.Wait(0.5f);
			Assert.Equal("已成功领取50鱼", TakeMessage());
			Assert.Equal(80, Database.Instance().player.fish);
			// The plan lasts seven days, so claiming day one leaves six.
			Assert.Equal("您已加入萌猫理财计划，剩余6天", World.Text(PlanPage + "StatusText"));
			Assert.Equal("已领取", World.Text(PlanPage + "btnText"));
			Reopen();
			Assert.Equal(80, Database.Instance().player.fish);
			Assert.Equal(true, PlanData()["bought"]);
			Assert.Equal("Got", PlanData()["day1"]);
			World.NoErrors();
		}

		[Fact]
		public void ActivityRequestFailuresShowTheirMessagesAndNoPanel()
		{
			Start();
			// Copies are taken before the cases change the list, so later cases can rebuild
			// entries from the seeded ones.
			var seeded = Server.ToList();
			// The cases run in order, and each one starts from the server the previous one left.
			// The empty list is refilled in case two with a Type given as a string. Case three
			// sets Type back to a number but drops EndTime. Case four swaps in a clean copy whose
			// Content is an empty object. Case five cuts the network.
			var cases = new (Action change, string message)[]
			{
				(() => Server.Clear(), "There are no activities now."),
				(() => { Server.Add(new Dictionary<string, object>(seeded[1])); Server[0]["Type"] = "1"; }, "The activity data could not be read."),
				(() => { Server[0]["Type"] = 1; Server[0].Remove("EndTime"); }, "The activity data could not be read."),
				(() => Server[0] = new Dictionary<string, object>(seeded[0]) { ["Content"] = "{}" }, "Cannot connect to the network."),
				(() => Engine.Reachability = NetworkReachability.NotReachable, "Cannot connect to the network."),
			};
			foreach(var (change, message) in cases)
			{
				change();
				OpenPanel();
				Assert.Equal(message, TakeMessage());
				// Each failure must end in a message box and leave the panel unopened.
				Assert.False(World.Shown("ActivityPanel"));
			}
			Reopen();
			Engine.Wait(1);
			// Even though Double was seeded open, double experience stays off after the reopen
			// that follows these failures.
			Assert.False(ActivityManager.Instance().IsDoubleExperience());
			World.NoErrors();
		}

		[Fact]
		public void ServerTimeTicksInWholeSecondsFromTheLastSync()
		{
			Start();
			OpenPanel();
			int left = TimeLeftSeconds();
			// Whole seconds of game time: 10.5 s plus the fraction carried from before.
			Engine.Wait(10.5f);
			int after = TimeLeftSeconds();
			Assert.InRange(left - after, 10, 11);
			// After two steps at timeScale 0, three more seconds of waiting leave the countdown
			// unchanged, so server time advances with scaled game time and not with the wall
			// clock.
			Time.timeScale = 0;
			Engine.Step(2);
			after = TimeLeftSeconds();
			Engine.Wait(3);
			Assert.Equal(after, TimeLeftSeconds());
			// timeScale is a static, so it is set back here or it would carry into later tests.
			Time.timeScale = 1;
		}

		[Fact]
		public void AddUpPaymentIsRefusedOutsideTheWindowAndOnlyDonePaymentsInsideItCount()
		{
			// AddUp closed an hour ago; the transactions below are added after Start.
			Start(s => Window(Activity(AddUp), -48, -1));
			var shop = ShopManager.Instance();
			// Only this record counts toward the total. The NotDeal record is not done, and the 40
			// record is dated today, after the window closed. Ten alone reaches the first tier but
			// not the second.
			shop.transactions.Add(new TransactionRecord { state = TransactionState.Done, sdkPrice = "10", purchaseSuccessTime = DateTime.Now.AddDays(-1).ToString() });
			shop.transactions.Add(new TransactionRecord { state = TransactionState.NotDeal, sdkPrice = "10", purchaseSuccessTime = DateTime.Now.AddDays(-1).ToString() });
			shop.transactions.Add(new TransactionRecord { state = TransactionState.Done, sdkPrice = "40", purchaseSuccessTime = DateTime.Now.ToString() });
			Database.Instance().Save();
			OpenPanel();
			Assert.Equal(new[] { "领取", "未达成" }, new[] { World.Text(Tiers + "btnTexts[0]"), World.Text(Tiers + "btnTexts[1]") });
			Assert.Equal("活动已过期", World.Text("ActivityPanel/activityTimeLeftText"));
			World.Tap(Tiers + "btns[0]");
			Engine.Wait(0.5f);
			// The tier still shows 领取, but claiming it outside the window is refused, and nothing
			// is granted.
			Assert.Equal("领取时间在活动时间之外", TakeMessage());
			Assert.Equal(0, PlayerPrefs.GetInt("ITEM_ADVANCESLOT", 0));
			Assert.Equal("领取", World.Text(Tiers + "btnTexts[0]"));
		}

		[Fact]
		public void FinancialPlanDayKeysCountWholeDaysSincePurchase()
		{
			Start();
			var data = ActivityManager.Instance().GetActivityDataByIDAndType(Plan, ActivityType.FinancialPlan);
			// Moves the plan's purchase time h hours back and saves it, so the panel works out
			// today's day key from that time.
			Action<double> boughtHoursAgo = h =>
			{
				var hash = data.GetData();
				hash["bought"] = true;
				hash["boughtTime"] = DateTime.Now.AddHours(-h).ToString();
				data.SetData(hash);
				Database.Instance().Save();
			};
			// 25 hours is one whole day, so today is day2. Claiming sets day2 to Got while day1
			// stays NotGot, leaving five days.
			boughtHoursAgo(25);
			int fish = Database.Instance().player.fish;
			OpenPanel();
			World.Tap("ActivityPanel/activityBtns[1]");
			World.Tap(PlanPage + "btn");
			Engine.Wait(0.5f);
			Assert.Equal("已成功领取50鱼", TakeMessage());
			Assert.Equal(fish + 50, Database.Instance().player.fish);
			Assert.Equal(new object[] { "NotGot", "Got", "NotGot" }, new[] { "day1", "day2", "day3" }.Select(k => PlanData()[k]));
			Assert.Equal("您已加入萌猫理财计划，剩余5天", World.Text(PlanPage + "StatusText"));

			// At seven days and one hour the plan has run out, so the page reports its end and the
			// button is no longer alive.
			boughtHoursAgo(7 * 24 + 1);
			World.Tap("ActivityPanel/closeBtn");
			OpenPanel();
			World.Tap("ActivityPanel/activityBtns[1]");
			Assert.Equal("本次萌猫理财计划已结束。", World.Text(PlanPage + "StatusText"));
			Assert.False(World.Get<CustomButton>(PlanPage + "btn").alive);
		}

		[Fact]
		public void UnreadCountFallsAsActivitiesAreOpenedAndRisesWithANewOne()
		{
			Start();
			OpenPanel();
			// Three are unread because the first tab is shown on opening; only the other three
			// carry a dot.
			Assert.Equal(new[] { false, true, true, true }, Enumerable.Range(0, 4).Select(i => World.Shown("ActivityPanel/activityReadButtonNums[" + i + "]/point")));
			Assert.Equal(3, ActivityManager.Instance().GetNotReadActivityNum());
			World.Tap("ActivityPanel/activityBtns[1]");
			World.Tap("ActivityPanel/activityBtns[2]");
			World.Tap("ActivityPanel/activityBtns[3]");
			Assert.DoesNotContain(true, Enumerable.Range(0, 4).Select(i => World.Shown("ActivityPanel/activityReadButtonNums[" + i + "]/point")));
			World.Tap("ActivityPanel/closeBtn");
			ReenterReadyMenu();
			Assert.False(World.Shown("ReadyMenu/activityBtnNum/point"));

			// A copy of Double with a new id and Type 2 counts as a new unread activity. It
			// appears in the third tab with its own dot and brings back the ready menu badge.
			var lucky = new Dictionary<string, object>(Activity(Double)) { ["Id"] = "act-lucky", ["Type"] = 2, ["Title"] = "幸运抽猫" };
			Server.Add(lucky);
			OpenPanel();
			Assert.True(World.Shown("ReadyMenu/activityBtnNum/point"));
			Assert.Equal("幸运抽猫", World.Text("ActivityPanel/activityTitleTexts[2]"));
			Assert.True(World.Shown("ActivityPanel/activityReadButtonNums[2]/point"));
		}

		[Fact]
		public void CollectBadgeNeedsSpendingAboveATierOrAnUnclaimedPlanDay()
		{
			Start();
			OpenPanel();
			for(int i = 1; i < 4; i++) World.Tap("ActivityPanel/activityBtns[" + i + "]");
			World.Tap("ActivityPanel/closeBtn");
			// Re-enters the ready menu so the badge is set again, then checks that it shows the
			// collect mark 领 rather than a count.
			Func<bool> collect = () => { ReenterReadyMenu(); return World.Shown("ReadyMenu/activityBtnNum/numText") && World.Text("ReadyMenu/activityBtnNum/numText") == "领"; };
			// One pack-1 purchase stays below the first tier; the second one passes it.
			Pay(1);
			Assert.False(collect());
			Pay(1);
			Assert.True(collect());
			OpenPanel();
			World.Tap(Tiers + "btns[0]");
			Engine.Wait(0.5f);
			TakeMessage();
			World.Tap("ActivityPanel/closeBtn");
			// Once the tier is claimed, nothing is left to collect and the badge goes.
			Assert.False(collect());

			// Exactly the plan's price. Buying it leaves today's day unclaimed, which brings the
			// badge back.
			Database.Instance().player.fish = 200;
			OpenPanel();
			World.Tap("ActivityPanel/activityBtns[1]");
			World.Tap(PlanPage + "btn");
			Engine.Wait(0.5f);
			TakeMessage();
			World.Tap("ActivityPanel/closeBtn");
			Assert.True(collect());
		}

		[Fact]
		public void GenerateActivityInfoLogsTheFourSampleTiers()
		{
			World.New();
			World.Load("GenerateActivityInfo");
			// The GenerateActivityInfo scene logs its sample tiers as JSON while it loads. Four
			// lines mention addupPayment_0; the first holds a single tier and the fourth holds all
			// four.
			var logs = Engine.Log.Where(l => l.Contains("addupPayment_0")).ToList();
			Assert.Equal(4, logs.Count);
			var last = (Hashtable)UniParseJSON.JSONHelper.JsonDecode(logs[3]);
			Assert.Equal(4, last.Count);
			var tier = (Hashtable)last["addupPayment_04"];
			// addupPayment_04 asks for a pay of 2 and gives one ITEM_0 and two ITEM_2.
			Assert.Equal(new object[] { 2, "ITEM_0", 1, "ITEM_2", 2 }, new[] { "pay", "item_01", "num_01", "item_02", "num_02" }.Select(k => tier[k]));
			Assert.Single((Hashtable)UniParseJSON.JSONHelper.JsonDecode(logs[0]));
		}
	}
}
