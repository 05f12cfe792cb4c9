using System;
using UnityEngine;

/// <summary>
/// Shared menu helpers: the pull and push sounds and the dimmed background behind panels.
/// </summary>
[Serializable]
public class ClientCommon : MonoBehaviour
{
	[NonSerialized]
	private static ClientCommon instance;

	public AudioClip menuPull;
	public AudioClip menuPush;
	public AudioSource audioSource;
	public BGFade bgFade;

	public static ClientCommon Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(ClientCommon)) as ClientCommon;
		return instance;
	}

	/// <summary>
	/// The fade shows only behind a panel.
	/// </summary>
	public virtual void Awake()
	{
		bgFade.Hide();
	}

	public virtual void PlaySound(AudioClip _clip)
	{
		audioSource.clip = _clip;
		audioSource.Play();
	}

	/// <summary>
	/// Shows the background fade at depth z and returns it.
	/// </summary>
	public virtual BGFade ShowFade(float _z)
	{
		Vector3 pos = bgFade.transform.position;
		pos.z = _z;
		bgFade.transform.position = pos;
		bgFade.gameObject.SetActive(true);
		return bgFade;
	}
}
