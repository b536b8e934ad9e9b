using System.Collections;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The loading scene: the version check (the bundle code), the manifest, the bundles downloaded or taken from the
/// cache, the game data, then sign-up on the first run (the server's uuid is kept in PlayerPrefs) or sign-in, the
/// player's data, and the game scene.
/// </summary>
public class LoadingSceneController : SceneController
{
	public const string GameSceneName = "game";
	private const string UuidKey = "uuid";

	public Text ProgressText;
	public Slider ProgressSlider;

	protected override void Start()
	{
		base.Start();
		Singleton.MonoBehaviour<Analytics>.Instance.AnalyticsFlag(Analytics.Flag.EnterLoading);
		BundleHTTPHandler.Instance.Progressing += OnProgressing;
		ShowProgress("loading_check_version", 0f);
		Singleton.MonoBehaviour<BundleManager>.Instance.GetBundleCode(OnBundleCode);
	}

	private void OnDestroy()
	{
		if (BundleHTTPHandler.Instance != null)
			BundleHTTPHandler.Instance.Progressing -= OnProgressing;
	}

	private void OnProgressing(float progress)
	{
		ProgressSlider.value = progress;
	}

	private void ShowProgress(string key, float value)
	{
		ProgressText.text = key.ToLocalized(key);
		ProgressSlider.value = value;
	}

	private void ShowBundleProgress()
	{
		var bundles = Singleton.MonoBehaviour<BundleManager>.Instance;
		ProgressText.text = string.Format("{0} {1}/{2}", "loading_bundle".ToLocalized("loading_bundle"), bundles.LoadedCount, bundles.AllLoadCount);
		ProgressSlider.value = bundles.AllLoadCount == 0 ? 1f : (float)bundles.LoadedCount / bundles.AllLoadCount;
	}

	private void OnBundleCode()
	{
		Singleton.MonoBehaviour<BundleManager>.Instance.StartDownload(OnDownloaded);
	}

	private void OnDownloaded(bool done)
	{
		ShowBundleProgress();
		if (done)
			StartCoroutine(StartCacheNextFrame());
	}

	/// <summary>The cache pass starts once the download pass has let go of its callback.</summary>
	private IEnumerator StartCacheNextFrame()
	{
		yield return null;
		Singleton.MonoBehaviour<BundleManager>.Instance.StartCache(OnCached);
	}

	private void OnCached(bool done)
	{
		ShowBundleProgress();
		if (!done)
			return;
		Singleton.Normal<GameDataManager>.Instance.Initialize();
		ShowProgress("loading_sign_in", 1f);
		SignUpOrSignIn();
	}

	/// <summary>Sign-up when no uuid is kept (the first run, or one the server didn't know), else sign-in.</summary>
	private void SignUpOrSignIn()
	{
		if (string.IsNullOrEmpty(PlayerPrefs.GetString(UuidKey)))
			APIHelper.SignUp(new JSONObject(), OnSignUp, OnSignFailed);
		else
			SignIn();
	}

	private void OnSignUp(JSONObject json)
	{
		PlayerPrefs.SetString(UuidKey, json.GetString("uuid"));
		PlayerPrefs.Save();
		Singleton.MonoBehaviour<Analytics>.Instance.AnalyticsFlag(Analytics.Flag.FirstSignIn);
		SignIn();
	}

	private void SignIn()
	{
		APIHelper.SignIn(new JSONObject { { "uuid", PlayerPrefs.GetString(UuidKey) } }, OnSignIn, OnSignFailed);
	}

	private void OnSignIn(JSONObject json)
	{
		var playerData = new PlayerData();
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData = playerData;
		playerData.SetAccessToken(json.GetString("access_token"));
		StartCoroutine(LoadPlayerData(playerData, json));
	}

	private IEnumerator LoadPlayerData(PlayerData playerData, JSONObject json)
	{
		yield return StartCoroutine(playerData.LoadData(json));
		SceneManager.LoadScene(GameSceneName);
	}

	/// <summary>Signing in failed (the handler has shown why): offer to try again; a uuid the server doesn't know
	/// signs up anew.</summary>
	private void OnSignFailed(JSONObject json)
	{
		if (json != null && json.ContainsKey("code") && (errorCode.Code)(int)json.GetNumber("code") == errorCode.Code.user_uuid_none)
			PlayerPrefs.DeleteKey(UuidKey);
		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataAlert(string.Empty, "cannot_reach_to_network".ToLocalized("The server can't be reached."), SignUpOrSignIn));
	}
}
