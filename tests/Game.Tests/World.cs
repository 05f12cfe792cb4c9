using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// A fresh game world for one test: temp data and save folders (the data folder holds a copy of
	/// the game's Resources), a clean engine with the host's scenes, and the stand-ins' records
	/// cleared.
	/// </summary>
	public static class World
	{
		public static void New()
		{
			var root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Engine.DataPath = Path.Combine(root, "Assets");
			Engine.PersistentDataPath = Path.Combine(root, "save");
			Directory.CreateDirectory(Path.Combine(Engine.DataPath, "PELTARO_Support", "Resources"));
			var resources = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
			if(Directory.Exists(resources))
			{
				foreach(var file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
				{
					var target = Path.Combine(Engine.DataPath, "Resources", Path.GetRelativePath(resources, file));
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					File.Copy(file, target);
				}
			}
			Engine.Echo = false;
			Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			SmsBillingAndroid.MobileType = 3;
			PaySDKManager.Pays = false;
			HTTP.Request.LocalHost = null;
			Restart();
		}

		/// <summary>The app is closed and started again: every object goes, saved files stay.</summary>
		public static void Restart()
		{
			Engine.Reset();
			Host.Scenes.RegisterAll();
			Umeng.Analytics.Calls.Clear();
			Stats.Analytics.adsOn = false;
		}

		public static void Load(string scene)
		{
			Engine.LoadScene(scene);
			Engine.Step();
		}

		/// <summary>The game as the host starts it: the loading screen, then the title menu.</summary>
		public static void StartGame()
		{
			New();
			Load("Loading");
			Engine.Wait(4);
		}

		public static void Tap(string path)
		{
			Assert.True(Engine.Tap(path), "cannot tap " + path);
			Engine.Step();
		}

		public static bool Shown(string path)
		{
			var go = Engine.Find(path);
			return go != null && go.activeInHierarchy;
		}

		public static string Text(string path)
		{
			return Get<exSpriteFont>(path).text;
		}

		public static T Get<T>(string path) where T : Component
		{
			return Engine.Find(path).GetComponent<T>();
		}

		public static void NoErrors()
		{
			Assert.Empty(Engine.Errors);
		}
	}

	/// <summary>What the game's tests share: one starter, the message box and restarts.</summary>
	public abstract class PlayerTest
	{
		/// <summary>The game started on that carrier (after the arrange step, such as seeding the
		/// server) for a player who has done every tutorial and cleared the first story levels, with
		/// today's login reward got unless loginDue (then it was got yesterday), plus the setup, saved;
		/// then the title menu's start button.</summary>
		protected static Database AtReadyMenu(int carrier = 3, Action<Database> setup = null, int cleared = 0, bool loginDue = false, Action arrange = null)
		{
			World.New();
			SmsBillingAndroid.MobileType = carrier;
			arrange?.Invoke();
			World.Load("Loading");
			Engine.Wait(4);
			var db = Database.Instance();
			Array.Clear(db.tutorials);
			foreach(var level in EnemyManager.Instance().levels.Where(l => l.mode == GameMode.Story).Take(cleared))
				level.missionList[0].SetClear(true);
			DailyRewardManager.Instance().lastRewardDate = DateTime.Now.Date.AddDays(loginDue ? -1 : 0);
			setup?.Invoke(db);
			db.Save();
			World.Tap("titleMenu/readyMenuBtn");
			return db;
		}

		protected static string Message => World.Shown("MessageManager/box") ? World.Text("MessageManager/box/message") : null;

		protected static void Answer(string button)
		{
			World.Tap("MessageManager/box/" + button);
		}

		protected static int Bag(string itemID)
		{
			return Database.Instance().GetItemData(itemID).item.num;
		}

		/// <summary>The app closed and started again, at the title menu.</summary>
		protected static void Reopen()
		{
			World.Restart();
			World.Load("Loading");
			Engine.Wait(4);
		}
	}
}
