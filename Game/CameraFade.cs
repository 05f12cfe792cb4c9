using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Screen transitions. Nothing is drawn: a fade or slide only takes its time, in real time so it
/// also ends while the game is paused, and then calls the named method on the target by
/// SendMessage.
/// </summary>
[Serializable]
public class CameraFade : MonoBehaviour
{
	[NonSerialized]
	private static CameraFade instance;

	private float FADE_TIME = 1f;

	public static CameraFade Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(CameraFade)) as CameraFade;
		return instance;
	}

	public virtual void FadeTo(GameObject _target, string _method)
	{
		StartCoroutine(Transition(_target, _method, FADE_TIME));
	}

	public virtual void SlideTo(GameObject _target, string _method, float _time)
	{
		StartCoroutine(Transition(_target, _method, _time));
	}

	private IEnumerator Transition(GameObject _target, string _method, float _time)
	{
		float endTime = Time.realtimeSinceStartup + _time;
		while(Time.realtimeSinceStartup < endTime)
			yield return null;
		_target.SendMessage(_method);
	}
}
