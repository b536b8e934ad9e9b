using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// Sends the game server's calls (APIHelper builds every one) one after another, in the order they were asked.
///
/// Request: a GET of the URL when the HTTPRequestData has no body, else a POST of the body as JSON
/// (Content-Type: application/json). Every request but the BEFORE_SIGNIN ones (sign-up, sign-in) carries the signed-in
/// player's credentials in two headers:
///   Access-Token: PlayerData.AccessToken (set by PlayerData.SetAccessToken after the sign-in)
///   Sign:         Signature, the lower-case hex SHA-256 of the UTF-8 access token (Analytics sends it too)
///
/// Reply: HTTP 200 with one JSON object.
///   success: {"success": true, ...the call's own keys at the top level ("result", "currency", "gem", ...)}
///   failure: {"success": false, "code": N, "message": "..."} where N is an errorCode.Code and message an optional text
/// The whole object goes to onSuccess when "success" is true, else to onFail. A failure carrying a "code" is also shown
/// to the player in an alert with errorCode's message for that code. A reply that is not a JSON object counts as a
/// failure without a code.
///
/// While a request that is not NO_WAIT runs, the in-game loading dialog is shown. A request that can't reach the server
/// (a transport error, or no reply within MAX_WAIT_TIME seconds) asks the player to retry it or to give it up; given up,
/// its onFail gets {"success": false} and the next request goes.
/// </summary>
public class GameHTTPHandler : HTTPHandler<GameHTTPHandler>
{
	public enum REQUEST_TYPE
	{
		NORMAL,         // a call of the signed-in player, who waits for it (loading dialog)
		BEFORE_SIGNIN,  // sign-up and sign-in: there is no access token yet
		NO_WAIT,        // a call the player doesn't wait for (syncs, chat): no loading dialog
	}

	public const string AccessTokenHeader = "Access-Token";
	public const string SignatureHeader = "Sign";

	/// <summary>
	/// Seconds of real time (Time.realtimeSinceStartup), counted afresh from every send, a retry
	/// included.
	/// </summary>
	const float MAX_WAIT_TIME = 20f;

	private class Request
	{
		public Request(HTTPRequestData data, REQUEST_TYPE type)
		{
			Data = data;
			Type = type;
		}

		public HTTPRequestData Data { get; private set; }
		public REQUEST_TYPE Type { get; private set; }
	}

	private readonly Queue<Request> _requests = new Queue<Request>();
	private Request _currentRequest;
	private float _sentTime;
	private bool _isLoadingShown;

