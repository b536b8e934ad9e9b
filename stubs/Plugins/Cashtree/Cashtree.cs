// Stand-in for the Cashtree SDK (com.vitiglobal.cashtree.sdk): the custom events it is asked to track are recorded.
using System.Collections.Generic;

namespace com.vitiglobal.cashtree.sdk
{
	public static class Cashtree
	{
		/// <summary>One TrackEventCustom call as it was asked.</summary>
		public sealed class TrackedEvent
		{
			public string EventName;
			public string[] Values;
		}

		public static readonly List<TrackedEvent> TrackedEvents = new List<TrackedEvent>();

		public static void TrackEventCustom(string eventName, string[] values)
		{
			TrackedEvents.Add(new TrackedEvent { EventName = eventName, Values = values });
		}
	}
}
