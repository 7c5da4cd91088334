// Replaces NGUI's NGUIText: text measuring with the current print settings. There are no font
// files: a glyph is fontSize wide for full-width characters (kana, kanji, ...) and half that for
// others; control characters and characters outside the basic plane (emoji) have no glyph.
using UnityEngine;

public static class NGUIText
{
	public static int fontSize = 16;

	static float glyphWidth(char ch)
	{
		if (char.IsControl(ch) || char.IsSurrogate(ch)) return 0f;
		return ch >= 0x1100 ? fontSize : fontSize * 0.5f;
	}

	/// <summary>
	/// The size the text takes when printed on one line per '\n'.
	/// </summary>
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = text.Split('\n');
		float w = 0f;
		foreach (string line in lines)
		{
			float lw = 0f;
			foreach (char ch in line)
			{
				float g = glyphWidth(ch);
				lw += g;
			}
			w = Mathf.Max(w, lw);
		}
		return new Vector2(w, lines.Length * fontSize);
	}
}
