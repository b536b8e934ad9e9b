using System.Globalization;
using UnityEngine;

/// <summary>Colours as hexadecimal text ("RRGGBB"), as the guild marks keep them.</summary>
public static class ColorExtension
{
	/// <summary>The colour of "RRGGBB" or "RRGGBBAA" (a leading '#' is allowed); white when the text is not such a colour.</summary>
	public static Color HexStringToColor(this string hex)
	{
		if (string.IsNullOrEmpty(hex))
			return Color.white;

		string digits = hex.Trim().TrimStart('#');
		uint rgba;
		if ((digits.Length != 6 && digits.Length != 8) || !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgba))
			return Color.white;
		// Six digits have no alpha: shift up one byte and add an opaque FF, so "FF8000" becomes
		// 0xFF8000FF.
		if (digits.Length == 6)
			rgba = (rgba << 8) | 0xFF;

		// From the highest byte down: red, green, blue, alpha.
		return new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
	}

	/// <summary>The colour as "RRGGBB".</summary>
	public static string ToHtmlCol(this Color color)
	{
		Color32 color32 = color;
		// The alpha is dropped.
		return color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
	}
}
