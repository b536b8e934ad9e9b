using System;
using System.Globalization;

/// <summary>
/// Big numbers as the game shows them: three significant digits (cut, not rounded) and a unit per thousand,
/// K, M, B, T, then aa, ab, ... az, ba, ... (1.23K, 45.6M, 789T, 1.5aa). Below a thousand: at most two decimals (0.2, 12.3, 999).
/// </summary>
public static class StringUtil
{
	private static readonly string[] _namedUnits = { "", "K", "M", "B", "T" };
	private const int LetterCount = 26;

	public static string BigNumberToString(this double value)
	{
		if (double.IsNaN(value) || double.IsInfinity(value))
			return value.ToString(CultureInfo.InvariantCulture);
		if (value < 0)
		{
			string magnitude = BigNumberToString(-value);
			return magnitude == "0" ? magnitude : "-" + magnitude;
		}

		int unit = 0;
		double mantissa = value;
		while (mantissa >= 1000d && unit < _namedUnits.Length + LetterCount * LetterCount - 1)
		{
			mantissa /= 1000d;
			++unit;
		}

		int decimals = mantissa >= 100d ? 0 : mantissa >= 10d ? 1 : 2;
		double scale = Math.Pow(10d, decimals);
		double shown = Math.Floor(mantissa * scale + 1e-9) / scale;
		return shown.ToString("0.##", CultureInfo.InvariantCulture) + GetUnit(unit);
	}

	private static string GetUnit(int unit)
	{
		if (unit < _namedUnits.Length)
			return _namedUnits[unit];

		int index = unit - _namedUnits.Length;
		return new string(new char[] { (char)('a' + index / LetterCount), (char)('a' + index % LetterCount) });
	}
}
