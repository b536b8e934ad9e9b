using System;

/// <summary>
/// Enum helpers: parsing the names that the server and the data tables send (any case) and flag tests.
/// </summary>
public static class EnumUtility
{
	/// <summary>The value named by the text, in any case (the server and the tables send lower-case names of upper-case members). Throws when no member has that name.</summary>
	public static T Parse<T>(this string value) where T : struct, Enum
	{
		return (T)Enum.Parse(typeof(T), value, true);
	}

	/// <summary>The value named by the text, in any case; defaultValue when the text is empty or names no member.</summary>
	public static T Parse<T>(this string value, T defaultValue) where T : struct, Enum
	{
		T result;
		if (string.IsNullOrEmpty(value) || !Enum.TryParse(value, true, out result))
			return defaultValue;
		return result;
	}

	/// <summary>Like Parse with a default, but only a defined member is accepted (a number or a combination that names no member gives defaultValue).</summary>
	public static T ParseSafe<T>(string value, T defaultValue) where T : struct, Enum
	{
		T result = Parse(value, defaultValue);
		return Enum.IsDefined(typeof(T), result) ? result : defaultValue;
	}

	/// <summary>The member whose (upper-case) name is the text upper-cased; defaultValue (the NONE member) when the text is empty or names no member.</summary>
	public static T ParserNonableUpper<T>(string value, T defaultValue) where T : struct, Enum
	{
		T result;
		if (string.IsNullOrEmpty(value) || !Enum.TryParse(value.ToUpperInvariant(), false, out result))
			return defaultValue;
		return result;
	}

	public static int GetElementCount<T>() where T : struct, Enum
	{
		return Enum.GetValues(typeof(T)).Length;
	}

	/// <summary>True when the two values are equal or share a flag.</summary>
	public static bool IsMatch<T>(this T value, T other) where T : struct, Enum
	{
		ulong a = ToBits(value);
		ulong b = ToBits(other);
		return a == b || (a & b) != 0;
	}

	/// <summary>True when the value has every flag of flag (a zero flag only in a zero value).</summary>
	public static bool IsFlag<T>(this T value, T flag) where T : struct, Enum
	{
		return ContainsFlags(value, flag);
	}

	/// <summary>True when the value has every flag of flags (zero flags only in a zero value).</summary>
	public static bool ContainsFlags<T>(this T value, T flags) where T : struct, Enum
	{
		ulong a = ToBits(value);
		ulong b = ToBits(flags);
		return b == 0 ? a == 0 : (a & b) == b;
	}

	/// <summary>The value with the flags added.</summary>
	public static T AddFlag<T>(this T value, T flags) where T : struct, Enum
	{
		return FromBits<T>(ToBits(value) | ToBits(flags));
	}

	private static bool IsUnsigned(Type enumType)
	{
		switch (Type.GetTypeCode(Enum.GetUnderlyingType(enumType)))
		{
			case TypeCode.Byte:
			case TypeCode.UInt16:
			case TypeCode.UInt32:
			case TypeCode.UInt64:
				return true;
			default:
				return false;
		}
	}

	private static ulong ToBits<T>(T value) where T : struct, Enum
	{
		return IsUnsigned(typeof(T)) ? Convert.ToUInt64(value) : unchecked((ulong)Convert.ToInt64(value));
	}

	private static T FromBits<T>(ulong bits) where T : struct, Enum
	{
		return IsUnsigned(typeof(T)) ? (T)Enum.ToObject(typeof(T), bits) : (T)Enum.ToObject(typeof(T), unchecked((long)bits));
	}
}
