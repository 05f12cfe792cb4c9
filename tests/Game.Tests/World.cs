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

		/// <summary>From the title menu to the ready menu, the player having done every tutorial (set
		/// through Database and its Save).</summary>
		public static void ToReadyMenuTutorialsDone()
		{
			var db = Database.Instance();
			for(int i = 0; i < db.tutorials.Length; i++) db.tutorials[i] = 0;
			db.Save();
			Tap("titleMenu/readyMenuBtn");
			Engine.Wait(1);
		}
	}
}
