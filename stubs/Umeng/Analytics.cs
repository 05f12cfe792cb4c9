// Stand-in for the Umeng analytics SDK (Umeng.Analytics and Umeng.GA): every call is recorded in
// Calls with its arguments and printed; nothing leaves the machine.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Umeng
{
	public class Analytics
	{
		/// <summary>Each call as Method(arg, ...), dictionaries written as JSON.</summary>
		public static readonly List<string> Calls = new List<string>();

		protected static void Record(string method, params object[] args)
		{
			// Strings go in bare and every other argument as JSON, so Event("win", attributes
			// holding level 3, 5) is recorded as Event(win, {"level":"3"}, 5); Pay and Bonus pass
			// their source as its enum name.
			var call = method + "(" + string.Join(", ", args.Select(a => a is string s ? s : JsonConvert.SerializeObject(a))) + ")";
			Calls.Add(call);
			UnityEngine.Debug.Log("Umeng " + call);
		}

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			Record("StartWithAppKeyAndChannelId", appKey, channelId);
		}

		public static void UpdateOnlineConfig()
		{
			Record("UpdateOnlineConfig");
		}

		public static void Event(string eventId)
		{
			Record("Event", eventId);
		}

		public static void Event(string eventId, Dictionary<string, string> attributes)
		{
			Record("Event", eventId, attributes);
		}

		public static void Event(string eventId, Dictionary<string, string> attributes, int value)
		{
			Record("Event", eventId, attributes, value);
		}
	}

	public class GA : Analytics
	{
		public enum PaySource { AppStore = 1, Source5 = 5, Source6 = 6, Source7 = 7 }

		public enum BonusSource { Source1 = 1, Source2 = 2 }

		public static void SetUserLevel(string level)
		{
			Record("SetUserLevel", level);
		}

		public static void StartLevel(string level)
		{
			Record("StartLevel", level);
		}

		public static void FinishLevel(string level)
		{
			Record("FinishLevel", level);
		}

		public static void FailLevel(string level)
		{
			Record("FailLevel", level);
		}

		public static void Buy(string item, int amount, double price)
		{
			Record("Buy", item, amount, price);
		}

		public static void Use(string item, int amount, double price)
		{
			Record("Use", item, amount, price);
		}

		public static void Pay(double cash, PaySource source, double coin)
		{
			Record("Pay", cash, source.ToString(), coin);
		}

		public static void Pay(double cash, PaySource source, string item, int amount, double price)
		{
			Record("Pay", cash, source.ToString(), item, amount, price);
		}

		public static void Bonus(double coin, BonusSource source)
		{
			Record("Bonus", coin, source.ToString());
		}
	}
}
