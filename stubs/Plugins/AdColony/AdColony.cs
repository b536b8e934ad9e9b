// Stand-in for the AdColony SDK (legacy Unity plugin, global namespace): AdColony, AdColonyAd, IAPEngagementType.
// Configure is recorded; no video is ever available, ShowVideoAd shows nothing, and the delegates src assigns are never called.
using System;
using System.Collections.Generic;

public static class AdColony
{
	/// <summary>One Configure call as it was asked.</summary>
	public sealed class Configuration
	{
		public string AppVersion;
		public string AppId;
		public string[] ZoneIds;
	}

	public static readonly List<Configuration> Configurations = new List<Configuration>();

	// Assigned by src; never called (there is no ad).
	public static Action OnVideoStarted;
	public static Action<AdColonyAd> OnVideoFinishedWithInfo;

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		Configurations.Add(new Configuration { AppVersion = appVersion, AppId = appId, ZoneIds = zoneIds });
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		return false;
	}

	/// <summary>No video is available: nothing is shown and no delegate is called.</summary>
	public static void ShowVideoAd(string zoneId)
	{
	}
}

/// <summary>What a finished ad reports; only reaches src through OnVideoFinishedWithInfo, which is never called.</summary>
public class AdColonyAd
{
	public IAPEngagementType iapEngagementType;
	public bool shown;
}

public enum IAPEngagementType
{
	Closed,
	Clicked
}
