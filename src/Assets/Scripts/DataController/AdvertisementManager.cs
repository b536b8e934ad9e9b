/*
 * Routes rewarded-ad requests from the shop across four ad networks and runs a stored success
 * callback once a network reports that the reward was earned. Instantiate builds the table from
 * network to show function, initializes each SDK and hooks their events, so it has to run before
 * ShowShopItemRewardedAds. That method stores the caller's callback in _successCallback. It then
 * grants the reward at once, shows a dialog, or tries each network in turn until one starts a
 * video. The SDK event handlers read the same _successCallback later, so each new request replaces
 * the callback that any pending ad will fire.
 */
using Boomlagoon.JSON;
using SA.Pattern;
using System;
using System.Collections.Generic;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdvertisementManager : Singleton.Normal<AdvertisementManager>
{
    /// <summary>
    /// Maps each ad network to its show function. Each function returns true only when it actually
    /// started an ad, which lets the request loop stop at the first network that has one ready.
    /// </summary>
    private Dictionary<AD_TYPE, ShowAdDelegate> _showAdFuncs = default(Dictionary<AD_TYPE, ShowAdDelegate>);

    public int currentRewardID;

    private Action _successCallback = default(Action);
    private TJPlacement TapJoyPlacement = default(TJPlacement);
    /// <summary>
    /// Set by AdMob's loaded event and cleared when a video is shown. It is the only readiness
    /// check for AdMob and reaches ShowAdmob as its first argument.
    /// </summary>
    private bool adMobRewardedVideoLoaded;


    /// <summary>
    /// Returns the larger of the stored achievement count and the PlayerPrefs copy. When player
    /// data or the entry is missing, it returns the PlayerPrefs value alone, defaulting to 0.
    /// </summary>
    private int _rebirthCount
    {
        get
        {
            if (MainGameManager.Instance.PlayerData != null && MainGameManager.Instance.PlayerData.AchievementData != null && MainGameManager.Instance.PlayerData.AchievementData.ContainsKey(CSVData.AchievementData.TYPE.ACCRUE_REBIRTH))
            {
                return Math.Max((int)MainGameManager.Instance.PlayerData.AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH], PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.ACCRUE_REBIRTH.ToString(), 0));
            }

            return PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.ACCRUE_REBIRTH.ToString(), 0);
        }
    }

    public enum AD_TYPE
    {
        UNITY_AD,
        ADCOLONY,
        TAPJOY,
        GOOGLE_ADMOB
    }

    private delegate bool ShowAdDelegate(params object[] param);

    public AdvertisementManager() { }

    /// <summary>
    /// True when the current event disables ads for everyone, or for consumers when the player is
    /// one. Any other target yields false.
    /// </summary>
    private bool NoAD
    {
        get
        {
            switch(Singleton.Normal<EventManager>.Instance.NoAdTarget)
            {
                case EventManager.NO_AD_TARGET.NONE:
                    return false;
                case EventManager.NO_AD_TARGET.ALL:
                    return true;
                case EventManager.NO_AD_TARGET.CONSUMER:
                    return MainGameManager.Instance.PlayerData.IsConsumer;
            }
            return false;
        }
    }

    public override void Instantiate()
    {
        _showAdFuncs = new Dictionary<AD_TYPE, ShowAdDelegate>()
        {
            {AD_TYPE.UNITY_AD, new ShowAdDelegate(ShowUnityAd) },
            {AD_TYPE.ADCOLONY, new ShowAdDelegate(ShowAdColony) },
            {AD_TYPE.TAPJOY, new ShowAdDelegate(ShowTapjoy) },
            {AD_TYPE.GOOGLE_ADMOB, new ShowAdDelegate(ShowAdmob) },
        };

        adMobRewardedVideoLoaded = false;

        if(UnityEngine.Advertisements.Advertisement.isSupported)
        {
            UnityEngine.Advertisements.Advertisement.Initialize(Config.Instance.UnityAdsID);
        }

        AdColony.Configure(ConstantValue.AdColonyAndroidAppVersion, Config.Instance.AdColonyID, new string[] { Config.Instance.AdColonyZoneID });

        AndroidAdMobController.Instance.Init(Config.Instance.GoogleAdMobADUnit);
        // AdMob readiness is event-driven: a load sets the flag, and a close reloads the next
        // video and grants the reward.
        AndroidAdMobController.Instance.OnRewardedVideoLoaded += HandleOnRewardedVideoLoaded;
        AndroidAdMobController.Instance.OnRewardedVideoAdFailedToLoad += HandleOnRewardedVideoFailedToLoad;
        AndroidAdMobController.Instance.OnRewardedVideoAdClosed += HandleOnRewardedVideoClosed;

        // Preloads the first rewarded video so that one may be ready by the first shop request.
        AndroidAdMobController.Instance.LoadRewardedVideo();

        AdColony.OnVideoStarted = HandleAdColonyVideoStarted;
        AdColony.OnVideoFinishedWithInfo = HandleAdColonyShowResult;

        TJPlacement.OnVideoStart += HandleVideoStart;
        TJPlacement.OnVideoComplete += HandleVideoComplete;
        TJPlacement.OnVideoError += HandleVideoError;
        TJPlacement.OnRewardRequest += HandleRewardRequest;

        TapJoyPlacement = TJPlacement.CreatePlacement("Tapjoy_infinityknightsA");

        // Content is requested right away so IsContentReady can already be true when ShowTapjoy
        // runs.
        TapJoyPlacement.RequestContent();
        TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;

        tapjoyCpi = TapjoyWrapper.Create(Config.Instance.Build, Config.Instance.Server);
    }

    public TapjoyWrapper tapjoyCpi;
    /// <summary>
    /// Only the AD shop type is handled. Any other type does nothing but still leaves the new
    /// callback stored.
    /// </summary>
    public void ShowShopItemRewardedAds(CSVData.ShopItemData.AD_TYPE type, Action onSuccessCallBack, Action onDisabletoConnect, AD_TYPE firstAD = AD_TYPE.UNITY_AD)
    {
        _successCallback = onSuccessCallBack;

        switch (type)
        {
            case CSVData.ShopItemData.AD_TYPE.AD:
                {
                    int _currentStage = PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage, 1);

                    double _maxStageWorld1 = MainGameManager.Instance.PlayerData.AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_1];
                    // With ads disabled for this player, the reward is granted at once and no ad
                    // is shown.
                    if (this.NoAD)
                    {
                        Singleton.MonoBehaviour<Analytics>.Instance.NoAdvertisement();

                        if (_successCallback != null)
                        {
                            _successCallback();
                        }

                        return;
                    }
                    else if (PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage, 1) <= 50
                    && MainGameManager.Instance.PlayerData.AchievementData[(CSVData.AchievementData.TYPE)((PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentSelectedWorld, 1) == 1) ? 0 : 1)] <= 50)
                    {
                        // Reached when the current stage is 50 or less and so is the achievement
                        // value chosen by the selected world (enum value 0 for world 1, otherwise
                        // 1). A dialog explains there is no ad and grants the reward when
                        // confirmed.
                        DialogDataAlert data = new DialogDataAlert(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("no_ad_reward", string.Empty), () =>
                        {
                            Singleton.MonoBehaviour<Analytics>.Instance.NoAdvertisement();


                            if (_successCallback != null)
                                _successCallback();
                        });

                        Singleton.Normal<DialogManager>.Instance.PushFirst(data);

                        return;
                    }
                    else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                    {
                        // Snapshot taken before requesting a reload, so a load started here cannot
                        // make AdMob count as ready for this request.
                        bool isAdMobLoaded = adMobRewardedVideoLoaded;

                        if (!isAdMobLoaded)
                            AndroidAdMobController.Instance.LoadRewardedVideo();

                        // Moves firstAD to the front and keeps the rest in enumeration order. For
                        // example, with firstAD set to TAPJOY the list starts with TAPJOY,
                        // followed by the other three.
                        List<AD_TYPE> keyList = new List<AD_TYPE>(_showAdFuncs.Keys);
                        int idx = keyList.IndexOf(firstAD);
                        if (idx != -1)
                        {
                            keyList.Remove(firstAD);
                            keyList.Insert(0, firstAD);
                        }

                        for (int i = 0; i < keyList.Count; ++i)
                        {
                            // Only AdMob's show function reads an argument, which is the loaded
                            // snapshot taken above.
                            if (keyList[i] == AD_TYPE.GOOGLE_ADMOB)
                            {
                                if (_showAdFuncs[keyList[i]](isAdMobLoaded))
                                    return;
                            }
                            else
                            {
                                if (_showAdFuncs[keyList[i]]())
                                    return;
                            }
                        }

                        // No network had an ad ready, so the reward is still granted once the
                        // player confirms the dialog.
                        DialogDataAlert data = new DialogDataAlert(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("free_ad_reward", string.Empty), () =>
                        {
                            Singleton.MonoBehaviour<Analytics>.Instance.NoAdvertisement();

                            if (_successCallback != null)
                                _successCallback();
                        });
                        Singleton.Normal<DialogManager>.Instance.PushFirst(data);
                    }
                    else
                    {
                        // Without carrier or LAN reachability, no reward is granted; confirming
                        // the dialog runs onDisabletoConnect instead.
                        DialogDataAlert data = new DialogDataAlert(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("cannot_reach_to_network", string.Empty), () =>
                        {
                            if (onDisabletoConnect != null)
                                onDisabletoConnect();
                        });
                        Singleton.Normal<DialogManager>.Instance.PushFirst(data);
                    }
                }
                break;
        }
    }

    private bool ShowUnityAd(params object[] param)
    {
        // Returns false when the Unity placement isn't ready, so the next network is tried. The
        // reward arrives later through HandleShowResult.
        if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions so = new ShowOptions();
            so.resultCallback = HandleShowResult;

            Singleton.MonoBehaviour<Analytics>.Instance.Advertisement(AD_TYPE.UNITY_AD, true);

            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", so);

            return true;
        }

        return false;
    }

    private bool ShowAdColony(params object[] param)
    {
        if (AdColony.IsVideoAvailable(Config.Instance.AdColonyZoneID))
        {
            AdColony.ShowVideoAd(Config.Instance.AdColonyZoneID);
            return true;
        }

        return false;
    }

    private bool ShowTapjoy(params object[] param)
    {
        if (TapJoyPlacement.IsContentReady())
        {
            TapJoyPlacement.ShowContent();
            return true;
        }

        return false;
    }
    private bool ShowAdmob(params object[] param)
    {
        // param[0] must be a bool holding the snapshot of adMobRewardedVideoLoaded.
        if ((bool)param[0])
        {
            // Cleared before showing so the same loaded video is not counted as ready again.
            adMobRewardedVideoLoaded = false;
            AndroidAdMobController.Instance.ShowRewardedVideo();
            return true;
        }

        return false;
    }

    public void HandleShowResult(ShowResult result)
    {
        // Only a finished video grants the reward; skipped and failed shows give nothing.
        switch (result)
        {
            case ShowResult.Finished:
                Singleton.MonoBehaviour<Analytics>.Instance.Advertisement(AD_TYPE.UNITY_AD, false);
                _successCallback();
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }

    private void HandleOnRewardedVideoLoaded()
    {
        adMobRewardedVideoLoaded = true;
    }

    private void HandleOnRewardedVideoFailedToLoad(int code)
    {
        Debug.Log("Rewarded video failed to load : " + code);
    }

    /// <summary>
    /// A close counts as earning the reward whether or not the video played through. The next video
    /// is requested before the callback runs.
    /// </summary>
    private void HandleOnRewardedVideoClosed()
    {
        AndroidAdMobController.Instance.LoadRewardedVideo();
        _successCallback();
    }

    /// <summary>
    /// Applies any currency in the response, then builds rewards from the required "result" object
    /// and queues them in a reward dialog.
    /// </summary>
    public void OnSuccessBuyItem(JSONObject json)
    {
        if (json.ContainsKey("currency"))
        {
            MainGameManager.Instance.PlayerData.SetCurrencyLegacyWay(json["currency"].Obj);
        }

        JSONObject _res = json["result"].Obj;
        RewardStruct[] rewards = MainGameManager.Instance.GetReward(_res).ToArray();
        DialogDataReward data = new DialogDataReward("coupon_reward", rewards, 5f, DialogDataReward.Effect.NONE);
        Singleton.Normal<DialogManager>.Instance.PushFirst(data);
    }

    public void OnFailedBuyItem(JSONObject json)
    {

    }

    public void HandleAdColonyVideoStarted()
    {
        Singleton.MonoBehaviour<Analytics>.Instance.Advertisement(AD_TYPE.ADCOLONY, true);
    }

    public void HandleAdColonyShowResult(AdColonyAd result)
    {
        // A close without the ad being shown, or a click, brings up the free-reward dialog, which
        // grants the reward on confirm. Every other outcome counts as a watched ad and grants the
        // reward at once.
        if (result.iapEngagementType == IAPEngagementType.Closed && result.shown == false || result.iapEngagementType == IAPEngagementType.Clicked)
        {
            DialogDataAlert data = new DialogDataAlert(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("free_ad_reward", string.Empty), () =>
            {
                Singleton.MonoBehaviour<Analytics>.Instance.NoAdvertisement();
                _successCallback();
            });
            Singleton.Normal<DialogManager>.Instance.PushFirst(data);
        }
        else
        {
            Singleton.MonoBehaviour<Analytics>.Instance.Advertisement(AD_TYPE.ADCOLONY, false);
            _successCallback();
        }
    }

    public void HandlePlacementRequestFailure(TJPlacement placement, string error)
    {
        Debug.LogError("탭조이 연결 실패" + placement.GetName() + error);
    }

    public void HandleVideoStart(TJPlacement placement)
    {
        Singleton.MonoBehaviour<Analytics>.Instance.Advertisement(AD_TYPE.TAPJOY, true);

    }

    public void HandleVideoComplete(TJPlacement placement)
    {
        Singleton.MonoBehaviour<Analytics>.Instance.Advertisement(AD_TYPE.TAPJOY, false);
        if (_successCallback != null)
            _successCallback();
    }

    /// <summary>
    /// A video error still grants the reward.
    /// </summary>
    public void HandleVideoError(TJPlacement placement, string errorMessage)
    {
        if (_successCallback != null)
            _successCallback();
    }

    /// <summary>
    /// Grants the reward and requests new content so the placement can be ready for the next
    /// ShowTapjoy.
    /// </summary>
    public void HandleRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
    {
        Singleton.MonoBehaviour<Analytics>.Instance.Advertisement(AD_TYPE.TAPJOY, false);

        if (_successCallback != null)
            _successCallback();
        placement.RequestContent();
    }

    public void HandleRequestFailure(TJPlacement placement, string error)
    {
        // Detaches itself, so after one failure it does not run again until it is subscribed anew.
        TJPlacement.OnRequestFailure -= HandleRequestFailure;
        DialogDataAlert data = new DialogDataAlert(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("free_ad_reward", string.Empty), () =>
        {
            Singleton.MonoBehaviour<Analytics>.Instance.NoAdvertisement();
            _successCallback();
        });
        Singleton.Normal<DialogManager>.Instance.PushFirst(data);
    }

    public void HandleOnContentShow(TJPlacement placement)
    {
        // Also detaches itself, so it fires the callback once per subscription.
        TJPlacement.OnContentShow -= HandleOnContentShow;
        if (_successCallback != null)
            _successCallback();
    }
}
