// Stand-in for the Unity engine's services. Unity Ads is an ad service: it is never supported nor ready, and shows nothing.
// Unity Analytics records the events it was asked to send.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported { get { return false; } }

		public static void Initialize(string gameId) { }

		public static bool IsReady(string placementId) { return false; }

		/// <summary>
		/// Unlike Unity Ads, this stub never calls resultCallback with a ShowResult.
		/// </summary>
		public static void Show(string placementId, ShowOptions showOptions) { }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		/// <summary>What the game reported, in order: the event name and its parameters.</summary>
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Sent = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return CustomEvent(customEventName, new Dictionary<string, object>());
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Sent.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
		{
			return CustomEvent("transaction", new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency } });
		}
	}
}

namespace UnityEngine.Assertions
{
	/// <summary>Named by a using only.</summary>
	public static class Assert { }
}
