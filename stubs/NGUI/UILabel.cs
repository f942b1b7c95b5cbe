// Stand-in for the UI toolkit's UILabel (a widget showing text), NGUIText.Alignment and UIFont.
// Without a font renderer the printed size is estimated: half the font size a character, a font size a line.
using System;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}
}

public class UIFont : MonoBehaviour
{
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] UnityEngine.Object mFont;
	[SerializeField] int mFontSize = 16;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] int mMaxLineCount;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public UnityEngine.Object ambigiousFont
	{
		get { return mFont; }
		set { mFont = value; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	public bool multiLine
	{
		get { return mMaxLineCount != 1; }
		set { mMaxLineCount = value ? 0 : 1; }
	}

	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { mMaxLineCount = value; }
	}

	public Vector2 printedSize
	{
		get
		{
			var lines = mText.Split('\n');
			if (mMaxLineCount > 0 && lines.Length > mMaxLineCount)
				Array.Resize(ref lines, mMaxLineCount);
			int longest = 0;
			foreach (var line in lines)
				longest = Mathf.Max(longest, line.Length);
			return new Vector2(longest * mFontSize * 0.5f, lines.Length * mFontSize);
		}
	}
}
