/*
 * Shows a captured screenshot with a stage brag message and posts it through the UM_ShareUtility
 * share call. A PlayerPrefs string stored under TwitterShareFirstTime marks the first share. That
 * share calls APIHelper.FirstSharing and sets the flag to f, and the server's result becomes a
 * reward. In the Windows editor the reward dialog appears at once. On other platforms the share
 * sheet opens and the result waits in _reward until the app regains focus, when OnApplicationFocus
 * shows the reward dialog and clears it. Later shares open the share call directly, with
 * build-specific hashtag text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;

public class DialogControllerShareToSNS : DialogController 
{
    public RawImage CapturedScreenImage;
    public Text TitleText;
    public Text ShowOffText;
    public Text RewardTitle;
    public Text RewardAmount;
    public Text PostButtonText;
    public Image RewardIcon;

    private int _currentStage;
    private Sprite _currentCapturedScreen;
    /// <summary>
    /// Server result held between a successful first share and the next gain of focus. Null means
    /// no reward is pending.
    /// </summary>
    private JSONObject _reward;

    public DialogDataShareToSNS Data
    {
        get;
        private set;
    }

	public override void Build(DialogData data)
	{
        if (data.Type != DialogType.ShareToSNS)
            return;

        Data = data as DialogDataShareToSNS;

        _currentCapturedScreen = Sprite.Create(Data.CapturedScreentexture, new Rect(0, 0, 1.0f, 1.0f), Vector2.zero);
        // The stage number comes from PlayerPrefs and fills the {0} slot in both the brag text and
        // the posted text.
        _currentStage = PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage);
        _reward = null;
        TitleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("twitter_post_title");
        ShowOffText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("twitter_post_desc"), _currentStage);
        CapturedScreenImage.texture = Data.CapturedScreentexture;
        PostButtonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("twitter_post_title");

        // The reward row is shown only when the stored flag reads t. Otherwise its texts are
        // blanked and the icon is hidden.
        if(PlayerPrefs.GetString(ConstantValue.TwitterShareFirstTime).CompareTo("t") == 0)
        {
            RewardTitle.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("twitter_posting_reward");
            RewardAmount.text = ConstantValue.TwitterPostingReward.ToString();
            RewardIcon.gameObject.SetActive(true);
        }
        else
        {
            RewardTitle.text = string.Empty;
            RewardAmount.text = string.Empty;
            RewardIcon.gameObject.SetActive(false);
        }
	}

	public override void OnClose()
	{
		base.OnClose();
	}

    public void OnClickShare()
    {
        UISoundController.Play(UISoundType.Button);

        // With the default of t, a missing key also counts as a first share here.
        if (PlayerPrefs.GetString(ConstantValue.TwitterShareFirstTime, "t").CompareTo("t") == 0)
        {
            APIHelper.FirstSharing(OnSuccessToShare, OnFailedToShare);
            // The flag becomes f on this click, so every later click takes the direct share
            // branch.
            PlayerPrefs.SetString(ConstantValue.TwitterShareFirstTime, "f");
        }
        else
        {
            string localize = null;

            // Fennerix and DrasaRio builds use their own hashtag text key. All other builds use
            // the twitter key.
            if (Singleton.MonoBehaviour<Config>.Instance.Build == Config.BuildType.Fennerix || Singleton.MonoBehaviour<Config>.Instance.Build == Config.BuildType.DrasaRio)
            {
                localize = "fennerix_post_with_hash_tag";
            }
            else
            {
                localize = "twitter_post_with_hash_tag";
            }

            UM_ShareUtility.ShareMedia(string.Empty,
                                       string.Format(LanguageManagerExtension.ToLocalized(localize),
                                                     _currentStage), 
                                       Data.CapturedScreentexture);
        }
    }

    public void OnClickCloseButton()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialogOnce(DialogType.ShareToSNS);
    }

    public void OnSuccessToShare(JSONObject json)
    {
        // In the Windows editor the reward is turned into a dialog right away instead of waiting
        // for focus.
        if(Application.platform == RuntimePlatform.WindowsEditor)
        {
            _reward = json["result"].Obj;

            if (json.ContainsKey("currency"))
            {
                // Currency in the response, when present, is applied to PlayerData before any
                // rewards are built.
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetCurrencyLegacyWay(json["currency"].Obj);
            }

            var rewards = Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(_reward).ToArray();
            // Cleared right after use so OnApplicationFocus finds nothing pending.
            _reward = null;
            var dialogData = new DialogDataReward("first_share_reward", rewards, 5f);

            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }
        else
        {
            UM_ShareUtility.ShareMedia(string.Empty,
                                  string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("twitter_post_with_hash_tag"),
                                                _currentStage),
                                  Data.CapturedScreentexture);

            // Stored after the share call opens, so the reward dialog waits until focus returns.
            _reward = json["result"].Obj;

            if (json.ContainsKey("currency"))
            {
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetCurrencyLegacyWay(json["currency"].Obj);
            }
        }
    }

    public void OnFailedToShare(JSONObject json)
    {

    }

    /// <summary>
    /// Only a gain of focus with a pending _reward shows the dialog. Clearing _reward before
    /// pushing keeps the reward from showing twice.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if(focus && _reward != null)
        {
            var rewards = Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(_reward).ToArray();
            _reward = null;
            var dialogData = new DialogDataReward("first_share_reward", rewards, 5f);

            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }
    }
}
