// Stand-in for the Unity engine: the small driver that is not Unity API. The host and the tests
// use it to register scene builders, load a scene, step frames, tap or drag an object by path,
// press the back key and send application events. It also holds the settings the engine reads
// (paths, reachability, device) and keeps what the game logs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static string DataPath = Path.GetFullPath("Assets");
		public static string PersistentDataPath = Path.GetFullPath(".player");
		public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string DeviceModel = "Host";
		public static string DeviceId = "device-" + Environment.MachineName;
		public static string OperatingSystem = "Android OS 4.4";
		/// <summary>Seconds of one frame.</summary>
		public static float FrameStep = 1f / 30f;
		/// <summary>Print what the game logs to the console.</summary>
		public static bool Echo = true;

		/// <summary>Every line the game logged, and the errors and exceptions among them.</summary>
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> Errors = new List<string>();

		public static int frameCount { get; private set; }

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<GameObject> built = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static bool building;
		static bool printing;

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		/// <summary>Destroys every object and clears time, input, the log and the pending work.</summary>
		public static void Reset()
		{
			foreach(var go in objects.ToList()) DestroyNow(go);
			objects.Clear();
			pendingDestroy.Clear();
			loads.Clear();
			invokes.Clear();
			Log.Clear();
			Errors.Clear();
			Application.logCallback = null;
			Time.time = 0;
			Time.realtimeSinceStartup = 0;
			Time.deltaTime = 0;
			Time.timeScale = 1;
			Input.mouseDown = Input.mouseHeld = Input.mouseUp = false;
			Input.mousePosition = Vector3.zero;
			Input.keysDown.Clear();
			frameCount = 0;
		}

		/// <summary>Loads a scene now: the old one's objects go (but those kept on load), all the
		/// new objects are made and their fields set, then they wake.</summary>
		public static void LoadScene(string name, bool additive = false)
		{
			if(!scenes.TryGetValue(name, out var build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if(!additive)
			{
				foreach(var go in objects.ToList())
				{
					if(go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
				}
			}
			built.Clear();
			building = true;
			try { build(); }
			finally { building = false; }
			foreach(var go in built.ToList())
			{
				if(go.transform.parent == null) WakeTree(go);
			}
		}

		public static void Step(int frames = 1)
		{
			for(int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Runs frames for that many seconds of real time.</summary>
		public static void Wait(float seconds)
		{
			Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4)));
		}

		static void Frame()
		{
			frameCount++;
			// deltaTime is always FrameStep times timeScale, and realtimeSinceStartup grows by
			// FrameStep however much time really passed, where Unity measures elapsed time; at
			// timeScale 0 a frame moves realtime on but not Time.time.
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += FrameStep;
			var live = Behaviours().Where(b => b.enabled && b.awoken).ToList();
			foreach(var b in live)
			{
				if(!b.started && Live(b))
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach(var b in live)
			{
				if(Live(b)) Call(b, "Update");
			}
			foreach(var b in Behaviours().ToList())
			{
				foreach(var co in b.coroutines.ToList())
				{
					if(!co.done && co.Ready() && b.gameObject.activeInHierarchy) Run(b, co.Resume);
				}
				b.coroutines.RemoveAll(c => c.done);
			}
			foreach(var inv in invokes.Where(v => v.due <= Time.time).ToList())
			{
				invokes.Remove(inv);
				if(inv.target != null) Call(inv.target, inv.method);
			}
			foreach(var ao in loads.ToList())
			{
				// Progress rises by a fixed 0.3 a frame and stops at 0.9, unlike Unity's, which
				// follows the real load: with activation allowed, the third frame after the
				// request loads the scene and sets isDone.
				ao.progress = Math.Min(0.9f, ao.progress + 0.3f);
				if(ao.progress >= 0.9f && ao.allowSceneActivation)
				{
					loads.Remove(ao);
					LoadScene(ao.level, ao.additive);
					ao.progress = 1;
					ao.isDone = true;
				}
			}
			FlushDestroy();
			Input.mouseDown = Input.mouseUp = false;
			Input.keysDown.Clear();
		}

		/// <summary>The object at a path of names joined by '/', whose first name is a root's.</summary>
		public static GameObject Find(string path)
		{
			var names = path.Split('/');
			var go = objects.Where(g => g.transform.parent == null && g.name == names[0])
				.OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
			for(int i = 1; go != null && i < names.Length; i++)
			{
				go = go.transform.Find(names[i])?.gameObject;
			}
			return go;
		}

		public static string PathOf(GameObject go)
		{
			var parent = go.transform.parent;
			return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
		}

		public static IEnumerable<GameObject> Roots()
		{
			return objects.Where(g => g.transform.parent == null).ToList();
		}

		/// <summary>A touch pressed and released on the object: false when it is not on screen or
		/// its collider is off.</summary>
		public static bool Tap(string path)
		{
			var go = Touchable(path);
			if(go == null) return false;
			// Press and release happen in one call with no frame between, and OnMouseUpAsButton
			// follows OnMouseDown at once; OnMouseUp is not sent, though Unity sends it on each
			// release.
			Input.mouseDown = Input.mouseUp = true;
			foreach(var mb in go.components.OfType<MonoBehaviour>().Where(m => m.enabled).ToList())
			{
				Call(mb, "OnMouseDown");
				Call(mb, "OnMouseUpAsButton");
			}
			return true;
		}

		/// <summary>A touch pressed on the object, moved by (dx, dy) pixels over a few frames and
		/// released (no tap); false when it is not on screen or its collider is off.</summary>
		public static bool Drag(string path, float dx, float dy)
		{
			const int steps = 5;
			var go = Touchable(path);
			if(go == null) return false;
			Input.mouseDown = Input.mouseHeld = true;
			foreach(var mb in go.components.OfType<MonoBehaviour>().Where(m => m.enabled).ToList()) Call(mb, "OnMouseDown");
			// OnMouseDrag is never sent here, while Unity sends it each frame the press is held on
			// the object.
			for(int i = 0; i < steps; i++)
			{
				Frame();
				Input.mousePosition += new Vector3(dx / steps, dy / steps, 0);
			}
			Frame();
			Input.mouseHeld = false;
			Input.mouseUp = true;
			foreach(var mb in go.components.OfType<MonoBehaviour>().Where(m => m.enabled).ToList()) Call(mb, "OnMouseUp");
			Frame();
			return true;
		}

		static GameObject Touchable(string path)
		{
			var go = Find(path);
			if(go == null || !go.activeInHierarchy)
			{
				Debug.LogWarning("Nothing to touch at " + path);
				return null;
			}
			var col = go.GetComponent<Collider>();
			// An object with no Collider can still be touched, while Unity sends mouse messages
			// only to objects with a collider.
			return col != null && !col.enabled ? null : go;
		}

		/// <summary>The device back key, pressed for the next frame.</summary>
		public static void Back()
		{
			Input.keysDown.Add(KeyCode.Escape);
		}

		public static void ApplicationPause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
		}

		public static void Quit()
		{
			Broadcast("OnApplicationQuit");
		}

		/// <summary>SendMessage from outside, the text argument converted to the receiver's
		/// parameter type (for an object or component type, the object at that path).</summary>
		public static bool Send(string path, string method, string arg)
		{
			var go = Find(path);
			if(go == null)
			{
				Debug.LogWarning("No object at " + path);
				return false;
			}
			if(arg == null)
			{
				go.SendMessage(method);
				return true;
			}
			var m = go.components.Select(c => FindMethod(c.GetType(), method, 1)).FirstOrDefault(x => x != null);
			var type = m == null ? typeof(string) : m.GetParameters()[0].ParameterType;
			object value = type.IsEnum ? Enum.Parse(type, arg)
				: typeof(Object).IsAssignableFrom(type) ? (type == typeof(GameObject) ? Find(arg) : (object)Find(arg)?.GetComponent(type))
				: Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
			go.SendMessage(method, value);
			return true;
		}

		static void Broadcast(string message, params object[] args)
		{
			foreach(var b in Behaviours().Where(b => b.gameObject.activeInHierarchy && b.awoken).ToList())
			{
				Call(b, message, args);
			}
		}

		internal static IEnumerable<GameObject> AllObjects()
		{
			return objects.Where(g => !g.destroyed).ToList();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed);
		}

		static bool Live(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if(building) built.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			if(!building && c.gameObject.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c)
		{
			if(!(c is MonoBehaviour mb) || mb.destroyed) return;
			if(!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if(mb.enabled && !mb.enableSent && mb.gameObject.activeInHierarchy)
			{
				mb.enableSent = true;
				Call(mb, "OnEnable");
			}
		}

		static void WakeTree(GameObject go)
		{
			if(!go.activeInHierarchy) return;
			foreach(var c in go.components.ToList()) Wake(c);
			foreach(var child in go.transform.children.ToList()) WakeTree(child.gameObject);
		}

		static void SleepTree(GameObject go)
		{
			if(!go.activeField) return;
			foreach(var mb in go.components.OfType<MonoBehaviour>().ToList()) Sleep(mb);
			foreach(var child in go.transform.children.ToList()) SleepTree(child.gameObject);
		}

		static void Sleep(MonoBehaviour mb)
		{
			mb.StopAllCoroutines();
			if(mb.enableSent)
			{
				mb.enableSent = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if(building || was == now) return;
			if(now)
			{
				WakeTree(go);
			}
			else
			{
				bool self = go.activeField;
				go.activeField = true;
				SleepTree(go);
				go.activeField = self;
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if(!(b is MonoBehaviour mb) || building || !b.gameObject.activeInHierarchy) return;
			if(mb.enabled) Wake(mb);
			else if(mb.enableSent)
			{
				mb.enableSent = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void Destroy(Object obj)
		{
			if(!ReferenceEquals(obj, null) && !obj.destroyed && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		static void FlushDestroy()
		{
			while(pendingDestroy.Count > 0)
			{
				var obj = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				if(obj is GameObject go) DestroyNow(go);
				else if(obj is Component c && !c.destroyed) DestroyComponent(c);
				else obj.destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if(c is MonoBehaviour mb)
			{
				Sleep(mb);
				if(mb.awoken) Call(mb, "OnDestroy");
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		static void DestroyNow(GameObject go)
		{
			if(go.destroyed) return;
			foreach(var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
			foreach(var c in go.components.ToList())
			{
				if(c is MonoBehaviour mb)
				{
					if(go.activeInHierarchy) Sleep(mb);
					if(mb.awoken) Call(mb, "OnDestroy");
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			go.transform.parent?.children.Remove(go.transform);
			objects.Remove(go);
		}

		/// <summary>Copies an object with its children; references inside the copied tree point at
		/// the copies. The copy wakes when it is active.</summary>
		internal static Object Clone(Object original)
		{
			var src = original is Component oc ? oc.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			bool wasBuilding = building;
			var wasBuilt = built.ToList();
			building = true;
			GameObject copy;
			try
			{
				copy = CloneTree(src, null, map);
				copy.transform.localPosition = src.transform.position;
				copy.name = src.name + "(Clone)";
				foreach(var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
				{
					for(var t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
					{
						foreach(var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if(f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
						}
					}
				}
			}
			finally
			{
				building = wasBuilding;
			}
			if(!wasBuilding)
			{
				built.Clear();
				built.AddRange(wasBuilt);
				WakeTree(copy);
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go.activeField = src.activeField;
			map[src] = go;
			map[src.transform] = go.transform;
			if(parent != null)
			{
				go.transform.parent = parent;
			}
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.localEulerAngles = src.transform.localEulerAngles;
			foreach(var c in src.components.Where(c => !(c is Transform)))
			{
				// MemberwiseClone copies every field, private and non-serialized ones too, where
				// Unity's Instantiate copies only serialized fields; a list or array field still
				// shares its collection with the original, since only fields holding an Object
				// directly are remapped below.
				var copy = (Component)c.ShallowCopy();
				copy.owner = go;
				if(copy is MonoBehaviour mb) mb.ResetState();
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach(var child in src.transform.children.ToList()) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
		{
			invokes.Add((target, method, Time.time + delay));
		}

		internal static AsyncOperation RequestLoad(AsyncOperation ao)
		{
			loads.Add(ao);
			return ao;
		}

		internal static void Send(GameObject go, string method, object[] args)
		{
			bool found = false;
			foreach(var c in go.components.ToList())
			{
				// A method must take exactly as many parameters as values are passed, so a single
				// value never reaches a method with no parameters, which Unity's SendMessage would
				// call with the argument ignored.
				if(FindMethod(c.GetType(), method, args.Length) == null) continue;
				found = true;
				Call(c, method, args);
			}
			if(!found) Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		/// <summary>Calls a message by reflection, at any visibility; an exception is logged and the
		/// frame goes on, as in Unity.</summary>
		static void Call(Component c, string method, params object[] args)
		{
			var m = FindMethod(c.GetType(), method, args.Length);
			if(m != null) Run(c, () => m.Invoke(c, args));
		}

		static void Run(Component c, Action action)
		{
			try
			{
				action();
			}
			catch(Exception e)
			{
				var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Debug.LogException(inner);
			}
		}

		static MethodInfo FindMethod(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			if(methods.TryGetValue(key, out var found)) return found;
			MethodInfo m = null;
			for(var t = type; t != null && m == null && t != typeof(Component); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
			}
			methods[key] = m;
			return m;
		}

		internal static void Print(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Log.Add(text);
			if(type == LogType.Error || type == LogType.Exception) Errors.Add(text);
			if(Echo) Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			if(printing || Application.logCallback == null) return;
			printing = true;
			try { Application.logCallback(text, "", type); }
			finally { printing = false; }
		}
	}
}
