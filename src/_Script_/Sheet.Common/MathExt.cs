namespace Sheet.Common
{
	/// <summary>MathExt as the files of the Sheet.Common namespace reach it (CharacterBase calls Sheet.Common.MathExt.Clamp); the helpers are in the global MathExt.</summary>
	public static class MathExt
	{
		public static double Clamp(double value, double min, double max)
		{
			return global::MathExt.Clamp(value, min, max);
		}
	}
}
