using System;
using UnityEngine;

/// <summary>Colours blended in CIE L*a*b*, where a blend looks even to the eye (red to green passes through a brownish yellow, not a dark olive).</summary>
public static class LABColor
{
	// D65 white point
	private const double WhiteX = 0.95047;
	private const double WhiteY = 1.0;
	private const double WhiteZ = 1.08883;

	/// <summary>The colour at t (held within 0..1) between a and b, blended in L*a*b*; alpha blends straight.</summary>
	public static Color Lerp(Color a, Color b, float t)
	{
		t = Mathf.Clamp01(t);
		double[] labA = ToLab(a);
		double[] labB = ToLab(b);
		double[] lab = new double[3];
		for (int i = 0; i < 3; ++i)
			lab[i] = labA[i] + (labB[i] - labA[i]) * t;

		Color color = FromLab(lab);
		color.a = a.a + (b.a - a.a) * t;
		return color;
	}

	private static double[] ToLab(Color color)
	{
		double r = ToLinear(color.r);
		double g = ToLinear(color.g);
		double b = ToLinear(color.b);

		double x = (0.4124 * r + 0.3576 * g + 0.1805 * b) / WhiteX;
		double y = (0.2126 * r + 0.7152 * g + 0.0722 * b) / WhiteY;
		double z = (0.0193 * r + 0.1192 * g + 0.9505 * b) / WhiteZ;

		double fx = LabF(x);
		double fy = LabF(y);
		double fz = LabF(z);
		return new double[] { 116 * fy - 16, 500 * (fx - fy), 200 * (fy - fz) };
	}

	private static Color FromLab(double[] lab)
	{
		double fy = (lab[0] + 16) / 116;
		double fx = fy + lab[1] / 500;
		double fz = fy - lab[2] / 200;

		double x = LabFInverse(fx) * WhiteX;
		double y = LabFInverse(fy) * WhiteY;
		double z = LabFInverse(fz) * WhiteZ;

		double r = 3.2406 * x - 1.5372 * y - 0.4986 * z;
		double g = -0.9689 * x + 1.8758 * y + 0.0415 * z;
		double b = 0.0557 * x - 0.2040 * y + 1.0570 * z;
		return new Color(ToGamma(r), ToGamma(g), ToGamma(b));
	}

	private static double ToLinear(float channel)
	{
		return channel <= 0.04045f ? channel / 12.92 : Math.Pow((channel + 0.055) / 1.055, 2.4);
	}

	private static float ToGamma(double channel)
	{
		double gamma = channel <= 0.0031308 ? channel * 12.92 : 1.055 * Math.Pow(channel, 1 / 2.4) - 0.055;
		return Mathf.Clamp01((float)gamma);
	}

	private static double LabF(double value)
	{
		return value > 216d / 24389d ? Math.Pow(value, 1d / 3d) : (24389d / 27d * value + 16) / 116;
	}

	private static double LabFInverse(double value)
	{
		double cube = value * value * value;
		return cube > 216d / 24389d ? cube : (116 * value - 16) / (24389d / 27d);
	}
}
