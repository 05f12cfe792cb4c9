// Stand-in for the Unity engine: MonoBehaviour with coroutines and Invoke, the yield
// instructions, cameras and audio. Engine.cs calls the messages (Awake, Start, Update, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool enableSent;
		internal List<Coroutine> coroutines = new List<Coroutine>();

		internal void ResetState()
		{
			awoken = started = enableSent = false;
			coroutines = new List<Coroutine>();
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if(!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(routine);
			coroutines.Add(co);
			co.Resume();
			return co;
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		public void StopAllCoroutines()
		{
			foreach(var co in coroutines) co.done = true;
			coroutines.Clear();
		}

		/// <summary>Calls the named method after delay seconds of game time.</summary>
		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>A running coroutine: a stack of iterators and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitFor;
		float resumeTime;
		int yieldFrame;
		internal bool done;

		internal Coroutine(IEnumerator routine)
		{
			stack.Push(routine);
		}

		internal bool Ready()
		{
			if(Engine.frameCount <= yieldFrame) return false;
			if(waitFor is WaitForSeconds) return Time.time >= resumeTime;
			if(waitFor is Coroutine co) return co.done;
			if(waitFor is AsyncOperation ao) return ao.isDone;
			return true;
		}

		/// <summary>Runs until the next yield; a nested iterator runs first.</summary>
		internal void Resume()
		{
			while(stack.Count > 0 && !done)
			{
				if(!stack.Peek().MoveNext())
				{
					stack.Pop();
					continue;
				}
				var current = stack.Peek().Current;
				if(current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				waitFor = current;
				yieldFrame = Engine.frameCount;
				if(current is WaitForSeconds w) resumeTime = Time.time + w.seconds;
				return;
			}
			done = true;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string level;
		internal bool additive;

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Camera : Behaviour
	{
		public float nearClipPlane = 0.3f;
		public float orthographicSize = 5;

		/// <summary>The first active camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach(var go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					var cam = go.GetComponent<Camera>();
					if(cam != null) return cam;
				}
				return null;
			}
		}

		/// <summary>A linear map: the viewport (0..1) spans 2 x orthographicSize high and 1.5 times
		/// that wide, centred on the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var p = transform.position;
			float height = orthographicSize * 2;
			return new Vector3(p.x + (position.x - 0.5f) * height * 1.5f, p.y + (position.y - 0.5f) * height, p.z + position.z);
		}
	}

	public class AudioClip : Object
	{
	}

	/// <summary>No sound is made: the source only holds the clip it was given.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;

		public void Play()
		{
		}
	}

	public sealed class TextAsset : Object
	{
		public string text { get; internal set; }
	}
}
