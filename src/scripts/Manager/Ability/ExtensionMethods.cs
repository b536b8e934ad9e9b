using System;
using UnityEngine;

public static class ExtensionMethods
{
	/// <summary>The number as the game shows it (see StringUtil.BigNumberToString).</summary>
	public static string ToBigNum(this double value)
	{
		return value.BigNumberToString();
	}

	/// <summary>
	/// The number as the game shows it between prefix and suffix ("+1.2K", "35%"); a negative number keeps its own sign in place of a "+" prefix.
	/// With killzero a number shown as 0 gives an empty text.
	/// </summary>
	public static string ToCustomBigNum(this double value, bool killzero = false, string prefix = "", string suffix = "")
	{
		string number = value.BigNumberToString();
		// Only a text of exactly "0" is dropped, so whether a small value vanishes depends on how
		// BigNumberToString rounds it.
		if (killzero && number == "0")
			return string.Empty;
		// Only a "+" prefix is dropped; any other prefix stays in front of the minus sign.
		if (prefix == "+" && number.StartsWith("-"))
			prefix = string.Empty;
		return prefix + number + suffix;
	}

	public static Vector2 WithX(this Vector2 vector, float x)
	{
		return new Vector2(x, vector.y);
	}

	/// <summary>Turns the transform about z so that its right (x) axis points along direction; a zero direction leaves it as it is.</summary>
	public static void RotateToDirection2D(this Transform transform, Vector2 direction)
	{
		// A squared length under 1e-10 (a length under 1e-5) counts as zero; Atan2(0, 0) gives 0
		// and would snap the rotation to 0 degrees.
		if (direction.x * direction.x + direction.y * direction.y < 1e-10f)
			return;
		// Atan2 gives radians in (-π, π], so the angle is in (-180, 180]. For example, direction
		// (0, 1) gives 90 and (-1, 0) gives 180.
		float angle = (float)(Math.Atan2(direction.y, direction.x) * 180d / Math.PI);
		transform.rotation = Quaternion.Euler(0f, 0f, angle);
	}
}
