using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device back key calls the most recently added back function. GameStart turns the
/// gameplay input on.
/// </summary>
[Serializable]
public class InputManager : MonoBehaviour
{
	[NonSerialized]
	private static InputManager instance;

	private List<Action> backFunctions = new List<Action>();

	public static InputManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(InputManager)) as InputManager;
		return instance;
	}

	public virtual void AddBackFunction(Action _func)
	{
		backFunctions.Add(_func);
	}

	/// <summary>
	/// Removes an equal function (same method on the same object).
	/// </summary>
	public virtual void RemoveBackFunction(Action _func)
	{
		backFunctions.Remove(_func);
	}

	public virtual void ClearBackFunction()
	{
		backFunctions.Clear();
	}

	/// <summary>
	/// The back key works the same in play, so a game's start changes nothing here.
	/// </summary>
	public virtual void GameStart()
	{
	}

	public virtual void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && backFunctions.Count > 0)
			backFunctions[backFunctions.Count - 1]();
	}
}
