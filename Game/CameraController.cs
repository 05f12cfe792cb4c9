using System;
using UnityEngine;

/// <summary>
/// Where the camera looks.
/// </summary>
public enum Menu
{
	Base,
	StoryModeMenu,
	CatSlotMenu,
	Game
}

/// <summary>
/// The camera over the menus and the play field. Nothing is drawn: it keeps where it looks (the
/// menu, the stage with its background and time of day), whether it follows the player or shakes,
/// and whether it blocks touches during the departure slide.
/// </summary>
[Serializable]
public class CameraController : MonoBehaviour
{
	[NonSerialized]
	private static CameraController instance;

	public Menu curMenu;
	public int stage;
	public int background;
	public int dayTime;
	public bool followPlayer;
	public bool shaking;
	public bool blocked;

	public static CameraController Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(CameraController)) as CameraController;
		return instance;
	}

	public virtual void MoveToMenu(Menu _menu)
	{
		curMenu = _menu;
		followPlayer = false;
	}

	public virtual void FollowPlayer()
	{
		followPlayer = true;
	}

	public virtual void Block()
	{
		blocked = true;
	}

	public virtual void RemoveBlock()
	{
		blocked = false;
	}

	public virtual void StopShakeCamera()
	{
		shaking = false;
	}

	/// <summary>
	/// After a game: the camera stops following the player and shaking.
	/// </summary>
	public virtual void Reset()
	{
		followPlayer = false;
		shaking = false;
	}

	/// <summary>
	/// The stage layers go back to the menus' look.
	/// </summary>
	public virtual void ResetLayers()
	{
		stage = 0;
		background = 0;
		dayTime = 0;
	}

	public virtual void SetStage(int _stage)
	{
		stage = _stage;
	}

	public virtual void SetBackground(int _background)
	{
		background = _background;
	}

	public virtual void SetDayTime(int _dayTime)
	{
		dayTime = _dayTime;
	}
}
