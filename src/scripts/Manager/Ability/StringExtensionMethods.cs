using UnityEngine;

public static class StringExtensionMethods
{
	/// <summary>The text in the colour, as rich text.</summary>
	public static string ToRich(this string text, Color color)
	{
		// Color32 holds alpha as a byte from 0 to 255, written as two hex digits after the colour,
		// so alpha 1 gives "FF".
		Color32 color32 = color;
		return ToRich(text, "#" + color.ToHtmlCol() + color32.a.ToString("X2"));
	}

	/// <summary>The text in the colour (an HTML colour: "#00ff00", "red"), as rich text.</summary>
	public static string ToRich(this string text, string color)
	{
		return string.Format("<color={0}>{1}</color>", color, text);
	}
}
