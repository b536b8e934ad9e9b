// Stand-in for the Tapjoy SDK (TapjoyUnity): TJPlacement and TJActionRequest. No content is ever ready or available,
// showing does nothing, and none of the placement events is ever raised.
using System;
using System.Collections.Generic;

namespace TapjoyUnity
{
	public class TJPlacement
	{
		/// <summary>The names of the placements created, in order.</summary>
		public static readonly List<string> CreatedPlacements = new List<string>();

		// Declared because src subscribes to them; never raised (there is no ad).
#pragma warning disable 0067
		public static event Action<TJPlacement> OnContentShow;
		public static event Action<TJPlacement> OnVideoStart;
		public static event Action<TJPlacement> OnVideoComplete;
		public static event Action<TJPlacement, string> OnVideoError;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;
#pragma warning restore 0067

		readonly string _name;

		TJPlacement(string name)
		{
			_name = name;
		}

		public static TJPlacement CreatePlacement(string placementName)
		{
			CreatedPlacements.Add(placementName);
			return new TJPlacement(placementName);
		}

		public string GetName()
		{
			return _name;
		}

		/// <summary>Asks for content: none comes, and no event says so.</summary>
		public void RequestContent()
		{
		}

		public bool IsContentReady()
		{
			return false;
		}

		public bool IsContentAvailable()
		{
			return false;
		}

		/// <summary>There is no content to show: nothing happens.</summary>
		public void ShowContent()
		{
		}
	}

	/// <summary>The request a reward event carries; src only passes it along.</summary>
	public class TJActionRequest
	{
	}
}
