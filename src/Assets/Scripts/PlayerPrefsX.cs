using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Booleans and arrays kept in PlayerPrefs under the key itself:
/// a bool as the int 1 or 0, an int array as "1,2,3", a string array as each item prefixed by its length ("3:abc5:hello").
/// </summary>
public static class PlayerPrefsX
{
	private const char IntSeparator = ',';
	private const char LengthMark = ':';

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static bool GetBool(string key)
	{
		return GetBool(key, false);
	}

	public static bool GetBool(string key, bool defaultValue)
	{
		return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key, 0) == 1 : defaultValue;
	}

	/// <summary>Stores the array; false when it could not be stored.</summary>
	public static bool SetIntArray(string key, int[] values)
	{
		if (values == null)
			return false;

		string[] texts = new string[values.Length];
		for (int i = 0; i < values.Length; ++i)
			texts[i] = values[i].ToString(CultureInfo.InvariantCulture);
		return TrySetString(key, string.Join(IntSeparator.ToString(), texts));
	}

	/// <summary>The stored array; empty when there is none.</summary>
	public static int[] GetIntArray(string key)
	{
		int[] values;
		return TryGetIntArray(key, out values) ? values : new int[0];
	}

	/// <summary>The stored array; when there is none, defaultSize items of defaultValue.</summary>
	public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
	{
		int[] values;
		if (TryGetIntArray(key, out values))
			return values;

		values = new int[defaultSize];
		for (int i = 0; i < defaultSize; ++i)
			values[i] = defaultValue;
		return values;
	}

	/// <summary>Stores the array (a null item is kept as an empty text); false when it could not be stored.</summary>
	public static bool SetStringArray(string key, string[] values)
	{
		if (values == null)
			return false;

		StringBuilder builder = new StringBuilder();
		for (int i = 0; i < values.Length; ++i)
		{
			string value = values[i] ?? string.Empty;
			builder.Append(value.Length.ToString(CultureInfo.InvariantCulture)).Append(LengthMark).Append(value);
		}
		return TrySetString(key, builder.ToString());
	}

	/// <summary>The stored array; empty when there is none (or what is stored is not such an array).</summary>
	public static string[] GetStringArray(string key)
	{
		if (!PlayerPrefs.HasKey(key))
			return new string[0];

		string stored = PlayerPrefs.GetString(key, string.Empty);
		List<string> values = new List<string>();
		int position = 0;
		while (position < stored.Length)
		{
			int mark = stored.IndexOf(LengthMark, position);
			int length;
			if (mark < 0
				|| !int.TryParse(stored.Substring(position, mark - position), NumberStyles.None, CultureInfo.InvariantCulture, out length)
				|| mark + 1 + length > stored.Length)
				return new string[0];

			values.Add(stored.Substring(mark + 1, length));
			position = mark + 1 + length;
		}
		return values.ToArray();
	}

	private static bool TryGetIntArray(string key, out int[] values)
	{
		values = null;
		if (!PlayerPrefs.HasKey(key))
			return false;

		string stored = PlayerPrefs.GetString(key, string.Empty);
		if (stored.Length == 0)
		{
			values = new int[0];
			return true;
		}

		string[] texts = stored.Split(IntSeparator);
		int[] parsed = new int[texts.Length];
		for (int i = 0; i < texts.Length; ++i)
		{
			if (!int.TryParse(texts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed[i]))
				return false;
		}
		values = parsed;
		return true;
	}

	private static bool TrySetString(string key, string value)
	{
		try
		{
			PlayerPrefs.SetString(key, value);
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError(string.Format("PlayerPrefsX: could not store {0}: {1}", key, e.Message));
			return false;
		}
	}
}
