using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Builds a scene's objects as the game's scene files would: a root object per class, named after
	/// it, and for every unassigned public field of a Component or GameObject type a child object named
	/// after the field. Classes reached through Instance() and the menus and panels are single scene
	/// objects, shared by every field of their type. Arrays get the sizes their callers index.
	/// </summary>
	public class Wiring
	{
		readonly Dictionary<Type, Component> singles = new Dictionary<Type, Component>();
		readonly Dictionary<string, int> arraySizes;
		readonly Func<Type, bool> startsInactive;

		public Wiring(Dictionary<string, int> arraySizes = null, Func<Type, bool> startsInactive = null)
		{
			this.arraySizes = arraySizes ?? new Dictionary<string, int>();
			this.startsInactive = startsInactive ?? (t => false);
		}

		public T Root<T>() where T : Component
		{
			return (T)Root(typeof(T), typeof(T).Name);
		}

		public Component Root(Type type, string name)
		{
			if(singles.TryGetValue(type, out var existing)) return existing;
			var go = new GameObject(name);
			var c = go.AddComponent(type);
			if(IsSingle(type)) singles[type] = c;
			if(startsInactive(type)) go.SetActive(false);
			Fill(c, 0);
			return c;
		}

		/// <summary>A class found through a static Instance, or a concrete menu or panel.</summary>
		public static bool IsSingle(Type type)
		{
			if(type.GetMember("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).Length > 0) return true;
			for(var t = type.BaseType; t != null; t = t.BaseType)
			{
				if(t.Name == "BasePanel" || t.Name == "GameMenu") return true;
			}
			return false;
		}

		void Fill(Component owner, int depth)
		{
			if(depth > 8) return;
			foreach(var f in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if(f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
				var value = f.GetValue(owner);
				if(f.FieldType.IsArray && IsSceneType(f.FieldType.GetElementType()))
				{
					var array = (Array)value;
					int size = arraySizes.TryGetValue(owner.GetType().Name + "." + f.Name, out var n) ? n : 0;
					if(array != null && array.Length >= size) continue;
					array = Array.CreateInstance(f.FieldType.GetElementType(), size);
					for(int i = 0; i < size; i++) array.SetValue(Make(f.FieldType.GetElementType(), f.Name + "[" + i + "]", owner, depth), i);
					f.SetValue(owner, array);
				}
				else if(IsSceneType(f.FieldType) && (value == null || (value is UnityEngine.Object o && o == null)))
				{
					f.SetValue(owner, Make(f.FieldType, f.Name, owner, depth));
				}
			}
		}

		static bool IsSceneType(Type t)
		{
			return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
		}

		object Make(Type type, string name, Component owner, int depth)
		{
			if(IsBase(type)) return Root(type, name);
			if(IsSingle(type)) return Root(type, type.Name);
			var go = new GameObject(name);
			go.transform.parent = owner.transform;
			if(type == typeof(GameObject)) return go;
			if(type == typeof(Transform)) return go.transform;
			var c = go.AddComponent(type);
			if(startsInactive(type)) go.SetActive(false);
			Fill(c, depth + 1);
			return c;
		}

		static bool IsBase(Type t)
		{
			return t.Name == "BasePanel" || t.Name == "GameMenu";
		}
	}
}
