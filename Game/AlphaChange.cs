using System;
using UnityEngine;

/// <summary>
/// Fades its label in: the text's alpha goes from 0 to 1 over the given game time.
/// </summary>
[Serializable]
public class AlphaChange : MonoBehaviour
{
	public exSpriteFont exfont;

	private float fadeTime;
	private float elapsed;

	public virtual void FadeIn(float _time)
	{
		fadeTime = _time;
		elapsed = 0;
		SetAlpha(0);
	}

	public virtual void Update()
	{
		if(elapsed < fadeTime)
		{
			elapsed += TimerController.deltaTime;
			SetAlpha(Mathf.Clamp01(elapsed / fadeTime));
		}
	}

	private void SetAlpha(float _alpha)
	{
		Color color = exfont.color;
		color.a = _alpha;
		exfont.color = color;
	}
}
