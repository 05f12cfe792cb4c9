/*
 * Empty MonoBehaviour: its constructor, Start, Update and Main do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class MenuBackground : MonoBehaviour
{
	public MenuBackground()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void Main()
	{
	}
}
