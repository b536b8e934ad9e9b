using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the handlers that talk to the server and the CDN (BundleHTTPHandler, GameHTTPHandler): a singleton on the
/// "SingletonManager" object that waits for one WWW at a time, frame by frame.
/// While the request runs, OnWaiting(progress) is asked every frame; returning false drops the request (the subclass
/// has then reported the error itself, e.g. by calling OnConnectError on a stall).
/// A request that ends without an error goes to OnSuccess; one that ends with www.error set goes to OnConnectError,
/// which asks the player to retry (OnRetrySendRequest) or to give up (OnCancelRequest).
/// </summary>
public abstract class HTTPHandler<T> : Singleton.MonoBehaviour<T>
	where T : MonoBehaviour
{
	// text keys of the connect error dialog
	private const string ConnectErrorMessageKey = "cannot_reach_to_network";
	private const string RetryTextKey = "retry";

	private Coroutine _waitingRoutine;

	/// <summary>Starts waiting for the request; a request still being waited for is dropped.</summary>
	protected void SendRequest(WWW www)
	{
		// Only one request is waited for; the previous one's callbacks never come.
		if (_waitingRoutine != null)
		{
			StopCoroutine(_waitingRoutine);
		}
		_waitingRoutine = StartCoroutine(WaitRequest(www));
	}

	/// <summary>Stops waiting for the request in flight, if any: none of its callbacks will be called.</summary>
	protected void AbortRequest()
	{
		if (_waitingRoutine != null)
		{
			StopCoroutine(_waitingRoutine);
			// Cleared so that a later call does not stop a finished coroutine.
			_waitingRoutine = null;
		}
	}

	private IEnumerator WaitRequest(WWW www)
	{
		while (!www.isDone)
		{
			if (!OnWaiting(www.progress))
			{
				// Cleared before returning, so no later call stops this ended coroutine.
				_waitingRoutine = null;
				www.Dispose();
				yield break;
			}
			yield return null;
		}

		// Cleared before the callbacks, so a retry's SendRequest does not stop the coroutine that
		// is calling it.
		_waitingRoutine = null;

		// An empty or null error means the request succeeded.
		if (string.IsNullOrEmpty(www.error))
		{
			OnSuccess(www);
		}
		else
		{
			Debug.LogWarning(string.Format("{0}: {1}", GetType().Name, www.error));
			OnConnectError();
		}
	}

	/// <summary>Asked every frame while the request runs, with its progress (0..1); false drops the request.</summary>
	protected virtual bool OnWaiting(float progress)
	{
		// By default the wait never drops the request.
		return true;
	}

	/// <summary>The request could not reach the server: the player chooses to retry it or to give up.</summary>
	protected virtual void OnConnectError()
	{
		// The dialog's confirm retries and its cancel gives up.
		DialogDataConfirm dialogData = new DialogDataConfirm(
			string.Empty,
			LanguageManagerExtension.ToLocalized(ConnectErrorMessageKey, "Could not reach the server."),
			OnRetrySendRequest,
			LanguageManagerExtension.ToLocalized(RetryTextKey, "Retry"),
			LanguageManagerExtension.ToLocalized(ConstantValue.Cancel, "Cancel"),
			OnCancelRequest);
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
	}

	protected abstract void OnSuccess(WWW www);

	protected abstract void OnRetrySendRequest();

	protected abstract void OnCancelRequest();
}
