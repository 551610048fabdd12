// Stand-in for the kit's text (EZ GUI SpriteText): it keeps its string, size and colour; nothing is
// drawn. Without font metrics a character is taken as half the character size wide.
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SpriteText : MonoBehaviour
{
	public enum Alignment_Type
	{
		Left,
		Center,
		Right
	}

	public string text = string.Empty;
	public Alignment_Type alignment = Alignment_Type.Left;
	public TextAsset font;
	public float characterSize = 1f;
	public float maxWidth;
	public bool pixelPerfect;
	public Color color = Color.white;
	public Rect3D ClippingRect;

	public string Text
	{
		get { return text; }
		set { text = value ?? string.Empty; }
	}

	private float CharacterWidth
	{
		get { return characterSize * 0.5f; }
	}

	/// <summary>The lines as shown: the text's own lines, wrapped at maxWidth when it is set.</summary>
	private System.Collections.Generic.List<string> DisplayLines()
	{
		System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
		int nMaxChars = maxWidth > 0f && CharacterWidth > 0f ? Mathf.Max(1, (int)(maxWidth / CharacterWidth)) : int.MaxValue;
		foreach (string sLine in text.Split('\n'))
		{
			string sCurrent = string.Empty;
			foreach (string sWord in sLine.Split(' '))
			{
				string sNext = sCurrent.Length == 0 ? sWord : sCurrent + " " + sWord;
				if (sNext.Length > nMaxChars && sCurrent.Length > 0)
				{
					lines.Add(sCurrent);
					sNext = sWord;
				}
				sCurrent = sNext;
			}
			lines.Add(sCurrent);
		}
		return lines;
	}

	public int GetDisplayLineCount()
	{
		return DisplayLines().Count;
	}

	public float TotalWidth
	{
		get
		{
			int nLongest = 0;
			foreach (string sLine in DisplayLines())
				nLongest = Mathf.Max(nLongest, sLine.Length);
			return nLongest * CharacterWidth;
		}
	}

	public void SetCamera()
	{
	}

	public void SetAlignment(Alignment_Type a)
	{
		alignment = a;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetFont(TextAsset newFont, Material fontMaterial)
	{
		font = newFont;
	}
}
