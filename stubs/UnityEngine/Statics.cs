// Stand-in for the Unity engine: Time, Application, Debug, PlayerPrefs, Resources, Input, Screen
// and SystemInfo. Paths, reachability and the device come from Engine's settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum KeyCode { None = 0, Escape = 27 }

	[AttributeUsage(AttributeTargets.All)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.All)]
	public sealed class SerializeField : Attribute { }

	public static class Time
	{
		internal static float timeScaleField = 1;

		/// <summary>The frame step times timeScale.</summary>
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }

		public static float timeScale
		{
			get { return timeScaleField; }
			set { timeScaleField = value; }
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		public static string dataPath { get { return Engine.DataPath; } }
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
		public static NetworkReachability internetReachability { get { return Engine.Reachability; } }

		public static void RegisterLogCallback(LogCallback handler)
		{
			logCallback = handler;
		}

		/// <summary>The scene is replaced at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(new AsyncOperation { level = name });
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Engine.RequestLoad(new AsyncOperation { level = name });
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return Engine.RequestLoad(new AsyncOperation { level = name, additive = true });
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Print(message, LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Engine.Print(message, LogType.Warning);
		}

		public static void LogError(object message)
		{
			Engine.Print(message, LogType.Error);
		}

		public static void LogException(Exception exception)
		{
			Engine.Print(exception, LogType.Exception);
		}
	}

	/// <summary>Kept in PlayerPrefs.json under persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static Store store;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json"); } }

		static Store Data
		{
			get
			{
				if(store == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
				}
				return store;
			}
		}

		public static bool HasKey(string key)
		{
			return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			return Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		/// <summary>
		/// Every set or delete writes the file at once in this stub, whereas Unity keeps changes in
		/// memory until Save is called or the application quits.
		/// </summary>
		public static void SetString(string key, string value)
		{
			DeleteKey(key);
			Data.strings[key] = value;
			Save();
		}

		public static void SetInt(string key, int value)
		{
			DeleteKey(key);
			Data.ints[key] = value;
			Save();
		}

		public static void DeleteKey(string key)
		{
			Data.ints.Remove(key);
			Data.strings.Remove(key);
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Engine.PersistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
		}
	}

	public static class Resources
	{
		/// <summary>Reads path.* from any folder named Resources under Application.dataPath; null
		/// when there is none.</summary>
		public static T Load<T>(string path) where T : Object
		{
			// Any type but TextAsset gives null in this stub, unlike Unity, which loads every
			// asset type.
			if(typeof(T) != typeof(TextAsset) || !Directory.Exists(Application.dataPath)) return null;
			foreach(var dir in Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories).OrderBy(d => d))
			{
				var full = Path.Combine(dir, path);
				var folder = Path.GetDirectoryName(full);
				if(!Directory.Exists(folder)) continue;
				var file = Directory.GetFiles(folder, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
				if(file != null)
				{
					var asset = new TextAsset { text = File.ReadAllText(file) };
					asset.name = Path.GetFileNameWithoutExtension(file);
					return asset as T;
				}
			}
			return null;
		}

		/// <summary>
		/// The empty body frees nothing, unlike Unity, which unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Comes back already done with progress 1, unlike Unity, where the unload runs over
			// later frames.
			return new AsyncOperation { isDone = true, progress = 1 };
		}
	}

	/// <summary>A tap presses and releases the mouse button on its frame; a drag holds it while the
	/// pointer moves; the back key is Escape.</summary>
	public static class Input
	{
		internal static bool mouseDown;
		internal static bool mouseHeld;
		internal static bool mouseUp;
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		/// <summary>The pointer, in screen pixels.</summary>
		public static Vector3 mousePosition { get; internal set; }

		/// <summary>
		/// Only button 0 can report a press in this stub, unlike Unity, which also reports the
		/// right and middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseDown;
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseHeld;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && mouseUp;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return Engine.DeviceModel; } }
		public static string deviceUniqueIdentifier { get { return Engine.DeviceId; } }
		public static string operatingSystem { get { return Engine.OperatingSystem; } }
	}
}
