// Stand-in for the Unity engine (UnityEngine.dll, Unity 4 era): objects, components, game objects
// and transforms, as the game's scripts call them. Engine.cs drives them frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public string name
		{
			get { return this is Component c ? c.gameObject.name : objectName; }
			set { if(this is Component c) c.gameObject.name = value; else objectName = value; }
		}

		/// <summary>A destroyed object compares equal to null, as in Unity.</summary>
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.destroyed;
			bool yNull = ReferenceEquals(y, null) || y.destroyed;
			if(xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override bool Equals(object o)
		{
			return o is Object other ? this == other : (o == null && destroyed);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj);
		}

		public static void Destroy(Object obj, float t)
		{
			// t is ignored: the object goes at the end of the current frame, as with Destroy(obj),
			// not after t seconds.
			Engine.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target is Component c ? c.gameObject : target as GameObject;
			if(go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		/// <summary>The first component of the type on an active object, or null.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach(var go in Engine.AllObjects())
			{
				if(!go.activeInHierarchy) continue;
				foreach(var c in go.components)
				{
					if(type.IsInstanceOfType(c) && !c.destroyed) return c;
				}
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var clone = Engine.Clone(original);
			var t = clone is Component c ? c.transform : ((GameObject)clone).transform;
			// Position and rotation are set only after Clone has woken the copy, so its Awake and
			// OnEnable still see the original's position; Unity places the copy before Awake runs.
			t.position = position;
			t.rotation = rotation;
			return clone;
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag(string _tag)
		{
			return owner.CompareTag(_tag);
		}

		public Component GetComponent(Type type)
		{
			return owner.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return owner.GetComponent<T>();
		}

		public Component GetComponent(string type)
		{
			return owner.GetComponent(type);
		}

		public void SendMessage(string methodName)
		{
			owner.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			owner.SendMessage(methodName, value);
		}
	}

	public class Behaviour : Component
	{
		bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if(enabledField == value) return;
				enabledField = value;
				Engine.EnabledChanged(this);
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeField = true;
		internal bool keepOnLoad;
		readonly Transform transformField;

		/// <summary>
		/// Any string is accepted as a tag, where Unity throws for a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transformField = new Transform();
			transformField.owner = this;
			components.Add(transformField);
			Engine.Register(this);
		}

		public Transform transform { get { return transformField; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeField; } }

		public bool activeInHierarchy
		{
			get
			{
				if(destroyed || !activeField) return false;
				var parent = transformField.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if(activeField == value) return;
			bool was = activeInHierarchy;
			activeField = value;
			Engine.ActiveChanged(this, was);
		}

		/// <summary>The collider of this object (Unity 4's shortcut property).</summary>
		public Collider collider { get { return GetComponent<Collider>(); } }

		public bool CompareTag(string _tag)
		{
			return tag == _tag;
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		}

		public T[] GetComponents<T>() where T : Component
		{
			return components.OfType<T>().Where(c => !c.destroyed).ToArray();
		}

		public void SendMessage(string methodName)
		{
			Engine.Send(this, methodName, new object[0]);
		}

		public void SendMessage(string methodName, object value)
		{
			Engine.Send(this, methodName, new[] { value });
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.AllObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentField;

		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 localEulerAngles;

		/// <summary>World position: the parents' positions added up (no rotation or scale).</summary>
		public Vector3 position
		{
			get { return parentField == null ? localPosition : parentField.position + localPosition; }
			set { localPosition = parentField == null ? value : value - parentField.position; }
		}

		public Quaternion rotation
		{
			get { return Quaternion.Euler(localEulerAngles.x, localEulerAngles.y, localEulerAngles.z); }
			set { localEulerAngles = value.eulerAngles; }
		}

		/// <summary>Setting the parent keeps the world position, as in Unity.</summary>
		public Transform parent
		{
			get { return parentField; }
			set
			{
				var world = position;
				bool was = gameObject.activeInHierarchy;
				if(parentField != null) parentField.children.Remove(this);
				parentField = value;
				if(value != null) value.children.Add(this);
				position = world;
				Engine.ActiveChanged(gameObject, was);
			}
		}

		public Transform root { get { return parentField == null ? this : parentField.root; } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform Find(string childName)
		{
			// Only a direct child's name matches; Unity's Transform.Find also takes a path such as
			// "a/b", which here gives null.
			return children.FirstOrDefault(c => c.gameObject.name == childName && !c.destroyed);
		}

		/// <summary>Turns a direction by this object's rotation about z (the game is 2D).</summary>
		public Vector3 TransformDirection(Vector3 direction)
		{
			double radians = localEulerAngles.z * Math.PI / 180;
			float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
			return new Vector3(direction.x * cos - direction.y * sin, direction.x * sin + direction.y * cos, direction.z);
		}
	}
}
