using System;
using TapjoyUnity;

/// <summary>
/// The Tapjoy CPI (install offer) placement of a build: the shop's CPI item shows it when its content is ready.
/// </summary>
public class TapjoyWrapper
{
	private TJPlacement _placement;
	private Action _onFinish;
	private Action _onFail;

	public bool contentIsReadyForPlacement
	{
		get { return _placement != null && _placement.IsContentReady(); }
	}

	public static TapjoyWrapper Create(Config.BuildType build, Config.ServerType server)
	{
		var wrapper = new TapjoyWrapper();
		wrapper._placement = TJPlacement.CreatePlacement(string.Format("cpi_{0}_{1}", build, server).ToLower());
		wrapper._placement.RequestContent();
		TJPlacement.OnVideoComplete += wrapper.OnFinished;
		TJPlacement.OnVideoError += wrapper.OnFailed;
		return wrapper;
	}

	/// <summary>Shows the offer; onFinish when it is watched, onFail when it can't be shown.</summary>
	public void RequestClicked(Action onFinish, Action onFail)
	{
		if (!contentIsReadyForPlacement)
		{
			if (onFail != null)
				onFail();
			return;
		}
		_onFinish = onFinish;
		_onFail = onFail;
		_placement.ShowContent();
	}

	private void OnFinished(TJPlacement placement)
	{
		if (placement != _placement || _onFinish == null)
			return;
		var callback = _onFinish;
		_onFinish = _onFail = null;
		_placement.RequestContent();
		callback();
	}

	private void OnFailed(TJPlacement placement, string error)
	{
		if (placement != _placement || _onFail == null)
			return;
		var callback = _onFail;
		_onFinish = _onFail = null;
		_placement.RequestContent();
		callback();
	}
}
