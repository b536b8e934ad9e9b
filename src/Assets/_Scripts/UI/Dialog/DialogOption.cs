/*
 * Drives the options dialog. Start fills every label with localized text plus the player ID and
 * the store-specific version, and Build reads saved preferences, managers and Config to show each
 * setting's state. Most click handlers play a button sound and then either push another dialog
 * onto DialogManager or flip a setting, save it and refresh its indicator object. The screen
 * saver, tip text and data reset changes happen only inside a confirm dialog's callback. Server
 * calls continue in OnSuccessReset and OnSuccessGetRecommendCountFromServer, and
 * PlayerData.EventArguments is shared with the recommender dialogs.
 */
using System;
using Boomlagoon.JSON;
using com.vitiglobal.cashtree.sdk;
using Facebook.Unity;
using SA.Pattern;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class DialogControllerOptionSetting : DialogController
{
	public Text Title;

	public Text PlayerIDText;

	public Text VersionText;

	public Text NoticeText;

	public Text InfoText;

	public Text PublicPageText;

	public Text CouponText;

	public Text BgmText;

	public Text EffectSoundText;

	public Text LanguageText;

	public Text ContactText;

	public Text PushText;

	public Text LowPowerModeText;

	public Text ScreenSaverModeText;

	public Text AccountLinkageText;

	public Text ResetUserData;

	public Text DailyRewardText;

	public Text TipTextModeText;

	public Text GetVerifyAccountCodeText;

	public Text ApplyVerifyAccountCodeText;

	public Text FacebookInviteText;

	/// <summary>
	/// The next six objects are indicators that are active when their setting is muted or switched
	/// off: push and both sound objects follow the mute flag, while low power, screen saver and tip
	/// text follow the negated enabled flag.
	/// </summary>
	public GameObject PushSetting;

	public GameObject BGMSoundSetting;

	public GameObject EffectSoundSetting;

	public GameObject LowPowerModeSetting;

	public GameObject ScreenSaverModeSetting;

	public GameObject TipTextModeSetting;

	public GameObject ChangeServer;

	public GameObject ChangeLanguage;

	public GameObject Coupon;

	/// <summary>
	/// Shown only when Config enables recommenders and the player's event slot 2 is not "t"; see
	/// Build.
	/// </summary>
	public GameObject InputRecommander;

	public GameObject RecommanderReward;

	public Toggle BGMMuteToggle;

	public Toggle LowPowerModeToggle;

	/// <summary>
	/// Mirrors the "push_mute" preference; Build loads it and OnClickSetPush flips and saves it.
	/// </summary>
	public bool IsPushMuted;

	protected override void Start()
	{
		base.Start();
		this.Title.text = "option_setting_title".ToLocalized(string.Empty);
		this.PlayerIDText.text = string.Format("ID : {0}", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID);
		// Version is an array indexed by the Store enum's integer value, so each store type needs
		// an entry there.
		this.VersionText.text = "Ver : " + Singleton.MonoBehaviour<Config>.Instance.Version[(int)Singleton.MonoBehaviour<Config>.Instance.Store];
		this.PublicPageText.text = "option_page".ToLocalized(string.Empty);
		this.NoticeText.text = "option_naver_cafe".ToLocalized(string.Empty);
		this.InfoText.text = "option_info".ToLocalized(string.Empty);
		this.CouponText.text = "option_coupon".ToLocalized(string.Empty);
		this.BgmText.text = "option_bgm".ToLocalized(string.Empty);
		this.EffectSoundText.text = "option_effect_sound".ToLocalized(string.Empty);
		this.LanguageText.text = "option_language".ToLocalized(string.Empty);
		this.ContactText.text = "option_contact".ToLocalized(string.Empty);
		this.PushText.text = "option_push".ToLocalized(string.Empty);
		this.AccountLinkageText.text = "account_linakge".ToLocalized(string.Empty);
		this.LowPowerModeText.text = "low_power_mode".ToLocalized(string.Empty);
		this.ScreenSaverModeText.text = "screen_saver_mode".ToLocalized(string.Empty);
		this.ResetUserData.text = "reset_user_data".ToLocalized(string.Empty);
		this.DailyRewardText.text = "str_daily_reward".ToLocalized(string.Empty);
		this.TipTextModeText.text = "tip_text_mode".ToLocalized(string.Empty);
		this.GetVerifyAccountCodeText.text = "option_account_key_generate".ToLocalized(string.Empty);
		this.ApplyVerifyAccountCodeText.text = "option_account_key_input".ToLocalized(string.Empty);
		this.FacebookInviteText.text = "facebook_invite".ToLocalized(string.Empty);
	}

	public override void Build(DialogData data)
	{
		// Build runs each time the dialog is shown, so indicators always reflect the current saved
		// and manager state rather than what Start saw.
		this.IsPushMuted = PlayerPrefsX.GetBool("push_mute", false);
		this.PushSetting.SetActive(this.IsPushMuted);
		this.BGMSoundSetting.SetActive(BGMSoundManager.Mute);
		this.EffectSoundSetting.SetActive(EffectSoundManager.Mute);
		this.LowPowerModeSetting.SetActive(!FrameRateManager.LowPowerMode);
		this.ScreenSaverModeSetting.SetActive(!Singleton.MonoBehaviour<ScreenSaverPopUpManager>.Instance.ActiveScreenSaveMode);
		this.TipTextModeSetting.SetActive(!Singleton.MonoBehaviour<TipManager>.Instance.Active);
		this.Coupon.SetActive(Singleton.MonoBehaviour<Config>.Instance.Coupon);
		this.InputRecommander.SetActive(Singleton.MonoBehaviour<Config>.Instance.Recommander);
		this.RecommanderReward.SetActive(Singleton.MonoBehaviour<Config>.Instance.Recommander);
		// Fennerix and DrasaRio are treated as one group here, in the contact subject and in
		// GetContactText.
		bool isSoutheastBuild = Singleton.MonoBehaviour<Config>.Instance.Build == Config.BuildType.Fennerix || Singleton.MonoBehaviour<Config>.Instance.Build == Config.BuildType.DrasaRio;
		bool isLiveServer = Singleton.MonoBehaviour<Config>.Instance.Server == Config.ServerType.Live;
		// Server switching appears only on the live server and never for those two builds; for
		// example, DrasaRio on Live hides it, and a non-southeast build on Live shows it.
		this.ChangeServer.SetActive(!isSoutheastBuild && isLiveServer);
		// This overrides the Config-based state set above: with null EventArguments the input is
		// hidden; otherwise it stays active only if it was already active in the hierarchy and
		// slot 2 is not "t".
		if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.EventArguments == null)
		{
			this.InputRecommander.SetActive(false);
		}
		else
		{
			this.InputRecommander.SetActive(this.InputRecommander.activeInHierarchy && string.Compare(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.EventArguments[2], "t") != 0);
		}
	}

	public void OnClickPublicPage()
	{
		Application.OpenURL(Singleton.MonoBehaviour<Config>.Instance.PublicPageURL);
	}

	public void OnClickInfo()
	{
		DialogData dialog = new DialogDataMyInfo();
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	/// <summary>
	/// Achievements are shown only on Android; when not yet connected, the callback is subscribed
	/// before Connect so it can run once the player connects.
	/// </summary>
	public void OnClickGooglePlayAchievement()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		if (Singleton<GooglePlayConnection>.Instance.IsConnected)
		{
			Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
		}
		else
		{
			GooglePlayConnection.ActionPlayerConnected += this.ShowAchievemnetOnConnected;
			Singleton<GooglePlayConnection>.Instance.Connect();
		}
	}

	public void OnClickEnterCoupon()
	{
		UISoundController.Play(UISoundType.Button);
		// The callback passed here runs from the coupon input dialog; it tells the player the item
		// went to the mailbox and lights the mailbox badge.
		DialogData dialog = new DialogDataInputField(DialogDataInputField.InputFieldType.CouponInput, delegate(JSONObject json)
		{
			DialogData alert = new DialogDataAlert(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("cash_item_move_to_mailbox", string.Empty), null);
			Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
			// The cast yields null outside the game scene, so the badge is set only when a
			// GameSceneController is current.
			GameSceneController gameScene = SceneController.CurrentSceneController() as GameSceneController;
			if (gameScene != null)
			{
				gameScene.topNavigation.SetMailBoxNewImage(true);
			}
		}, null);
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void OnClickSetPush()
	{
		UISoundController.Play(UISoundType.Button);
		// Toggle, refresh the indicator, then persist, so the next Build loads the same state.
		this.IsPushMuted = !this.IsPushMuted;
		this.PushSetting.SetActive(this.IsPushMuted);
		PlayerPrefsX.SetBool("push_mute", this.IsPushMuted);
	}

	public void OnClickBgmSetting()
	{
		UISoundController.Play(UISoundType.Button);
		// The flag is flipped first and then saved as 1 or 0; unmuting also calls MuteOff before
		// saving.
		BGMSoundManager.Mute = !BGMSoundManager.Mute;
		if (BGMSoundManager.Mute)
		{
			PlayerPrefs.SetInt(ConstantValue.BGMSoundMute, 1);
		}
		else
		{
			BGMSoundManager.MuteOff();
			PlayerPrefs.SetInt(ConstantValue.BGMSoundMute, 0);
		}
		this.BGMSoundSetting.SetActive(BGMSoundManager.Mute);
	}

	public void OnClickEffectSoundSetting()
	{
		UISoundController.Play(UISoundType.Button);
		// Same pattern as the music toggle, without any extra call on unmute.
		EffectSoundManager.Mute = !EffectSoundManager.Mute;
		if (EffectSoundManager.Mute)
		{
			PlayerPrefs.SetInt(ConstantValue.EffectSoundMute, 1);
		}
		else
		{
			PlayerPrefs.SetInt(ConstantValue.EffectSoundMute, 0);
		}
		this.EffectSoundSetting.SetActive(EffectSoundManager.Mute);
	}

	public void OnClickLowPowerMode()
	{
		UISoundController.Play(UISoundType.Button);
		// The indicator shows while low power mode is off.
		FrameRateManager.LowPowerMode = !FrameRateManager.LowPowerMode;
		this.LowPowerModeSetting.SetActive(!FrameRateManager.LowPowerMode);
	}

	public void OnClickScreenSaverMode()
	{
		UISoundController.Play(UISoundType.Button);
		string title = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("screen_saver_mode_title", string.Empty);
		string text = null;
		// The message is picked from the current state before any change: an inactive screen saver
		// shows the "on" text. The flip itself happens only if the player confirms.
		if (!Singleton.MonoBehaviour<ScreenSaverPopUpManager>.Instance.ActiveScreenSaveMode)
		{
			text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("screen_saver_mode_on", string.Empty);
		}
		else
		{
			text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("screen_saver_mode_off", string.Empty);
		}
		DialogData dialog = new DialogDataConfirm(title, text, delegate()
		{
			Singleton.MonoBehaviour<ScreenSaverPopUpManager>.Instance.ActiveScreenSaveMode = !Singleton.MonoBehaviour<ScreenSaverPopUpManager>.Instance.ActiveScreenSaveMode;
			this.ScreenSaverModeSetting.SetActive(!Singleton.MonoBehaviour<ScreenSaverPopUpManager>.Instance.ActiveScreenSaveMode);
		}, null, string.Empty, null);
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void OnClickSetLanguage()
	{
		UISoundController.Play(UISoundType.Button);
		DialogData dialog = new DialogDataChangeLanguage();
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void OnClickContact()
	{
		UISoundController.Play(UISoundType.Button);
		// Mail is composed only after the caution dialog is confirmed, through OnConfirmContact.
		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataConfirm(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_caution_contact_us", string.Empty), new Action(this.OnConfirmContact), string.Empty, string.Empty, null));
	}

	private void OnConfirmContact()
	{
		UISoundController.Play(UISoundType.Button);
		string subjectKey = string.Empty;
		// Talvotor builds and the southeast builds get different subject keys; any other build
		// passes an empty key with "Game Question" as the second argument.
		if (Singleton.MonoBehaviour<Config>.Instance.Build == Config.BuildType.KoreaTalvotor || Singleton.MonoBehaviour<Config>.Instance.Build == Config.BuildType.GlobalTalvotor)
		{
			subjectKey = "str_game_questions";
		}
		else if (Singleton.MonoBehaviour<Config>.Instance.Build == Config.BuildType.Fennerix || Singleton.MonoBehaviour<Config>.Instance.Build == Config.BuildType.DrasaRio)
		{
			subjectKey = "southeast_game_question_subject";
		}
		string subject = subjectKey.ToLocalized("Game Question");
		string contactText = DialogControllerOptionSetting.GetContactText();
		UM_ShareUtility.SendMail(subject, contactText, Singleton.MonoBehaviour<Config>.Instance.CSMailAdress);
	}

	/// <summary>
	/// Formats the localized "str_contact_qa_profile" string with seven values in order: player ID,
	/// server name, app version, store label, OS, device model and current language. The OS string
	/// is cut at the first " / ", so "Android OS 9 / API-28" becomes "Android OS 9"; without that
	/// separator it is kept whole.
	/// </summary>
	public static string GetContactText()
	{
		string operatingSystem = SystemInfo.operatingSystem;
		int separatorIndex = operatingSystem.IndexOf(" / ");
		if (separatorIndex != -1)
		{
			operatingSystem = operatingSystem.Substring(0, separatorIndex);
		}
		// Southeast builds report their build name, and all others report the server selected by
		// language.
		string serverName = (Singleton.MonoBehaviour<Config>.Instance.Build == Config.BuildType.Fennerix || Singleton.MonoBehaviour<Config>.Instance.Build == Config.BuildType.DrasaRio) ? Singleton.MonoBehaviour<Config>.Instance.Build.ToString() : Singleton.MonoBehaviour<Config>.Instance.SelectedServerByLanguage.ToString();
		string result = string.Format("str_contact_qa_profile".ToLocalized(string.Empty), new object[]
		{
			Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID,
			serverName,
			Application.version,
			(Application.platform != RuntimePlatform.IPhonePlayer) ? ((Singleton.MonoBehaviour<Config>.Instance.Store != Config.StoreType.One) ? "str_playstore".ToLocalized(string.Empty) : "str_onestore".ToLocalized(string.Empty)) : "str_appstore".ToLocalized(string.Empty),
			operatingSystem,
			SystemInfo.deviceModel,
			Singleton.Normal<LanguageManager>.Instance.CurrentLanguage.ToString()
		});
		return result;
	}

	public void OnClickCloseBtn()
	{
		UISoundController.Play(UISoundType.Button);
		// Unlike the recommender dialog's close, this uses PopTargetedDialogOnce for the Option
		// type.
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialogOnce(DialogType.Option);
	}

	public void OnClickAccountLinkageButton()
	{
		UISoundController.Play(UISoundType.Button);
		DialogData dialog = new DialogDataAccountLinkage();
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void OnClickNaverPlug()
	{
		UISoundController.Play(UISoundType.Button);
		GLink.sharedInstance().executeHome();
	}

	public void OnClickRegistRecommender()
	{
		UISoundController.Play(UISoundType.Button);
		DialogData dialog = new DialogDataRegistRecommender();
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void OnClickShowRecommenderCode()
	{
		UISoundController.Play(UISoundType.Button);
		APIHelper.GetRecommenderCountFromServer(new Action<JSONObject>(this.OnSuccessGetRecommendCountFromServer), new Action<JSONObject>(this.OnFailedGetRecommendCountFromServer));
	}

	/// <summary>
	/// On Android the handler removes itself from ActionPlayerConnected before showing the UI, so a
	/// single subscription shows the board once.
	/// </summary>
	public void ShowLeaderboardOnConnected()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
			Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI();
			break;
		case RuntimePlatform.Android:
			GooglePlayConnection.ActionPlayerConnected -= this.ShowLeaderboardOnConnected;
			Singleton<GooglePlayManager>.Instance.ShowLeaderBoardsUI();
			break;
		}
	}

	/// <summary>
	/// Same self-unsubscribing pattern as the leaderboard handler; OnClickGooglePlayAchievement is
	/// what subscribes it.
	/// </summary>
	public void ShowAchievemnetOnConnected()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
			Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
			break;
		case RuntimePlatform.Android:
			GooglePlayConnection.ActionPlayerConnected -= this.ShowAchievemnetOnConnected;
			Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
			break;
		}
	}

	public void OnClickResetData()
	{
		UISoundController.Play(UISoundType.Button);
		// Reset takes two confirmations: this dialog's confirm calls ResetDataCalled, which pushes
		// a second confirm, and only that one sends the request.
		DialogData data = new DialogDataConfirm("title_user_data_reset".ToLocalized(string.Empty), string.Format("{0}\n\n{1}", "caution_user_data_reset".ToLocalized(string.Empty), "desc_user_data_reset".ToLocalized(string.Empty)), new Action(this.ResetDataCalled), "reset_user_data".ToLocalized(string.Empty), string.Empty, null);
		Singleton.Normal<DialogManager>.Instance.PushFirst(data);
	}

	private void ResetDataCalled()
	{
		DialogData data = new DialogDataConfirm(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("re_caution_title_user_data_reset", string.Empty), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("re_caution_desc_user_data_reset", string.Empty), delegate()
		{
			// The request always carries the stored uuid. It adds the saved game service ID as
			// game_center_id on iPhone, or as google_plus_id on Android only when a Google Play
			// player object exists.
			JSONObject requestJson = new JSONObject();
			requestJson.Add("uuid", PlayerPrefs.GetString("uuid"));
			switch (Application.platform)
			{
			case RuntimePlatform.IPhonePlayer:
				if (PlayerPrefs.HasKey(ConstantValue.GameServiceIDKey))
				{
					requestJson.Add("game_center_id", PlayerPrefs.GetString(ConstantValue.GameServiceIDKey));
				}
				break;
			case RuntimePlatform.Android:
				if (PlayerPrefs.HasKey(ConstantValue.GameServiceIDKey) && Singleton<GooglePlayManager>.Instance.player != null)
				{
					requestJson.Add("google_plus_id", PlayerPrefs.GetString(ConstantValue.GameServiceIDKey));
				}
				break;
			}
			// The analytics snapshot is taken before the request, while the player data still
			// exists.
			Singleton.MonoBehaviour<Analytics>.Instance.SetDataBeforeReset();
			APIHelper.ResetPlayerData(requestJson, new Action<JSONObject>(this.OnSuccessReset), new Action<JSONObject>(this.OnFailedReset));
		}, string.Empty, string.Empty, null);
		Singleton.Normal<DialogManager>.Instance.PushFirst(data);
	}

	public void OnClickAttendanceReward()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataDailyAttendance(null));
	}

	public void OnClickTipTextSetting()
	{
		UISoundController.Play(UISoundType.Button);
		string title = "tip_text_mode_title".ToLocalized("[Tip message setting]");
		string text = null;
		if (!Singleton.MonoBehaviour<TipManager>.Instance.Active)
		{
			text = "tip_text_mode_on".ToLocalized(string.Empty);
		}
		else
		{
			text = "tip_text_mode_off".ToLocalized(string.Empty);
		}
		DialogData dialog = new DialogDataConfirm(title, text, delegate()
		{
			Singleton.MonoBehaviour<TipManager>.Instance.Active = !Singleton.MonoBehaviour<TipManager>.Instance.Active;
			this.TipTextModeSetting.SetActive(!Singleton.MonoBehaviour<TipManager>.Instance.Active);
		}, null, string.Empty, null);
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void OnClickGetAccountVerifyingCode()
	{
		DialogData dialog = new DialogDataShowAccountVerifyingCode();
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void OnClickApplyAccountVerifyingCode()
	{
		DialogData dialog = new DialogDataInputField(DialogDataInputField.InputFieldType.AcountVerifyingCodeInput, null, null);
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void OnClickFacebookInvite()
	{
		UISoundController.Play(UISoundType.Button);
		// When the SDK is not ready, FacebookInvite is passed as the init callback, so the invite
		// starts after initialization instead of failing.
		if (FB.IsInitialized)
		{
			this.FacebookInvite();
		}
		else
		{
			FB.Init(new InitDelegate(this.FacebookInvite), null, null);
		}
	}

	private void FacebookInvite()
	{
		FB.Mobile.AppInvite(new Uri(Singleton.MonoBehaviour<Config>.Instance.FacebookMeURL), new Uri(Singleton.MonoBehaviour<Config>.Instance.StorageUrl + "images/title_image.png"), delegate(IAppInviteResult res)
		{
			// The invitation event is tracked only when the result carries no error text.
			if (string.IsNullOrEmpty(res.Error))
			{
				Cashtree.TrackEventCustom("FacebookInvitation", new string[0]);
			}
		});
	}

	public void OnClickChangeServer()
	{
		DialogData dialog = new DialogDataChangeServer();
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void OnSuccessReset(JSONObject json)
	{
		// Game time is stopped, and every saved preference is deleted and flushed to disk. The app
		// then quits when the player closes the result alert, so nothing runs on the wiped state.
		Time.timeScale = 0f;
		PlayerPrefs.SetString(ConstantValue.PlayerDataGold, "0");
		PlayerPrefs.DeleteKey(ConstantValue.PlayerDataGold);
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		Singleton.MonoBehaviour<Analytics>.Instance.AnalyticsByReset();
		DialogData dialog = new DialogDataAlert(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("result_user_data_reset", string.Empty), delegate()
		{
			UnityEngine.Application.Quit();
		});
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void OnFailedReset(JSONObject json)
	{
	}

	public void OnSuccessGetRecommendCountFromServer(JSONObject json)
	{
		if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.EventArguments != null)
		{
			// The server count is stored as text in slot 1 before the show-code dialog opens, for
			// example a count of 3 becomes "3". The cast to int drops any fractional part, and
			// nothing is stored when EventArguments is null.
			Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.EventArguments[1] = ((int)json["result"].Obj["count"].Number).ToString();
		}
		DialogData dialog = new DialogDataShowRecommenderCode();
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
	}

	public void OnFailedGetRecommendCountFromServer(JSONObject json)
	{
	}

	public override void OnClose()
	{
		base.OnClose();
	}
}
