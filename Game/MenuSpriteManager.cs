using System;
using UnityEngine;

/// <summary>
/// Puts named menu sprites on sprites and borders: a name's place in spriteNames is its index in
/// the menu atlas.
/// </summary>
[Serializable]
public class MenuSpriteManager : MonoBehaviour
{
	[NonSerialized]
	private static MenuSpriteManager instance;

	public exAtlas atlas;
	public string[] spriteNames = { "Level_Star_3", "Level_Star_4", "Button_Blue", "Button_Gray", "Button_Orange" };

	public static MenuSpriteManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(MenuSpriteManager)) as MenuSpriteManager;
		return instance;
	}

	public virtual void SetSprite(exSprite _sprite, string _name)
	{
		_sprite.SetSprite(atlas, Array.IndexOf(spriteNames, _name), true);
	}

	public virtual void SetSpriteBorder(exSpriteBorder _border, string _name)
	{
		_border.SetBorder(_border.guiBorder, atlas, Array.IndexOf(spriteNames, _name));
	}
}
