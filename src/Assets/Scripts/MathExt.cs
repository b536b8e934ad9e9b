using System;

public static class MathExt
{
	public static double Clamp(double value, double min, double max)
	{
		return value < min ? min : value > max ? max : value;
	}

	public static float Clamp(this float value, float min, float max)
	{
		return value < min ? min : value > max ? max : value;
	}

	public static double AbsDiff(double a, double b)
	{
		return Math.Abs(a - b);
	}

	/// <summary>The whole part of the value as an int, held within the int range (NaN gives 0).</summary>
	public static int ToIntSafe(this float value)
	{
		return ((double)value).ToIntSafe();
	}

	public static int ToIntSafe(this double value)
	{
		if (double.IsNaN(value))
			return 0;
		if (value >= int.MaxValue)
			return int.MaxValue;
		if (value <= int.MinValue)
			return int.MinValue;
		return (int)value;
	}

	/// <summary>
	/// The product of growths over the levels up to level, the growth changing at each inflection point:
	/// from level inflectionPoints[i] on, each level multiplies by growths[i], until inflectionPoints[i + 1].
	/// </summary>
	public static double ProgressiveExponentProduct(int level, int[] inflectionPoints, double[] growths)
	{
		double product = 1d;
		int count = Math.Min(inflectionPoints.Length, growths.Length);
		for (int i = 0; i < count; ++i)
		{
			int end = i + 1 < count ? Math.Min(level, inflectionPoints[i + 1]) : level;
			int levels = end - inflectionPoints[i];
			if (levels <= 0)
				break;
			product *= Math.Pow(growths[i], levels);
		}
		return product;
	}

	/// <summary>A percentage as a ratio (25 gives 0.25).</summary>
	public static double Pct2Ratio(double percent)
	{
		return percent / 100d;
	}

	/// <summary>A one-based ratio as the whole percentage it adds (1.5 gives 50).</summary>
	public static int FormatOneBaseRatioToPercent(float ratio)
	{
		return (int)Math.Round((ratio - 1d) * 100d);
	}

	/// <summary>The value rounded up to a whole number; the noise of floating-point products (7.000000000000001) is not taken for a fraction.</summary>
	public static double CeilingAll(this double value)
	{
		return Math.Ceiling(Math.Round(value, 9));
	}
}
