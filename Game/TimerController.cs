using System;
using UnityEngine;

/// <summary>
/// Frame steps for timers, set each frame by the scene's object: deltaTime is game time (it
/// follows Time.deltaTime, so a pause stops it), realDeltaTime is real time.
/// </summary>
[Serializable]
public class TimerController : MonoBehaviour
{
	public static float deltaTime;
	public static float realDeltaTime;

	private float lastRealTime;

	public virtual void Awake()
	{
		lastRealTime = Time.realtimeSinceStartup;
	}

	public virtual void Update()
	{
		deltaTime = Time.deltaTime;
		realDeltaTime = Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;
	}
}
