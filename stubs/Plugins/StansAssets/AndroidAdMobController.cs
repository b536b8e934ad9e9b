// Stand-in for Stan's Assets Google Mobile Ad (AdMob): AndroidAdMobController. Init and the load requests are
// recorded; no rewarded video ever loads, ShowRewardedVideo shows nothing, and none of the events is raised.
using System;
using SA.Pattern;

public class AndroidAdMobController : Singleton<AndroidAdMobController>
{
	// Declared because src subscribes to them; never raised (there is no ad).
#pragma warning disable 0067
	public event Action OnRewardedVideoLoaded;
	public event Action<int> OnRewardedVideoAdFailedToLoad;
	public event Action OnRewardedVideoAdClosed;
#pragma warning restore 0067

	/// <summary>The ad unit id given to Init.</summary>
	public string AdUnitId { get; private set; }

	/// <summary>How many times LoadRewardedVideo was called.</summary>
	public int LoadRequests { get; private set; }

	public void Init(string adUnitId)
	{
		AdUnitId = adUnitId;
	}

	/// <summary>Recorded; no video loads and no event says so.</summary>
	public void LoadRewardedVideo()
	{
		LoadRequests++;
	}

	public void ShowRewardedVideo()
	{
	}
}
