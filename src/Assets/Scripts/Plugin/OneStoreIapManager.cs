/*
 * Wraps the OneStore plugin's Java request adapter to request payments and report the result to
 * one pending callback. Awake builds the adapter from the current Android activity and this
 * GameObject's name, with debug mode on for every server except Live. Responses come back through
 * PaymentResponse or PaymentError, and each one resolves the pending callback once.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;

public class OneStoreIapManager : Singleton.MonoBehaviour<OneStoreIapManager>
{
  private AndroidJavaObject _unityPlayerClass;
  private AndroidJavaObject _currentActivity;
  private AndroidJavaObject _iapRequestAdapter;
  private bool _debugMode { get { return !(Singleton.MonoBehaviour<Config>.Instance.Server == Config.ServerType.Live); } }

  private const string AppID = "YOUR_ONESTORE_APP_ID";
  private Action<bool> _callback;

  protected void Awake()
  {
    _unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    _currentActivity = _unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
    if (_currentActivity != null)
    {
      _iapRequestAdapter = new AndroidJavaObject(
          "com.onestore.iap.unity.RequestAdapter", gameObject.name, _currentActivity, _debugMode);
    }
  }

  protected void OnDestroy()
  {
    Destroy();
  }

  void Destroy()
  {
    if (_unityPlayerClass != null)
    {
      _unityPlayerClass.Dispose();
    }

    if (_currentActivity != null)
    {
      _currentActivity.Dispose();
    }

    if (_iapRequestAdapter != null)
    {
      _iapRequestAdapter.Dispose();
    }
  }

  /// <summary>
  /// The callback is cleared after one call, so a second response does not invoke it again.
  /// </summary>
  private void FinishRequest(bool success)
  {
    if (_callback != null)
    {
      _callback(success);
      _callback = null;
    }
  }

  /// <summary>
  /// A new request replaces any pending callback, and the earlier callback is then never called.
  /// </summary>
  public void RequestPayment(string itemID, string payload, Action<bool> callback)
  {
    _callback = callback;
    _iapRequestAdapter.Call("requestPayment", AppID, itemID, string.Empty, payload, string.Empty);
  }

  /// <summary>
  /// Success means result.code is exactly "0000"; any other code reports failure.
  /// </summary>
  public void PaymentResponse(string response)
  {
    JSONObject json = JSONObject.Parse(response);
    json = json.GetObject("result");
    FinishRequest(json.GetString("code") == "0000");
  }

  public void PaymentError(string message)
  {
    Debug.Log("PaymentError : " + message);
    FinishRequest(false);
  }
}
