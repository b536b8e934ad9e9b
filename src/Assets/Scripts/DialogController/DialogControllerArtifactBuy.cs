/*
 * Shop dialog that lists buyable artifacts from PlayerData.BuyableArtifactMetadataIDList in child
 * list items collected in Awake. The list can be refreshed with gems after a confirmation dialog,
 * or for free once 30 minutes have passed since the time stored in PlayerPrefs. Either refresh
 * request answers into OnSuccessRefresh, which stores the gem count and fetches the new list.
 * OnSuccessGetArtifactShowWindowList then updates PlayerData and redraws. Build runs only once
 * until OnClose resets isInitialize. While the dialog is built, Update re-checks both refresh
 * buttons every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;
using System;

public class DialogControllerArtifactBuy : DialogController
{
    public RectTransform ArtifactGrid;

    /// <summary>
    /// These items are fixed at Awake, and their count caps how many buyable artifacts can be shown
    /// at once.
    /// </summary>
    DialogArtifactListItem[] Artifacts;
    public GameObject PrefabArtifactBuyListItem;
    public Button RefrashGem;
    public Button RefrashTime;
    public Text RefrashTimeText;

    public Text Title;
    public Text RefreshText;
    public Text RefreshToTimeText;
    public Text ArtifactEmptyText;
    public Text CurrentlyAncientCoinText;
    public Text CurrentCoin;
    public Text ArtifactRefreshGemCostText;
    public EventTagController EventTag;

    private DialogDataArtifactBuy Data { get; set; }

    /// <summary>
    /// Keeps Build from re-initialising while the dialog is open, and keeps Update idle before the
    /// first Build.
    /// </summary>
    private bool isInitialize = false;

    private List<int> _artifactMetaDataIdList;
    protected override void Awake()
    {
        base.Awake();

        // GetComponentsInChildren without the includeInactive flag skips inactive children, so
        // only items active at Awake are collected.
        Artifacts = GetComponentsInChildren<DialogArtifactListItem>();

    }
    protected override void Start()
    {
        base.Start();
        // Coin changes refresh the balance label, and artifact additions redraw the list, while
        // the dialog lives.
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PlayerProperty, ResetCurrentCoin);
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.ArtifactAdd, RedrawListItemAndRefreshButton);
    }

    public override void Build(DialogData data)
    {
        if (!(data is DialogDataArtifactBuy))
        {
            return;
        }
        if (!isInitialize)
        {
            isInitialize = true;
            Data = data as DialogDataArtifactBuy;

            _artifactMetaDataIdList = new List<int>();
            Title.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.ArtifactMakeTitle);
            RefreshText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.ArtifactRefresh);
            RefreshToTimeText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.ArtifactRefresh);
            CurrentlyAncientCoinText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.CurrentlyAncientCoin);

            CurrentCoin.text = StringUtil.BigNumberToString(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AncientCoin);

            RedrawListItemAndRefreshButton();
            // Starts the countdown for the free refresh; it shows "on_free" at once if the wait
            // has already passed.
            StartCoroutine(ProcessingRefreshTime());
        }
    }

    /// <summary>
    /// Fills slots in order from the buyable ID list. With 3 IDs and 5 slots, slots 0 to 2 show IDs
    /// 0 to 2 and slots 3 and 4 are hidden. IDs beyond the number of slots are not shown.
    /// </summary>
    public void RedrawListItemAndRefreshButton()
    {
        int visibleItemCount = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.BuyableArtifactMetadataIDList.Count;

        if (visibleItemCount == 0)
        {
            ArtifactEmptyText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.ArtifactListEmpty, string.Empty);
            for (int i = 0; i < Artifacts.Length; i++)
            {
                Artifacts[i].gameObject.SetActive(false);
            }
        }
        else
        {
            ArtifactEmptyText.text = string.Empty;
            for (int i = 0; i < Artifacts.Length; i++)
            {
                if(i >= visibleItemCount)
                {
                    Artifacts[i].gameObject.SetActive(false);
                    continue;
                }
                Artifacts[i].gameObject.SetActive(true);
                Artifacts[i].UpdateByData(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.BuyableArtifactMetadataIDList[i]);
            }
        }

        // The label shows ConstantValue.ArtifactRefreshCost, while the gem check below compares
        // against ConstantValue.artifactShowWindowRefreshCost.
        ArtifactRefreshGemCostText.text = ConstantValue.ArtifactRefreshCost.ToString();
    }

    /// <summary>
    /// Counts only items active in the hierarchy, so the count depends on the dialog itself being
    /// active.
    /// </summary>
    private int GetActiveArtifactListItemCount()
    {
        int activeArtifactsCount = 0;
        for (int i = 0; i < Artifacts.Length; i++)
        {
            if (Artifacts[i].gameObject.activeInHierarchy)
            {
                activeArtifactsCount++;
            }
        }
        return activeArtifactsCount;
    }

    private void SetGemRefrashButtonInteractivity()
    {

        // The gem refresh stays off unless there are more unowned artifacts than are on display.
        // With 20 artifacts, 15 owned and 5 shown, 5 > 5 is false, so the button is disabled.
        int randomAreaSize = Singleton.Normal<CSVData>.Instance.GetAllArtifactCount() - Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OwnedArtifacts.Count;
        bool hasRoom = randomAreaSize > GetActiveArtifactListItemCount();
        if (hasRoom && Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem >= ConstantValue.artifactShowWindowRefreshCost)
        {
            RefrashGem.interactable = true;
        }
        else
        {
            RefrashGem.interactable = false;
        }
    }

    private void SetTimeRefrashButtonInteractivity()
    {
        int randomAreaSize = Singleton.Normal<CSVData>.Instance.GetAllArtifactCount() - Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OwnedArtifacts.Count;
        bool hasRoom = randomAreaSize > GetActiveArtifactListItemCount();
        // The free refresh needs both room for new artifacts and the 30-minute wait to have
        // passed.
        if (hasRoom && GetExpectedRefrashableTime() < ServerTime.Now)
        {
            RefrashTime.interactable = true;
        }
        else
        {
            RefrashTime.interactable = false;
        }
    }

    public void OnClickCloseButton()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ArtifactBuy);
    }

    public void OnClickArtifactListRefrashBtnGem()
    {
        UISoundController.Play(UISoundType.Button);
        // The gem refresh request is sent only from the confirmation dialog's positive callback.
        DialogDataConfirmCost dialogData = new DialogDataConfirmCost(
            title: Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("artifact_refresh_gem_title", string.Empty),
            description: Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("artifact_refresh_gem_desc", string.Empty),
            costType: COST_TYPE.GEM,
            cost: ConstantValue.ArtifactRefreshCost,
            positiveCallback: () => {
                APIHelper.ArtifactShowWindowRefreshByGem(OnSuccessRefresh, OnFailed);
            });
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
    }

    public void OnClickArtifactListRefrashBtnTime()
    {
        UISoundController.Play(UISoundType.Button);
        DateTime now = ServerTime.Now;
        // The current server time is stored as the last free refresh before the request is sent,
        // so the 30-minute wait starts whatever the server replies.
        PlayerPrefs.SetString("NextArtifactRefrashTime", now.ToString("yyyy-MM-dd HH:mm:ss", null));
        APIHelper.ArtifactShowWindowRefresh(OnSuccessRefresh, OnFailed);
        StartCoroutine(ProcessingRefreshTime());
    }

    /// <summary>
    /// Returns the stored last refresh time plus 30 minutes. The write and ParseExact must share
    /// the "yyyy-MM-dd HH:mm:ss" format.
    /// </summary>
    private DateTime GetExpectedRefrashableTime()
    {
        if (!PlayerPrefs.HasKey("NextArtifactRefrashTime"))
        {
            // On first use, a time 30 minutes in the past is stored, so the free refresh is
            // available at once.
            PlayerPrefs.SetString("NextArtifactRefrashTime", ServerTime.Now.AddMinutes(-30).ToString("yyyy-MM-dd HH:mm:ss"));
        }

        return DateTime.ParseExact(PlayerPrefs.GetString("NextArtifactRefrashTime"), "yyyy-MM-dd HH:mm:ss", null).AddMinutes(30);
    }

    /// <summary>
    /// Shows a minutes : seconds countdown to the free refresh. For 95 seconds left, it shows "01 :
    /// 35". It then counts down by one per WaitForSeconds(1) instead of re-reading the clock, and
    /// finally shows "on_free".
    /// </summary>
    IEnumerator ProcessingRefreshTime()
    {
        DateTime temp = GetExpectedRefrashableTime();
        if (temp > ServerTime.Now)
        {
            double totalSecond = (temp - ServerTime.Now).TotalSeconds;
            int minute = (int)(totalSecond / 60L);
            int second = (int)(totalSecond % 60L);
            RefrashTimeText.text = string.Format("{0} : {1}", minute.ToString("D2"), second.ToString("D2"));
            while (totalSecond > 0)
            {
                yield return new WaitForSeconds(1);
                totalSecond -= 1;
                minute = (int)(totalSecond / 60L);
                second = (int)(totalSecond % 60L);
                RefrashTimeText.text = string.Format("{0} : {1}", minute.ToString("D2"), second.ToString("D2"));
            }
            RefrashTimeText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("on_free", string.Empty);
        }
        else
        {
            RefrashTimeText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("on_free", string.Empty);
            yield return new WaitForEndOfFrame();
        }
    }

    public void Update()
    {
        if (!isInitialize) return;

        SetGemRefrashButtonInteractivity();
        SetTimeRefrashButtonInteractivity();

        // The flag stays true unless one of the first _artifactMetaDataIdList.Count items is
        // active. The text itself is emptied by RedrawListItemAndRefreshButton whenever items
        // exist.
        bool isEmptyMessage = true;
        for (int i = 0; i < _artifactMetaDataIdList.Count; i++)
        {
            if (Artifacts[i].gameObject.activeInHierarchy)
            {
                isEmptyMessage = false;
            }
        }
        if (!isEmptyMessage)
        {
            ArtifactEmptyText.color = new Color(0, 0, 0, 0);
        }
        else
        {
            ArtifactEmptyText.color = new Color(1, 1, 1, 1);
        }
    }

    public void OnSuccessRefresh(JSONObject json)
    {
        // The gem balance comes from the server reply, so the shown balance covers a gem refresh
        // without a local deduction.
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem((int)(json["gem"].Number));
        APIHelper.ArtifactShowWindowList(OnSuccessGetArtifactShowWindowList, OnFailed);
    }

    public void OnSuccessGetArtifactShowWindowList(JSONObject json)
    {
        // The local ID list is cleared before PlayerData is updated from the new reply and the
        // slots are redrawn.
        _artifactMetaDataIdList.Clear();
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OnSuccessGetBuyableArtifactMetadataIDList(json);
        RedrawListItemAndRefreshButton();

    }

    public void OnFailed(JSONObject json)
    {
    }
    public void ResetCurrentCoin()
    {
        CurrentCoin.text = StringUtil.BigNumberToString(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AncientCoin);
    }

    public override void OnClose()
    {
        base.OnClose();
        StopCoroutine(ProcessingRefreshTime());
        // Resetting the flag makes the next Build read the titles, the coin balance and the list
        // again.
        isInitialize = false;
    }
}
