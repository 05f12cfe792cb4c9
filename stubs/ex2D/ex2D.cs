// Stand-in for the ex2D (v1) sprite toolkit: sprites, bitmap-font texts and 9-slice borders hold
// what the game gives them (text, colour, width, atlas and index); the art is a blank placeholder.
using UnityEngine;

/// <summary>A texture atlas asset.</summary>
public class exAtlas : Object
{
}

/// <summary>A 9-slice border asset.</summary>
public class exGUIBorder : Object
{
}

public class exSprite : MonoBehaviour
{
	public exAtlas atlas;
	public int index;
	public Color color = Color.white;

	public void SetSprite(exAtlas _atlas, int _index, bool _useTextureOffset)
	{
		atlas = _atlas;
		index = _index;
	}
}

public class exSpriteFont : MonoBehaviour
{
	public string text = string.Empty;
	public Color color = Color.white;
}

public class exSpriteBorder : MonoBehaviour
{
	public exGUIBorder guiBorder;
	public exAtlas atlas;
	public int index;
	public Color color = Color.white;
	public float width;

	public void SetBorder(exGUIBorder _guiBorder, exAtlas _atlas, int _index)
	{
		guiBorder = _guiBorder;
		atlas = _atlas;
		index = _index;
	}
}