	/// <summary>The signed-in player's signature: the lower-case hex SHA-256 of the access token; empty before the sign-in.</summary>
	public string Signature
	{
		get
		{
			string accessToken = AccessToken;
			if (string.IsNullOrEmpty(accessToken))
				return string.Empty;

			using (SHA256 sha256 = SHA256.Create())
			{
				byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(accessToken));
				// Two hex digits per byte: 64 characters for the 32-byte SHA-256 hash.
				StringBuilder builder = new StringBuilder(hash.Length * 2);
				for (int i = 0; i < hash.Length; ++i)
				{
					// "x2" pads to two lower-case digits, so byte 10 gives "0a", not "a".
					builder.Append(hash[i].ToString("x2"));
				}
				return builder.ToString();
			}
		}
	}

	private static string AccessToken
	{
		get
		{
			MainGameManager manager = Singleton.MonoBehaviour<MainGameManager>.Instance;
			// Null until the manager and its PlayerData exist.
			if (manager == null || manager.PlayerData == null)
				return null;
			return manager.PlayerData.AccessToken;
		}
	}

	/// <summary>Queues the request; it is sent when the ones asked before it have ended.</summary>
	public void SendRequest(HTTPRequestData data, REQUEST_TYPE type = REQUEST_TYPE.NORMAL)
	{
		_requests.Enqueue(new Request(data, type));
		// Start sending only when nothing is in flight; otherwise FinishCurrentRequest sends this
		// one once those ahead of it end.
		if (_currentRequest == null)
		{
			SendNextRequest();
		}
	}

	/// <summary>Drops every queued request and the one in flight: none of their callbacks will be called.</summary>
	public void ClearRequest()
	{
		_requests.Clear();
		if (_currentRequest != null)
		{
			AbortRequest();
			_currentRequest = null;
		}
		HideLoading();
	}

	private void SendNextRequest()
	{
		if (_requests.Count == 0)
		{
			HideLoading();
			return;
		}

		_currentRequest = _requests.Dequeue();
		SendCurrentRequest();
	}

	private void SendCurrentRequest()
	{
		// Hides a loading dialog left up by the request before, so a NO_WAIT call never keeps it
		// on screen.
		if (_currentRequest.Type == REQUEST_TYPE.NO_WAIT)
			HideLoading();
		else
			ShowLoading();

		Dictionary<string, string> headers = new Dictionary<string, string>();
		if (_currentRequest.Type != REQUEST_TYPE.BEFORE_SIGNIN)
		{
			// Before the player data exists, both headers go out with empty values rather than
			// being left out.
			headers[AccessTokenHeader] = AccessToken ?? string.Empty;
			headers[SignatureHeader] = Signature;
		}

		byte[] postData = null;
		if (_currentRequest.Data.Body != null)
		{
			headers["Content-Type"] = "application/json";
			postData = Encoding.UTF8.GetBytes(_currentRequest.Data.Body.ToString());
		}

		// Reset on every send, so a retried request gets the full MAX_WAIT_TIME again.
		_sentTime = Time.realtimeSinceStartup;
		SendRequest(new WWW(_currentRequest.Data.Url, postData, headers));
	}

	protected override bool OnWaiting(float progress)
	{
		// A reply slower than MAX_WAIT_TIME is handled like a transport error, and the player is
		// asked to retry or give up.
		if (Time.realtimeSinceStartup - _sentTime >= MAX_WAIT_TIME)
		{
			OnConnectError();
			return false;
		}
		return true;
	}

	protected override void OnSuccess(WWW www)
	{
		JSONObject reply = JSONObject.Parse(www.text);
		if (reply == null)
		{
			Debug.LogWarning(string.Format("GameHTTPHandler: the reply of {0} is not a JSON object", _currentRequest.Data.Url));
			reply = CreateFailReply();
		}

		// A reply without a "success" key counts as a failure.
		bool success = reply.ContainsKey("success") && reply.GetBoolean("success");
		if (!success && reply.ContainsKey("code"))
		{
			ShowErrorCode(reply);
		}

		FinishCurrentRequest(reply, success);
	}

	protected override void OnConnectError()
	{
		// the player chooses now: no loading dialog over the question
		HideLoading();
		base.OnConnectError();
	}

	protected override void OnRetrySendRequest()
	{
		// ClearRequest may have dropped the request while the player was being asked; then there
		// is nothing to retry.
		if (_currentRequest == null)
			return;

		SendCurrentRequest();
	}

	protected override void OnCancelRequest()
	{
		// Nothing is left to give up once ClearRequest has dropped the request.
		if (_currentRequest == null)
			return;

		FinishCurrentRequest(CreateFailReply(), false);
	}

	/// <summary>Hands the reply to the request's callback, then sends the next request.</summary>
	private void FinishCurrentRequest(JSONObject reply, bool success)
	{
		// Kept because a callback may send or clear requests and so change _currentRequest.
		Request finished = _currentRequest;

		// A throwing callback is only logged, so the queue still moves on.
		try
		{
			if (success)
			{
				if (finished.Data.OnSuccess != null)
					finished.Data.OnSuccess(reply);
			}
			else
			{
				if (finished.Data.OnFail != null)
					finished.Data.OnFail(reply);
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}

		// a callback may have cleared the queue (and asked anew): then the queue has moved on already
		if (_currentRequest == finished)
		{
			_currentRequest = null;
			SendNextRequest();
		}
	}

	private void ShowErrorCode(JSONObject reply)
	{
		// The number is truncated to int: 3.0 gives code 3.
		errorCode.Code code = (errorCode.Code)(int)reply.GetNumber("code");
		string message = errorCode.ErrorMessage(code);
		// The alert text falls back from errorCode's message to the server's "message", then to
		// the code's enum name.
		if (string.IsNullOrEmpty(message))
		{
			message = reply.ContainsKey("message") ? reply.GetString("message") : code.ToString();
		}

		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataAlert(string.Empty, message, null));
	}

	private static JSONObject CreateFailReply()
	{
		JSONObject reply = new JSONObject();
		reply.Add("success", false);
		return reply;
	}

	private void ShowLoading()
	{
		// The flag keeps a single loading dialog pushed across back-to-back requests.
		if (_isLoadingShown)
			return;

		_isLoadingShown = true;
		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataInGameLoading());
	}

	private void HideLoading()
	{
		if (!_isLoadingShown)
			return;

		_isLoadingShown = false;
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.InGameLoading);
	}
}
