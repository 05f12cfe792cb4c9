using System;
using UnityEngine;

/// <summary>
/// The game's sounds, played through the scene's audio source: PlaySound for menu sounds,
/// PlaySFX for effects in play.
/// </summary>
[Serializable]
public class AudioManager : MonoBehaviour
{
	[NonSerialized]
	private static AudioManager instance;

	public AudioClip depart;
	public AudioClip depart2;
	public AudioClip errorClip;
	public AudioClip[] explosion = new AudioClip[1];
	public AudioClip switchClip;
	public AudioClip upgradeClip;
	public AudioClip upgradeMaxClip;
	public AudioClip menuPush;
	public AudioSource audioSource;

	public static AudioManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		return instance;
	}

	public virtual void PlaySound(AudioClip _clip)
	{
		audioSource.clip = _clip;
		audioSource.Play();
	}

	public virtual void PlaySFX(AudioClip _clip)
	{
		PlaySound(_clip);
	}
}
