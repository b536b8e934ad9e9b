/*
 * Runs the quest tab. It builds the list of quest IDs from player data and feeds them to a
 * recycling scroll rect that binds pooled QuestListItem rows. It also manages the panel for
 * automating the next quest. Initialize runs once: it sets fonts, subscribes to player and rebirth
 * notifications, initialises QuestManager and hooks its artifact callback. OnEnter refreshes the
 * list and OnExit closes every row. Automation is bought with gold at once, or with gems through a
 * confirm dialog and a server call, and both automation buttons stay disabled while the gem
 * purchase is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using TimeUtillity;
using UnityEngine;
using UnityEngine.UI;

public class UIComponentQuestTab : UIComponent
{
    public UIScrollRect _scrollRect;
    public GameObject _autoImageEffect;
    public Image _autoimg;
    public Text _nameText;
    public Button _autoGoldBtn;
    public Text _goldText;
    public Button _autoGemBtn;
    public Text _gemText;
    public Text _autoQuestTitleText;
    public EventTagController EventTag;
    private List<int> _questIDs;
    /// <summary>
    /// Row scripts found under the scroll content at Initialize; they are reused for any number of
    /// quests.
    /// </summary>
    private List<QuestListItem> _questScripts;
    /// <summary>
    /// Backing flag; use the property so button states refresh on each change.
    /// </summary>
    private bool __isAutoQuestJemPurchasingNow = false;

    /// <summary>
    /// The setter recomputes button states, so setting it true disables both automation buttons at
    /// once.
    /// </summary>
    private bool _isAutoQuestJemPurchasingNow
    {
        get
        {
            return __isAutoQuestJemPurchasingNow;
        }
        set
        {
            __isAutoQuestJemPurchasingNow = value;
            UpdateByPlayerData();
        }
    }

    /// <summary>
    /// Makes each row's Initialize run only once, so its notification handlers are not added again
    /// on later refreshes.
    /// </summary>
    private bool initialized = false;

    public override void OnEnter()
    {
        base.OnEnter();
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.OpenQuestTab);
        RefreshQuestList();
    }

    /// <summary>
    /// Closes every row so their upgrade-button coroutines stop and the extra buttons hide while
    /// the tab is away.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();

        for (int i = 0; i < _questScripts.Count; ++i)
        {
            _questScripts[i].OnClose();
        }

        _autoImageEffect.SetActive(false);
    }

    public override void Initialize()
    {
        base.Initialize();
        _nameText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        _goldText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
        _gemText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
        _autoQuestTitleText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PlayerProperty, UpdateByPlayerData);
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.IsRebirth, RefreshQuestList);
        _autoQuestTitleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("automatically_quest",string.Empty);
        _questScripts = new List<QuestListItem>(_scrollRect.content.GetComponentsInChildren<QuestListItem>());
        initialized = false;

        Singleton.MonoBehaviour<QuestManager>.Instance.Initialize();
        // Artifact or buff changes from QuestManager are forwarded to every row.
        Singleton.MonoBehaviour<QuestManager>.Instance.ApplyArtifactOrBuffCallback = ApplyArtifactValue;

        RefreshQuestList();
    }

    /// <summary>
    /// Also runs on rebirth. List order follows PlayerData.Quests, and the first call initialises
    /// every row before binding.
    /// </summary>
    public void RefreshQuestList()
    {
        _questIDs = new List<int>(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.ConvertAll(q => { return q.ID; }));

        // The bind callback is set before Init so rows created by the scroll rect are filled
        // through SetQuestItem.
        _scrollRect.SetObject = SetQuestItem;
        _scrollRect.Init(_questIDs.Count);

        if (initialized)
        {
            _scrollRect.Refresh();
        }
        else
        {
            initialized = true;

            for (int i = 0; i < _questScripts.Count; ++i)
            {
                _questScripts[i].Initialize();
            }

            _scrollRect.Refresh();
        }

        SetCurrentAutoQuest();
    }

    private void ApplyArtifactValue()
    {
        for (int questScriptsIndex = 0; questScriptsIndex < _questScripts.Count; ++questScriptsIndex)
        {
            _questScripts[questScriptsIndex].ApplyingArtifactValue();
        }
    }

    /// <summary>
    /// objIndex wraps by the row count, so with 8 rows pool index 9 uses row 1. Data index 0 gets
    /// TOP and the last gets BOTTOM; with a single quest, TOP wins because it is checked first.
    /// </summary>
    private void SetQuestItem(GameObject obj, int objIndex, int dataIndex)
    {
        objIndex = objIndex % _questScripts.Count;
        if (dataIndex == 0)
        {
            _questScripts[objIndex].SetQuest(_questIDs[dataIndex], LIST_ITEM_POSITION.TOP);
        }
        else if (dataIndex == _questIDs.Count - 1)
        {
            _questScripts[objIndex].SetQuest(_questIDs[dataIndex], LIST_ITEM_POSITION.BOTTOM);
        }
        else
        {
            _questScripts[objIndex].SetQuest(_questIDs[dataIndex], LIST_ITEM_POSITION.MIDDLE);
        }
    }

    /// <summary>
    /// QuestManager applies the automation first; gold is taken here only when it returns a quest
    /// ID of 0 or more.
    /// </summary>
    public void OnClickAutoButton()
    {
        UISoundController.Play(UISoundType.Button);
        int questId = SetAutoQuest();

        if (questId >= 0)
        {
            PushUpgradeEffect();
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold - Singleton.Normal<CSVData>.Instance.GetQuestData(questId).AutomationCostGold);
        }
    }

    /// <summary>
    /// Returns -1 when QuestManager has no quest to automate; otherwise it refreshes the panel and
    /// tells every row.
    /// </summary>
    private int SetAutoQuest()
    {
        int nextAutoQuestId = Singleton.MonoBehaviour<QuestManager>.Instance.SetAutoQuest();
        if (nextAutoQuestId == -1)
            return -1;

        SetCurrentAutoQuest();

        for (int i = 0; i < _questScripts.Count; ++i)
        {
            _questScripts[i].SetAuto(nextAutoQuestId);
        }

        return nextAutoQuestId;
    }

    /// <summary>
    /// Acts only in the ENABLE state. The pending flag is set before the dialog opens, and cancel,
    /// success or failure clears it.
    /// </summary>
    public void OnClickAutoGemButton()
    {
        UISoundController.Play(UISoundType.Button);
        KeyValuePair<int, QuestManager.AUTO_QUEST_STATE> autoQuestState = Singleton.MonoBehaviour<QuestManager>.Instance.GetCurrentAutoQuestState();
        if (autoQuestState.Value != QuestManager.AUTO_QUEST_STATE.ENABLE)
            return;
        _isAutoQuestJemPurchasingNow = true;
        CSVData.QuestData nextQuestData = Singleton.Normal<CSVData>.Instance.GetQuestData(autoQuestState.Key);

        DialogDataConfirmCost dialogData = new DialogDataConfirmCost(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("quest_auto_gem_title", string.Empty),
                                                                     Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("quest_auto_gem_desc", string.Empty),
                                                                     COST_TYPE.GEM,
                                                                     (int)(nextQuestData.AutomationCostGem),
                                                                     delegate ()
                                                                     {
                                                                         PushUpgradeEffect();
                                                                         APIHelper.QuestAutoUpgrade((int)nextQuestData.AutomationCostGem, OnSuccesUpgradeUseGem, OnFailedUpgradeUseGem);
                                                                         Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.InGameLoadingStart);
                                                                     },
                                                                     delegate ()
                                                                     {
                                                                         _isAutoQuestJemPurchasingNow = false;
                                                                     });

        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
    }

    /// <summary>
    /// The gem balance comes from the server's "gem" field; automation is then applied locally
    /// before the buttons unlock.
    /// </summary>
    public void OnSuccesUpgradeUseGem(JSONObject json)
    {
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem((int)json["gem"].Number);
        SetAutoQuest();
        _isAutoQuestJemPurchasingNow = false;
    }

    /// <summary>
    /// Deactivating first lets an effect that is already running start again on reactivation.
    /// </summary>
    private void PushUpgradeEffect()
    {
        if (_autoImageEffect.activeInHierarchy)
        {
            _autoImageEffect.SetActive(false);
        }

        _autoImageEffect.SetActive(true);
    }

    public void OnFailedUpgradeUseGem(JSONObject json)
    {
        _isAutoQuestJemPurchasingNow = false;
    }

    /// <summary>
    /// When no table data exists for the key, the icon and texts keep their old values. MAX shows
    /// "Max"; the gem price comes from EventManager.GetCost given the table's gem cost.
    /// </summary>
    public void SetCurrentAutoQuest()
    {
        KeyValuePair<int, QuestManager.AUTO_QUEST_STATE> autoQuestState = Singleton.MonoBehaviour<QuestManager>.Instance.GetCurrentAutoQuestState();
        CSVData.QuestData autoQuestData = Singleton.Normal<CSVData>.Instance.GetQuestData(autoQuestState.Key);

        EventTag.SetEventTag(EventManager.KIND_OF_EVENT.QUEST, autoQuestState.Key);

        if (autoQuestData != null)
        {
            _autoimg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("quest/{0}", autoQuestData.IconResource));
            _nameText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(autoQuestData.Name, string.Empty);
            _goldText.text = autoQuestState.Value == QuestManager.AUTO_QUEST_STATE.MAX ? "Max" : StringUtil.BigNumberToString(autoQuestData.AutomationCostGold);
            _gemText.text = autoQuestState.Value == QuestManager.AUTO_QUEST_STATE.MAX ? "Max" : StringUtil.BigNumberToString(Singleton.Normal<EventManager>.Instance.GetCost(EventManager.KIND_OF_EVENT.QUEST, autoQuestState.Key, autoQuestData.AutomationCostGem));
        }

        UpdateByPlayerData();
    }

    /// <summary>
    /// Buttons are enabled only in the ENABLE state with table data present and a balance that
    /// covers each cost; every other path disables both.
    /// </summary>
    public void UpdateByPlayerData()
    {
        if (_isAutoQuestJemPurchasingNow)
        {
            _autoGemBtn.interactable = false;
            _autoGoldBtn.interactable = false;
            return;
        }

        KeyValuePair<int, QuestManager.AUTO_QUEST_STATE> autoQuestState = Singleton.MonoBehaviour<QuestManager>.Instance.GetCurrentAutoQuestState();
        if (autoQuestState.Value == QuestManager.AUTO_QUEST_STATE.ENABLE)
        {
            CSVData.QuestData autoQuestData = Singleton.Normal<CSVData>.Instance.GetQuestData(autoQuestState.Key);
            if (autoQuestData != null)
            {
                _autoGemBtn.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem >= autoQuestData.AutomationCostGem;
                _autoGoldBtn.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= autoQuestData.AutomationCostGold;
                return;
            }
        }

        _autoGemBtn.interactable = false;
        _autoGoldBtn.interactable = false;
    }
}
