using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Breaks the text of the label on its object into lines of at most lineLength characters.
/// </summary>
[Serializable]
public class WrapText : MonoBehaviour
{
	public int lineLength = 20;

	public virtual void Wrap()
	{
		exSpriteFont font = GetComponent(typeof(exSpriteFont)) as exSpriteFont;
		string text = font.text.Replace("\n", string.Empty);
		StringBuilder lines = new StringBuilder();
		for(int i = 0; i < text.Length; i += lineLength)
		{
			if(i > 0)
				lines.Append('\n');
			lines.Append(text, i, Math.Min(lineLength, text.Length - i));
		}
		font.text = lines.ToString();
	}
}
