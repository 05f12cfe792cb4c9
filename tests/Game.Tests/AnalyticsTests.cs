/*
 * Loads the GATest scene, triggers its actions by message, and checks what reaches the local
 * server's PELTARO_Logger and PELTARO_LoggerTransaction collections, the engine log, PlayerPrefs
 * and the recorded Umeng calls. A record's content field is itself a JSON string holding eventName
 * and parameters, and each parameter key carries its type in brackets. Every test starts from
 * World.New, and the config and cache tests use World.Restart to see what a new run picks up. The
 * last tests call Stats.Analytics directly to check how arguments reach Umeng, how often ads show
 * and how a value is bucketed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The PELTARO test scene, its uploads and Stats.Analytics.</summary>
	public class AnalyticsTests
	{
		static List<Dictionary<string, object>> Records(string className)
		{
			return ParseServer.Collection(className);
		}

		static JObject Content(Dictionary<string, object> record)
		{
			// content is stored as text, so it is parsed again to reach eventName and parameters.
			return JObject.Parse((string)record["content"]);
		}

		static string[] EventNames()
		{
			return Records("PELTARO_Logger").Select(r => (string)Content(r)["eventName"]).ToArray();
		}

		[Fact]
		public void GALogUploadsTheTestEventWithTheUserData()
		{
			World.New();
			World.Load("GATest");
			Engine.Send("GATest", "GALog", null);
			Engine.Wait(1);
			var record = Records("PELTARO_Logger").Last();
			Assert.Equal("{\"eventName\":\"TestEvent\",\"parameters\":{\"StringTest[string]\":\"This is a string\",\"IntTest[int]\":10,\"DoubleTest[double]\":100.0}}", record["content"]);
			Assert.Equal(Engine.DeviceId, record["userId"]);
			Assert.Equal("1.0.0", record["version"]);
			Assert.Equal(Engine.DeviceModel, record["deviceType"]);
			// fps is compared with 30 to one decimal place.
			Assert.Equal(30.0, System.Convert.ToDouble(record["fps"]), 1);
			// The timestamp is UTC in ISO form with milliseconds and a Z suffix.
			Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\.\d{3}Z$", (string)record["timeStamp"]);
			// The log line names the objectId the server gave the new record.
			Assert.Contains("New log: " + record["objectId"] + " added!", Engine.Log);
			World.NoErrors();
		}

		[Fact]
		public void AutoLogSendsAnEventEveryTwoSecondsUntilPressedAgain()
		{
			World.New();
			World.Load("GATest");
			Engine.Send("GATest", "AutoLog", null);
			// Nothing is sent before two seconds. By 4.1 seconds two events have gone, at 2 and 4,
			// and pressing AutoLog again stops them, so five more seconds add none.
			Engine.Wait(1.9f);
			Assert.DoesNotContain("TestEvent", EventNames());
			Engine.Wait(2.2f);
			Assert.Equal(2, EventNames().Count(n => n == "TestEvent"));
			Engine.Send("GATest", "AutoLog", null);
			Engine.Wait(5);
			Assert.Equal(2, EventNames().Count(n => n == "TestEvent"));
		}

		[Fact]
		public void TransactionLogGoesToItsOwnClassWithThePaygrid()
		{
			World.New();
			World.Load("GATest");
			Engine.Send("GATest", "GATransactionLog", null);
			Engine.Wait(1);
			var record = Records("PELTARO_LoggerTransaction").Single();
			// The transaction record carries paygrid 5 as its own field, outside content.
			Assert.Equal(5.0, System.Convert.ToDouble(record["paygrid"]));
			var content = Content(record);
			Assert.Equal("PELTAROLoggerTransaction", (string)content["eventName"]);
			Assert.Equal("transIDTest", (string)content["parameters"]["transID[string]"]);
			Assert.Equal(20.5, (double)content["parameters"]["shipping[double]"]);
			Assert.Equal("currencyCodeTest", (string)content["parameters"]["currencyCode[string]"]);
		}

		[Fact]
		public void ExceptionLogCarriesTheDescriptionAndFatalFlag()
		{
			World.New();
			World.Load("GATest");
			Engine.Send("GATest", "GAExceptionLog", null);
			Engine.Wait(1);
			var content = Content(Records("PELTARO_Logger").Last());
			Assert.Equal("PELTAROLoggerException", (string)content["eventName"]);
			Assert.Equal("ExceptionTest", (string)content["parameters"]["exceptionDescription[string]"]);
			// isFatal is sent as the string False, not as a boolean.
			Assert.Equal("False", (string)content["parameters"]["isFatal[string]"]);
		}

		[Fact]
		public void SessionsStartAndEndWithoutError()
		{
			World.New();
			World.Load("GATest");
			Engine.Send("GATest", "StartSession", null);
			Engine.Send("GATest", "EndSession", null);
			Engine.Step();
			World.NoErrors();
		}

		[Fact]
		public void DefaultConfigIsSavedThenLoadedAndAnInactiveSdkGetsNoCalls()
		{
			World.New();
			World.Load("GATest");
			var file = Path.Combine(Engine.DataPath, "PELTARO_Support", "Resources", "GAConfig.txt");
			var saved = JObject.Parse(File.ReadAllText(file));
			// The first load writes the default config with three SDK entries under $values and
			// logs no load message.
			Assert.Equal(new[] { "LoggerCISGA", "FlurryCISGA", "GoogleCISGA" }, saved["$values"].Select(v => (string)v["Name"]));
			Assert.DoesNotContain(Engine.Log, l => l.Contains("Load GAConfig file complete"));

			// With the first entry, LoggerCISGA, turned off and the game restarted, the file is
			// loaded, and GALog then adds no PELTARO_Logger record.
			saved["$values"][0]["IsActive"] = false;
			File.WriteAllText(file, saved.ToString());
			World.Restart();
			World.Load("GATest");
			Assert.Contains(Engine.Log, l => l.Contains("Load GAConfig file complete"));
			int uploaded = Records("PELTARO_Logger").Count;
			Engine.Send("GATest", "GALog", null);
			Engine.Wait(1);
			Assert.Equal(uploaded, Records("PELTARO_Logger").Count);
			World.NoErrors();
		}

		[Fact]
		public void RecordsNotYetUploadedAreCachedAndSentAfterARestart()
		{
			World.New();
			World.Load("GATest");
			Engine.Wait(1);
			for(int i = 0; i < 3; i++) Engine.Send("GATest", "GALog", null);
			// Two frames after three sends, two records are still waiting in PELTARO_Logger_Cache
			// as a $values list.
			Engine.Step(2);
			var cached = JToken.Parse(PlayerPrefs.GetString("PELTARO_Logger_Cache"));
			Assert.Equal(2, cached["$values"].Count());

			World.Restart();
			World.Load("GATest");
			Engine.Wait(1);
			// After the restart the cached events are uploaded, at least three TestEvents in all,
			// and the cache key is deleted.
			Assert.True(EventNames().Count(n => n == "TestEvent") >= 3);
			Assert.False(PlayerPrefs.HasKey("PELTARO_Logger_Cache"));
		}

		[Fact]
		public void BothCacheShapesAreReadBack()
		{
			World.New();
			const string entry = "{\"$type\":\"PELTARO.PELTARO_Logger, Game\",\"content\":\"CACHED\",\"userId\":\"u\",\"version\":\"v\",\"deviceType\":\"d\",\"fps\":1.0,\"timeStamp\":\"2026-01-02T03:04:05Z\"}";
			// The same record is cached first as a bare JSON array and then as an object with
			// $type and $values; both shapes must be read back and sent.
			PlayerPrefs.SetString("PELTARO_Logger_Cache", "[" + entry + "]");
			World.Load("GATest");
			Engine.Wait(1);
			PlayerPrefs.SetString("PELTARO_Logger_Cache", "{\"$type\":\"System.Collections.Generic.List`1[[PELTARO.PELTARO_LoggerBase, Game]], System.Private.CoreLib\",\"$values\":[" + entry + "]}");
			World.Restart();
			World.Load("GATest");
			Engine.Wait(1);
			Assert.Equal(2, Records("PELTARO_Logger").Count(r => (string)r["content"] == "CACHED"));
		}

		[Fact]
		public void AnalyticsStartsUmengTheSessionAndBilling()
		{
			World.New();
			// A baseline, so the assertion below sees exactly one more billing init after the
			// load.
			int inits = PaySDK.InitCount;
			World.Load("GATest");
			Assert.Equal("StartWithAppKeyAndChannelId(YOUR_UMENG_APP_KEY, cmsms)", Umeng.Analytics.Calls[0]);
			Assert.Contains("Event(GameLoaded)", Umeng.Analytics.Calls);
			Assert.Equal(inits + 1, PaySDK.InitCount);
			Engine.Wait(1);
			var loaded = Records("PELTARO_Logger").Single();
			Assert.Equal(Engine.DeviceId, loaded["userId"]);
			Assert.Equal("1.0.0", loaded["version"]);

			// Pausing, resuming and quitting each leave their own log line.
			Engine.ApplicationPause(true);
			Engine.ApplicationPause(false);
			Engine.Quit();
			Assert.Contains("**** ANALYTICS : OnApplicationPause() : PAUSED = True", Engine.Log);
			Assert.Contains("**** ANALYTICS : OnApplicationPause() : PAUSED = False", Engine.Log);
			World.NoErrors();
		}

		[Fact]
		public void EventsReachUmengAndPeltaro()
		{
			World.New();
			World.Load("GATest");
			Stats.Analytics.LogEvent("Plain");
			Stats.Analytics.LogEvent("WithDict", new Dictionary<string, object> { { "a", 1 } });
			Stats.Analytics.LogEvent("Pairs", "k", "v", "n", 2);
			// An odd number of pair arguments sends no event at all.
			Stats.Analytics.LogEvent("Odd", "k", "v", "n");
			// The value 4.99 appears as 4 in the call, and dictionary values are sent as strings,
			// such as "1" and "2".
			Stats.Analytics.LogEventCount("Counted", 4.99f, "k", "v");
			Stats.Analytics.StartLevel("1-1");
			Stats.Analytics.FinishLevel("1-1");
			Stats.Analytics.FailLevel("1-2");
			Stats.Analytics.BuyItem("ITEM_0", 2, 3);
			Stats.Analytics.UseItem("ITEM_0", 1, 3);
			// iap with source 0 appears as Source7, and Bonus with source 0 appears as Source2.
			Stats.Analytics.iap(6, 0, 60);
			Stats.Analytics.Bonus(10, 0);
			Stats.Analytics.SetUserLevel("5");
			// A purchase success is reported as a SpendMoney event with the item name and a value
			// of 6.
			Stats.Analytics.LogPurchaseSuccess("Fish", 6f, "CNY");
			var calls = Umeng.Analytics.Calls;
			Assert.Contains("Event(Plain)", calls);
			Assert.Contains("Event(WithDict, {\"a\":\"1\"})", calls);
			Assert.Contains("Event(Pairs, {\"k\":\"v\",\"n\":\"2\"})", calls);
			Assert.DoesNotContain(calls, c => c.Contains("Odd"));
			Assert.Contains("Event(Counted, {\"k\":\"v\"}, 4)", calls);
			Assert.Contains("StartLevel(1-1)", calls);
			Assert.Contains("Event(StartLevel, {\"LevelName\":\"1-1\"}, 1)", calls);
			Assert.Contains("Event(FinishLevel, {\"LevelName\":\"1-1\"}, 1)", calls);
			Assert.Contains("FailLevel(1-2)", calls);
			Assert.Contains("Buy(ITEM_0, 2, 3.0)", calls);
			Assert.Contains("Use(ITEM_0, 1, 3.0)", calls);
			Assert.Contains("Pay(6.0, Source7, 60.0)", calls);
			Assert.Contains("Bonus(10.0, Source2)", calls);
			Assert.Contains("SetUserLevel(5)", calls);
			Assert.Contains("Event(SpendMoney, {\"Item\":\"Fish\"}, 6)", calls);
			Engine.Wait(1);
			Assert.Contains("Plain", EventNames());
		}

		[Fact]
		public void AdsShowOnEveryRateThCallSkippingTheFirst()
		{
			World.New();
			// Before the scene loads, ShowAds gives false, even with adsOn.
			Assert.False(Stats.Analytics.ShowAds(Stats.ECBLocation.advertisement));
			Stats.Analytics.adsOn = true;
			Assert.False(Stats.Analytics.ShowAds(Stats.ECBLocation.advertisement));
			World.Load("GATest");
			Stats.Analytics.adsOn = true;
			var shown = Enumerable.Range(0, 7).Select(i => Stats.Analytics.ShowAds(Stats.ECBLocation.advertisement));
			// With adsOn after the load, only the fourth and seventh calls give true.
			Assert.Equal(new[] { false, false, false, true, false, false, true }, shown.ToArray());
			Stats.Analytics.adsOn = false;
			Assert.False(Stats.Analytics.ShowAds(Stats.ECBLocation.advertisement));
		}

		[Fact]
		public void DataRangeFloorsIntoItsBucket()
		{
			// 37 in buckets of 10 floors to 30~40, and 99.9 in buckets of 100 gives 0~100.
			Assert.Equal("30~40", Stats.Analytics.GetDataRange(37, 10));
			Assert.Equal("0~100", Stats.Analytics.GetDataRange(99.9, 100));
		}
	}
}
