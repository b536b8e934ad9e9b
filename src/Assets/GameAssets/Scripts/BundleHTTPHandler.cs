/*
 * Fetches three kinds of remote data, one at a time: the manifest URL, the manifest file under the
 * bundle code's folder, and bundles loaded from cache or downloaded with a hash check. Each public
 * entry point stores the caller's callback and a request key in shared fields, resets the stall
 * timer and hands a WWW to SendRequest. OnWaiting turns unchanged progress into a timeout.
 * OnRetrySendRequest rebuilds the same request from the stored key. OnSuccess passes the finished
 * WWW to the stored callback, and OnCancelRequest quits the application.
 */
using UnityEngine;

public class BundleHTTPHandler : HTTPHandler<BundleHTTPHandler>
{
    public event System.Action<float> Progressing = delegate (float a) { };

    const float MAX_WAIT_TIME = 20f;

    System.Action<WWW> _completeCallback;
    /// <summary>
    /// The key is "1" for the manifest URL, "2" for the manifest file, or a bundle name. The hash
    /// is used only for bundle requests, so retries can rebuild any of the three.
    /// </summary>
    System.Collections.Generic.KeyValuePair<string, Hash128> _currentRequest;
    /// <summary>
    /// Seconds left before a stalled download counts as failed. It is reset to MAX_WAIT_TIME
    /// whenever progress changes or a request starts.
    /// </summary>
    float _waitTime;
    float _lastProgress;
    TapjoyUnity.TJPlacement PlacementAppClose;
    
    #region 번들코드 받아오기
    public void GetBundleCode(System.Action<WWW> completeCallback)
    {
        _completeCallback = completeCallback;
        _currentRequest = new System.Collections.Generic.KeyValuePair<string, Hash128>("1", default(Hash128));
        _waitTime = MAX_WAIT_TIME;
        _lastProgress = 0;

        SendRequest(new WWW(Singleton.MonoBehaviour<Config>.Instance.ManifestUrl));
    }
    #endregion

    #region 매니패스트 다운로드
    /// <summary>
    /// 매니패스트 다운로드, 성공시 completeCallback 실행
    /// </summary>
    public void DownloadManifest(System.Action<WWW> completeCallback)
    {
        _completeCallback = completeCallback;
        _currentRequest = new System.Collections.Generic.KeyValuePair<string, Hash128>("2", default(Hash128));
        _waitTime = MAX_WAIT_TIME;
        _lastProgress = 0;

		SendRequest(new WWW(Singleton.MonoBehaviour<Config>.Instance.BundleUrl + Singleton.MonoBehaviour<BundleManager>.Instance.BundleCode + "/" + BundleManager.BundleName));
    }
    #endregion

    /// <summary>
    /// 캐싱된 번들 우선 사용해서 다운로드, 성공시 completeCallback 실행
    /// </summary>
    public void CacheOrDownloadBundle(string bundleName, Hash128 bundleHash, System.Action<WWW> completeCallback)
    {
        _completeCallback = completeCallback;
        _currentRequest = new System.Collections.Generic.KeyValuePair<string, Hash128>(bundleName, bundleHash);
        _waitTime = MAX_WAIT_TIME;
        _lastProgress = 0;

        SendRequest(WWW.LoadFromCacheOrDownload(Singleton.MonoBehaviour<Config>.Instance.BundleUrl + Singleton.MonoBehaviour<BundleManager>.Instance.BundleCode + "/" + bundleName, bundleHash));
    }

    /// <summary>
    /// Progress that stays the same uses up the wait time by Time.deltaTime per call. For example,
    /// if progress stays at 0.4 for 20 seconds, the timer reaches 0, OnConnectError runs and false
    /// is returned. Any new value, such as 0.41, resets the timer to 20. Listeners of Progressing
    /// are told only while the timer is still running.
    /// </summary>
    protected override bool OnWaiting(float progress)
    {
        if (_lastProgress == progress)
        {
            _waitTime -= Time.deltaTime;
        }
        else
        {
            _lastProgress = progress;
            _waitTime = MAX_WAIT_TIME;
        }

        if (_waitTime <= 0)
        {
            OnConnectError();
            return false;
        }
        else
        {
            Progressing(progress);
        }

        return true;
    }

    protected override void OnSuccess(WWW www)
    {
        if (_completeCallback != null)
            _completeCallback(www);
    }

    /// <summary>
    /// The timers are reset first so that the resent request gets the full wait time instead of
    /// inheriting an expired one.
    /// </summary>
    protected override void OnRetrySendRequest()
    {
        _waitTime = MAX_WAIT_TIME;
        _lastProgress = 0;

        switch (_currentRequest.Key)
        {
            case "1":
                SendRequest(new WWW(Singleton.MonoBehaviour<Config>.Instance.ManifestUrl));
                return;

            case "2":
                SendRequest(new WWW(Singleton.MonoBehaviour<Config>.Instance.BundleUrl + Singleton.MonoBehaviour<BundleManager>.Instance.BundleCode + "/" + BundleManager.BundleName));
                return;

            default:
                // An empty key matches no known request, so nothing is resent.
                if (!string.IsNullOrEmpty(_currentRequest.Key))
                {
                    SendRequest(WWW.LoadFromCacheOrDownload(Singleton.MonoBehaviour<Config>.Instance.BundleUrl + Singleton.MonoBehaviour<BundleManager>.Instance.BundleCode + "/" + _currentRequest.Key, _currentRequest.Value));
                }
                return;
        }
    }

    protected override void OnCancelRequest()
    {
        // Cancelling a failed download ends the application rather than continuing without data.
        Application.Quit();
    }
}
