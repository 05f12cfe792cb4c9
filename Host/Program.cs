using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The start: plays the game as Unity's player would. It loads the first scene (Loading, or the
	/// one named on the command line) and reads commands from standard input.
	/// </summary>
	public static class Program
	{
		const string Usage = "commands: tap PATH | drag PATH DX DY | send PATH METHOD [ARG] | back | wait SECONDS | look [PATH] | get PATH COMPONENT.MEMBER[.MEMBER] | pause | resume | network on|off | quit";

		public static int Main(string[] args)
		{
			Scenes.RegisterAll();
			Server.SeedActivities();
			// The PELTARO package's folder, where AnalyticsManager saves its default config.
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Engine.DataPath, "PELTARO_Support", "Resources"));
			Engine.LoadScene(args.Length > 0 ? args[0] : "Loading");
			Engine.Step();
			string line;
			while((line = Console.ReadLine()) != null)
			{
				var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if(words.Length == 0) continue;
				if(!Run(words)) return 0;
			}
			Engine.Quit();
			return 0;
		}

		/// <summary>What send reaches: the calls into the scene from outside the game's code (the
		/// GATest scene's buttons, the in-play simulation these scripts lack) and the screens and
		/// purchase requests no game code opens. No billing callback and nothing that hands over
		/// goods is among them.</summary>
		static readonly string[] Entries =
		{
			"GATest.GALog", "GATest.AutoLog", "GATest.GATransactionLog", "GATest.GAExceptionLog", "GATest.StartSession", "GATest.EndSession",
			"GameManager.LevelFinish", "GameManager.GameOver", "GameManager.QuitGame", "GameManager.DailyLevelFinish",
			"GameManager.GamePauseWithoutMenu", "CountDownMenu.ShowMenu", "PlayerController.PowerUp", "ChestManager.AddChest",
			"RepairBullet.Reset", "RepairBullet.OnTriggerEnter", "DoorLight.SetProgress", "DoorLight.LightOff",
			"FlashBar.Flash", "FlashBar.PingPongFlash", "FlashBar.Stop", "EnemyDetailPanel.ShowDetail",
			"ShipsMenu.ShowMenu", "LevelDetailPanel.ShowPlayMenu", "LevelDetailPanel.ShowLockMenu",
			"ShipUpgradeMenu.ShowMenuWithShipID", "ShipUpgradeMenu.ShowMenuWithItemID",
			"ShopManager.BuyShip", "ShopManager.BuyItem", "ShopManager.UpgradeCatToMax",
		};

		static bool Run(string[] w)
		{
			switch(w[0])
			{
				case "tap" when w.Length == 2:
					if(!Engine.Tap(w[1])) Console.WriteLine("cannot tap " + w[1]);
					Engine.Step();
					break;
				case "send" when w.Length >= 3:
					if(Engine.Find(w[1])?.GetComponents<Component>().Any(c => Entries.Contains(c.GetType().Name + "." + w[2])) != true)
					{
						Console.WriteLine("cannot send " + w[2] + " to " + w[1] + ": send reaches only the entry points the README lists");
						break;
					}
					Engine.Send(w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null);
					Engine.Step();
					break;
				case "drag" when w.Length == 4:
					Engine.Drag(w[1], float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture));
					break;
				case "back":
					Engine.Back();
					Engine.Step();
					break;
				case "wait" when w.Length == 2:
					Engine.Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
					break;
				case "get" when w.Length == 3:
					Console.WriteLine(w[2] + " = " + Get(w[1], w[2]));
					break;
				case "look":
					Look(w.Length > 1 ? w[1] : null);
					break;
				case "network" when w.Length == 2:
					Engine.Reachability = w[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
					break;
				case "pause":
					Engine.ApplicationPause(true);
					Engine.Step();
					break;
				case "resume":
					Engine.ApplicationPause(false);
					Engine.Step();
					break;
				case "quit":
					Engine.Quit();
					return false;
				default:
					Console.WriteLine(Usage);
					break;
			}
			return true;
		}

		/// <summary>The screen: the active objects under the path that show a text or can be tapped,
		/// each with its path and texts.</summary>
		static void Look(string path)
		{
			var roots = path == null ? Engine.Roots() : new[] { Engine.Find(path) }.Where(g => g != null);
			foreach(var go in roots) Look(go);
		}

		static void Look(GameObject go)
		{
			if(!go.activeInHierarchy) return;
			var texts = Texts(go);
			bool button = go.GetComponents<Component>().Any(c => c.GetType().GetField("releaseFunc") != null);
			if(texts.Length > 0 || button)
				Console.WriteLine(Engine.PathOf(go) + (button ? " [button]" : "") + (texts.Length > 0 ? ": " + string.Join(" | ", texts) : ""));
			for(int i = 0; i < go.transform.childCount; i++) Look(go.transform.GetChild(i).gameObject);
		}

		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>A value on the screen that no text shows (a colour, a scale, the ship's HP): a
		/// component of the object by its class name, then its fields or properties by name.</summary>
		static object Get(string path, string members)
		{
			var names = members.Split('.');
			object o = Engine.Find(path)?.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == names[0]);
			foreach(var n in names.Skip(1))
			{
				var t = o?.GetType();
				o = t?.GetField(n, Any)?.GetValue(o) ?? t?.GetProperty(n, Any)?.GetValue(o);
			}
			return o is System.Collections.IEnumerable list && !(o is string) ? string.Join(", ", list.Cast<object>()) : o ?? "none";
		}

		/// <summary>The text shown by the object's components, such as a sprite font's.</summary>
		public static string[] Texts(GameObject go)
		{
			return go.GetComponents<Component>().Select(c => (c.GetType().GetField("text")?.GetValue(c) ?? c.GetType().GetProperty("text")?.GetValue(c)) as string)
				.Where(t => !string.IsNullOrEmpty(t)).ToArray();
		}
	}
}
