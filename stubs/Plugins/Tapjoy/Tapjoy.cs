// Stand-in for the Tapjoy SDK (TapjoyUnity): the static Tapjoy class. Never connected (src never calls Connect);
// the user id, events and purchases it is asked to track are recorded in public static lists.
using System.Collections.Generic;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		/// <summary>One TrackEvent call as it was asked; unused parameters are null or 0.</summary>
		public sealed class TrackedEvent
		{
			public string Category;
			public string Name;
			public string Parameter1;
			public string Parameter2;
			public string Value1Name;
			public long Value1;
			public string Value2Name;
			public long Value2;
			public string Value3Name;
			public long Value3;
		}

		/// <summary>One TrackPurchase call as it was asked.</summary>
		public sealed class TrackedPurchase
		{
			public string ProductId;
			public string CurrencyCode;
			public double ProductPrice;
		}

		/// <summary>
		/// The SDK keeps no such lists: each call is appended here, and nothing is sent to Tapjoy.
		/// </summary>
		public static readonly List<string> UserIds = new List<string>();

		public static readonly List<TrackedEvent> TrackedEvents = new List<TrackedEvent>();

		public static readonly List<TrackedPurchase> TrackedPurchases = new List<TrackedPurchase>();

		/// <summary>Always false: nothing connects to Tapjoy here.</summary>
		public static bool IsConnected
		{
			get { return false; }
		}

		public static void SetUserID(string userId)
		{
			UserIds.Add(userId);
		}

		public static void TrackEvent(string name)
		{
			TrackEvent(null, name, null, null, null, 0, null, 0, null, 0);
		}

		public static void TrackEvent(string category, string name)
		{
			TrackEvent(category, name, null, null, null, 0, null, 0, null, 0);
		}

		public static void TrackEvent(string category, string name, string parameter1)
		{
			TrackEvent(category, name, parameter1, null, null, 0, null, 0, null, 0);
		}

		public static void TrackEvent(string category, string name, string parameter1, string parameter2,
			string value1Name, long value1, string value2Name, long value2, string value3Name, long value3)
		{
			TrackedEvents.Add(new TrackedEvent
			{
				Category = category,
				Name = name,
				Parameter1 = parameter1,
				Parameter2 = parameter2,
				Value1Name = value1Name,
				Value1 = value1,
				Value2Name = value2Name,
				Value2 = value2,
				Value3Name = value3Name,
				Value3 = value3
			});
		}

		public static void TrackPurchase(string productId, string currencyCode, double productPrice)
		{
			TrackedPurchases.Add(new TrackedPurchase { ProductId = productId, CurrencyCode = currencyCode, ProductPrice = productPrice });
		}
	}
}
