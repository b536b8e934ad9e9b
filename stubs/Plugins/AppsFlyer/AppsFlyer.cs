// Stand-in for the AppsFlyer SDK (global AppsFlyer and AFInAppEvents): the settings it is given and the events it is
// asked to track are recorded; nothing is sent.
using System.Collections.Generic;

public static class AppsFlyer
{
	/// <summary>One trackRichEvent call as it was asked (the values are copied).</summary>
	public sealed class TrackedEvent
	{
		public string EventName;
		public Dictionary<string, string> EventValues;
	}

	public static readonly List<TrackedEvent> TrackedEvents = new List<TrackedEvent>();

	/// <summary>The conversion-data callback object names passed to loadConversionData.</summary>
	public static readonly List<string> ConversionDataRequests = new List<string>();

	public static string AppsFlyerKey { get; private set; }

	public static string AppId { get; private set; }

	public static bool IsDebug { get; private set; }

	public static void setAppsFlyerKey(string key)
	{
		AppsFlyerKey = key;
	}

	public static void setIsDebug(bool shouldEnable)
	{
		IsDebug = shouldEnable;
	}

	public static void setAppID(string appId)
	{
		AppId = appId;
	}

	/// <summary>Recorded; no conversion data ever comes back.</summary>
	public static void loadConversionData(string callbackObject)
	{
		ConversionDataRequests.Add(callbackObject);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		TrackedEvents.Add(new TrackedEvent
		{
			EventName = eventName,
			EventValues = eventValues == null ? null : new Dictionary<string, string>(eventValues)
		});
	}
}

public static class AFInAppEvents
{
	public const string CURRENCY = "af_currency";
	public const string REVENUE = "af_revenue";
	public const string QUANTITY = "af_quantity";
	public const string PURCHASE = "af_purchase";
}
