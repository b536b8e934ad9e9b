using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's clock. The server sends its dates in UTC; they are shown and compared here in local time.
/// Nothing in the game learns an offset between the server's clock and this machine's, so the machine's clock stands for the server's.
/// </summary>
public static class ServerTime
{
	private static DateTime _realtimeOrigin;
	private static float _lastRealtime = -1f;

	/// <summary>The server's current time (local time): the one compared with the server's dates (tickets, adventures, shop, events).</summary>
	public static DateTime Now
	{
		get { return DateTime.Now; }
	}

	/// <summary>
	/// The current time kept by the engine's real-time clock (Time.realtimeSinceStartup) from the moment that clock started:
	/// it runs with the frames whatever the time scale, and a change of the machine's clock during play does not move it.
	/// Used by the client's own timers (quests, buffs, offline income).
	/// </summary>
	public static DateTime RealtimeNow
	{
		get
		{
			float realtime = Time.realtimeSinceStartup;
			if (_lastRealtime < 0f || realtime < _lastRealtime)
				_realtimeOrigin = DateTime.Now.AddSeconds(-realtime);
			_lastRealtime = realtime;
			return _realtimeOrigin.AddSeconds(realtime);
		}
	}

	/// <summary>A date the server sent (UTC, with or without a zone mark) in local time; default(DateTime) when empty or unreadable.</summary>
	public static DateTime ConvertLocalTime(string serverTime)
	{
		DateTime utc;
		if (string.IsNullOrEmpty(serverTime)
			|| !DateTime.TryParse(serverTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out utc))
			return default(DateTime);
		return utc.ToLocalTime();
	}
}
