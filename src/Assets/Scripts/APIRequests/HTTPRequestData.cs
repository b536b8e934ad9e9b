using System;
using Boomlagoon.JSON;

/// <summary>
/// One call to the game server, as APIHelper builds it: the full URL, the JSON body (null: a GET without a body,
/// otherwise a POST of the body) and what to do with the server's reply (see GameHTTPHandler for its shape).
/// </summary>
public class HTTPRequestData
{
	/// <summary>
	/// Either callback may be null; GameHTTPHandler then skips it.
	/// </summary>
	public HTTPRequestData(string url, JSONObject body, Action<JSONObject> onSuccess, Action<JSONObject> onFail)
	{
		Url = url;
		Body = body;
		OnSuccess = onSuccess;
		OnFail = onFail;
	}

	/// <summary>
	/// Sent exactly as given; GameHTTPHandler only adds headers to it.
	/// </summary>
	public string Url { get; private set; }

	/// <summary>The JSON body to post; null when the request has none (a GET).</summary>
	public JSONObject Body { get; private set; }

	/// <summary>Called with the reply when it says success.</summary>
	public Action<JSONObject> OnSuccess { get; private set; }

	/// <summary>Called with the reply when it says failure, or with a failure of its own when the request was given up.</summary>
	public Action<JSONObject> OnFail { get; private set; }
}
