using System;

namespace TimeUtillity
{
	public static class TimeExtension
	{
		/// <summary>The span as "HH:mm:ss" (hours past 24 go on counting), whole seconds rounded up so that a running countdown never shows 00:00:00.</summary>
		public static string ToTimeString(this TimeSpan time)
		{
			long totalSeconds = (long)Math.Ceiling(Math.Round(time.TotalSeconds, 3));
			if (totalSeconds < 0)
				totalSeconds = 0;
			return string.Format("{0:00}:{1:00}:{2:00}", totalSeconds / 3600, totalSeconds / 60 % 60, totalSeconds % 60);
		}
	}
}
