/*
 * Drives the account linkage dialog, which ties the player's account to Google Play or Game Center
 * through the game service manager, or to Facebook through its SDK. Build sets localized texts,
 * and SetSNSLinkedButtonsText labels and enables the buttons from the platform the player is
 * linked to. Each link click first synchronizes achievements, then gets a platform user ID through
 * event or SDK callbacks. It stores the platform key and ID in two static fields and in
 * PlayerPrefs, and sends them to a user check. A successful check leads to registration, possibly
 * after the player picks which account to keep, and a successful registration resets stored
 * preferences and asks for a restart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using SA.Pattern;
using Boomlagoon.JSON;

public class DialogControllerAccountLinkage : DialogController
{
    /// <summary>
    /// The platform key and ID are set just before each UserCheck call and read later by
    /// OnSuccessUserCheck; because they are static, every instance of this controller shares them.
    /// </summary>
    static string _currentGameServiceID;
    static string _currentSelectedPlatform;

    public Text TitleText;

    public Text DescriptionText;

    public Text GooglePlayServiceText;

    public Text GameCenterText;

    public Text FacebookServiceText;

    public Button LinkedWithGooglePlayButton;

    public Button LinkedWithGameCenterButton;

    public Button LinkedWithFaceBookButton;

    /// <summary>
    /// Ignores data meant for any other dialog type, leaving the texts as they were.
    /// </summary>
    public override void Build(DialogData data)
    {
        if (data.Type != DialogType.AccountLinkage)
            return;

        TitleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("account_linkage_title", String.Empty);
        DescriptionText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("account_linkage_desc", String.Empty);
        SetSNSLinkedButtonsText();
    }

    public void OnClickClose()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.AccountLinkage);
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    /// <summary>
    /// Resets the Google Play and Facebook labels to their sign-in text, shows the Google Play
    /// button and hides the Game Center one. It then overrides the label and interactable flags for
    /// the linked platform. In the GAME_CENTER case the Google Play button keeps whatever
    /// interactable state it had before.
    /// </summary>
    void SetSNSLinkedButtonsText()
    {
        GooglePlayServiceText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("sign_in_with_googleplay", String.Empty);
        LinkedWithGooglePlayButton.gameObject.SetActive(true);
        LinkedWithGameCenterButton.gameObject.SetActive(false);
        FacebookServiceText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("sign_in_with_facebook", String.Empty);

        switch (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LinkedFlatform)
        {
            case PlayerData.LINKED_PLATFORM_TYPE.FACEBOOK:
                FacebookServiceText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("currently_logged_on_facebook", String.Empty);
                LinkedWithFaceBookButton.interactable = false;
                LinkedWithGooglePlayButton.interactable = LinkedWithGameCenterButton.interactable = true;
                break;
            case PlayerData.LINKED_PLATFORM_TYPE.GAME_CENTER:
                GameCenterText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("currently_logged_on_gamecenter", String.Empty);
                LinkedWithGameCenterButton.interactable = false;
                LinkedWithFaceBookButton.interactable = true;
                break;
            case PlayerData.LINKED_PLATFORM_TYPE.GOOGLE_PLAY:
                GooglePlayServiceText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("currently_logged_on_googleplay", String.Empty);
                LinkedWithGooglePlayButton.interactable = false;
                LinkedWithFaceBookButton.interactable = true;
                break;
            case PlayerData.LINKED_PLATFORM_TYPE.NONE_LINKED:
                LinkedWithFaceBookButton.interactable = LinkedWithGooglePlayButton.interactable = LinkedWithGameCenterButton.interactable = true;
                break;
        }
    }

    /// <summary>
    /// Runs only after achievements synchronize, and only on Android or iPhone. A player already
    /// linked to Google Play or Game Center gets an alert instead. Otherwise, a Facebook-linked
    /// player's active Facebook session is logged out and the game service is connected. If the
    /// service is already connected, it is disconnected first so the connection runs again through
    /// OnGameServiceDisconnectedOrigin.
    /// </summary>
    public void OnClickAccountLinkage()
    {
        UISoundController.Play(UISoundType.Tab);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SynchronizationAchievement((json) =>
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                switch (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LinkedFlatform)
                {
                    case PlayerData.LINKED_PLATFORM_TYPE.GOOGLE_PLAY:
                    case PlayerData.LINKED_PLATFORM_TYPE.GAME_CENTER:
                        Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("account_already_linked", String.Empty), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("account_already_lnked_desc", String.Empty)));
                        break;
                    case PlayerData.LINKED_PLATFORM_TYPE.NONE_LINKED:
                    case PlayerData.LINKED_PLATFORM_TYPE.FACEBOOK:
                        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LinkedFlatform == PlayerData.LINKED_PLATFORM_TYPE.FACEBOOK && FB.IsInitialized && FB.IsLoggedIn)
                            FB.LogOut();

                        if (Singleton<UM_GameServiceManager>.Instance.IsConnected)
                        {
                            // Subscribed before Disconnect so the disconnect event reaches the
                            // one-shot handler, which then reconnects.
                            UM_GameServiceManager.OnPlayerDisconnected += OnGameServiceDisconnectedOrigin;
                            Singleton<UM_GameServiceManager>.Instance.Disconnect();
                        }
                        else
                        {
                            UM_GameServiceManager.OnPlayerConnected += OnGameServiceConnected;
                            UM_GameServiceManager.OnPlayerDisconnected += OnGameServiceDisconnected;
                            Singleton<UM_GameServiceManager>.Instance.Connect();
                        }
                        break;
                }
            }
        });
    }

    /// <summary>
    /// Removes itself first so later disconnect events go to OnGameServiceDisconnected instead of
    /// starting another reconnect, then subscribes the normal pair of handlers and connects.
    /// </summary>
    private void OnGameServiceDisconnectedOrigin()
    {
        UM_GameServiceManager.OnPlayerDisconnected -= OnGameServiceDisconnectedOrigin;
        UM_GameServiceManager.OnPlayerConnected += OnGameServiceConnected;
        UM_GameServiceManager.OnPlayerDisconnected += OnGameServiceDisconnected;
        Singleton<UM_GameServiceManager>.Instance.Connect();
    }

    /// <summary>
    /// Shows a login failure alert whose callback calls Connect again; the handlers stay
    /// subscribed, so the retry reports back through this same pair.
    /// </summary>
    private void OnGameServiceDisconnected()
    {
        Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataAlert(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("failed_to_gameservice_login"), () =>
        {
            Singleton<UM_GameServiceManager>.Instance.Connect();
        }));
    }

    /// <summary>
    /// A connect event counts only when the service is connected and has a player with a non-empty
    /// ID; anything else goes to the failure path. The handlers are removed only on success, which
    /// keeps the retry loop going until then.
    /// </summary>
    private void OnGameServiceConnected()
    {
        if (!Singleton<UM_GameServiceManager>.Instance.IsConnected || Singleton<UM_GameServiceManager>.Instance.Player == null || string.IsNullOrEmpty(Singleton<UM_GameServiceManager>.Instance.Player.PlayerId))
        {
            OnGameServiceDisconnected();
            return;
        }

        UM_GameServiceManager.OnPlayerConnected -= OnGameServiceConnected;
        UM_GameServiceManager.OnPlayerDisconnected -= OnGameServiceDisconnected;


        JSONObject gameServiceData = new JSONObject();
        // The assignment inside the call also stores the key: Android gives google_plus_id, and
        // any other platform gives game_center_id.
        gameServiceData.Add((_currentSelectedPlatform = Application.platform == RuntimePlatform.Android ? "google_plus_id" : "game_center_id"), Singleton<UM_GameServiceManager>.Instance.Player.PlayerId);
        PlayerPrefs.SetString(ConstantValue.GameServiceIDKey, _currentGameServiceID = Singleton<UM_GameServiceManager>.Instance.Player.PlayerId);
        APIHelper.UserCheck(gameServiceData, OnSuccessUserCheck, OnFailedUserCheck);
    }

    /// <summary>
    /// Handles three Facebook SDK states after achievement sync. If the SDK is not initialized, it
    /// calls Init and continues in OnFaceBookSDKInited. If the player is not logged in, it asks for
    /// login with publish permission. If the player is logged in, it sends the current token's user
    /// ID to the user check. A logged-in session without a token is logged out and nothing else
    /// happens, so the player has to click again.
    /// </summary>
    public void OnClickAccountLinkageWithFaceBook()
    {
        UISoundController.Play(UISoundType.Tab);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SynchronizationAchievement((json) =>
        {
            if (!FB.IsInitialized)
                FB.Init(OnFaceBookSDKInited);
            else if (!FB.IsLoggedIn)
            {
                var permission = new List<string>() { "publish_actions" };
                FB.LogInWithPublishPermissions(permission, OnFaceBookLogin);
            }
            else
            {
                if (Facebook.Unity.AccessToken.CurrentAccessToken == null)
                {
                    FB.LogOut();
                    return;
                }

                JSONObject facebookData = new JSONObject();
                _currentSelectedPlatform = "facebook_id";
                PlayerPrefs.SetString(ConstantValue.GameServiceIDKey, _currentGameServiceID = Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
                facebookData.Add(_currentSelectedPlatform, _currentGameServiceID);
                APIHelper.UserCheck(facebookData, OnSuccessUserCheck, OnFailedUserCheck);
            }
        });
    }


    /// <summary>
    /// Continues the click flow once Init finishes, repeating the logged-out and logged-in branches
    /// of OnClickAccountLinkageWithFaceBook.
    /// </summary>
    private void OnFaceBookSDKInited()
    {
        if (!FB.IsLoggedIn)
        {
            var permission = new List<string>() { "publish_actions" };
            FB.LogInWithPublishPermissions(permission, OnFaceBookLogin);
        }
        else
        {
            if (Facebook.Unity.AccessToken.CurrentAccessToken == null)
            {
                FB.LogOut();
                return;
            }

            JSONObject result = new JSONObject();
            _currentSelectedPlatform = "facebook_id";
            PlayerPrefs.SetString(ConstantValue.GameServiceIDKey, _currentGameServiceID = Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
            result.Add(_currentSelectedPlatform, _currentGameServiceID);
            APIHelper.UserCheck(result, OnSuccessUserCheck, OnFailedUserCheck);
        }
    }

    /// <summary>
    /// Proceeds only when login returned no error and an access token; otherwise the flow ends here
    /// without any message.
    /// </summary>
    private void OnFaceBookLogin(ILoginResult result)
    {
        JSONObject socialIDData = new JSONObject();

        if (result.Error == null && result.AccessToken != null)
        {
            _currentSelectedPlatform = "facebook_id";
            PlayerPrefs.SetString(ConstantValue.GameServiceIDKey, _currentGameServiceID = result.AccessToken.UserId);
            socialIDData.Add(_currentSelectedPlatform, _currentGameServiceID);
            APIHelper.UserCheck(socialIDData, OnSuccessUserCheck, OnFailedUserCheck);
        }
    }

    /// <summary>
    /// Every registration carries the platform key and ID from the static fields. When the response
    /// holds a user_id, a select-account dialog offers two choices: the first keeps the current
    /// user and disables the returned one, and the second does the reverse. Without a user_id, the
    /// current user is registered as chosen with no disabled ID. IDs are cast to double for the
    /// JSON number values.
    /// </summary>
    private void OnSuccessUserCheck(JSONObject json)
    {
        JSONObject registerData = new JSONObject();
        ulong currentUserid = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID;
        registerData.Add(_currentSelectedPlatform, _currentGameServiceID);

        if (json.ContainsKey("user_id"))
        {
            long chosenID = (long)json["user_id"].Number;
            DialogDataSelectAccount selectAccountData = new DialogDataSelectAccount(json, () =>
            {
                Debug.Log("selectedCurrentID : " + currentUserid);
                registerData.Add("chosen_user_id", (double)currentUserid);
                registerData.Add("disabled_user_id", (double)chosenID);
                Debug.Log("\n" + registerData.ToString());
                APIHelper.RegisterUserID(registerData, OnSuccessUserRegister, OnFailedUserRegister);
            }, () =>
            {
                Debug.Log("selectedChosenID : " + chosenID);
                registerData.Add("chosen_user_id", (double)chosenID);
                registerData.Add("disabled_user_id", (double)currentUserid);
                Debug.Log("\n" + registerData.ToString());
                APIHelper.RegisterUserID(registerData, OnSuccessUserRegister, OnFailedUserRegister);
                Debug.Log("APICalled");
            });
            Singleton.Normal<DialogManager>.Instance.PushFirst(selectAccountData);
        }
        else
        {
            registerData.Add("chosen_user_id", (double)currentUserid);
            APIHelper.RegisterUserID(registerData, OnSuccessUserRegister, OnFailedUserRegister);
        }
    }

    public void OnFailedUserCheck(JSONObject json)
    {

    }

    /// <summary>
    /// Wipes all PlayerPrefs, including the game service ID stored earlier, and keeps only the uuid
    /// from the response. It then blocks synchronization and asks for a restart; confirming the
    /// alert quits the application.
    /// </summary>
    public void OnSuccessUserRegister(JSONObject json)
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("uuid", json["uuid"].Str);
        PlayerPrefs.Save();
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.BlockSynchronization = true;
        DialogDataAlert alert = new DialogDataAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("require_to_restart_title"), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("requre_to_restart_desc"), () =>
        {
            Application.Quit();
        });
        Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
        SetSNSLinkedButtonsText();
    }

    public void OnFailedUserRegister(JSONObject json)
    {
        Debug.Log("APICall Failed");
    }

    enum SNSTYPE
    {
        GooglePlay, Facebook
    }
}
