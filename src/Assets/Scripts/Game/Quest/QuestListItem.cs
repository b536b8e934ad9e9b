/*
 * Drives one pooled row of the quest list. SetQuest binds the row to a quest ID, loads its table
 * data and the player's record, and draws either the locked or the opened layout. Each frame,
 * Update asks QuestManager for elapsed and total time, which moves the progress bar, countdown and
 * collect button and plays the earned-gold pop once per finished cycle. Upgrade clicks call
 * QuestManager to open or level the quest and then redraw level, output, costs and button states.
 * Three quick taps or a drag on the single upgrade button reveal the ten and hundred buttons, and
 * two one-second countdown coroutines reset the tap count and hide those buttons again. Initialize
 * must run once before use so the row follows player and buff notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TimeUtillity;
using UnityEngine;
using UnityEngine.UI;

public class QuestListItem : MonoBehaviour
{
    public Text _nameText;
    public Text LevelText;
    public Image TabMe;

    public Slider _timeProcessing;
    public Image _questImg;
    public RawImage DeActivatedPanel;

    public Button _questBtn;
    public Button _questUpgradeBtn;
    public Button _questUpgradeBtnTen;
    public Button _questUpgradeBtnHundred;
    public Text _increaseGoldText;
    public Text _increaseGoldTextTen;
    public Text _increaseGoldTextHundred;
    public Text _upgradeGoldText;
    public Text _upgradeGoldTextTen;
    public Text _upgradeGoldTextHundred;
    public Text _outputText;
    public Text _timeText;
    public Image TopMargin;
    public Image BottomMargin;

    public Animator EarnedGoldEffect;
    public Animator LevelUpEffectAnimator;
    public Text EarnGoldAmountText;

    /// <summary>
    /// Quest the row is bound to; SetAuto compares against it, and every QuestManager call from
    /// this row passes it.
    /// </summary>
    private int _questID;
    private CSVData.QuestData _questData;
    /// <summary>
    /// Player record for the bound quest; null until SetQuest runs, and Update and
    /// UpdateByPlayerData do nothing while it is null. Each upgrade replaces it with the record
    /// that OpenQuest or LevelUpQuest returns.
    /// </summary>
    private PlayerData.Quest _playerQuest;

    /// <summary>
    /// Seconds left before the quick-tap count clears; ClickCountResetByTimer lowers it once per
    /// second and every upgrade tap puts it back to 2.
    /// </summary>
    private float _clickResetTimer;
    /// <summary>
    /// Upgrade taps counted inside the reset window; a third tap opens the ten and hundred buttons.
    /// </summary>
    private int _clickCount;
    /// <summary>
    /// True while the ten and hundred buttons are shown, so OnOpenUpgradeButtons does not start a
    /// second countdown.
    /// </summary>
    private bool _advencedUpgradeButtonsOpen;
    /// <summary>
    /// Seconds the ten and hundred buttons stay visible; lowered once per second and put back to 5
    /// whenever one of them is used.
    /// </summary>
    private float _advancedUpgradeButtonsActivateTimer;
    /// <summary>
    /// Makes the gold pop fire once per completion; Update clears it while the quest runs.
    /// UpdateByPlayerData sets it, so a completion already showing when player data changes gets no
    /// pop.
    /// </summary>
    private bool _isPopEffectOn;

    /// <summary>
    /// The level-up effect child must exist under the quest image, because Find's result is used
    /// without a null check; hiding it keeps it from showing when the row is enabled again.
    /// </summary>
    void OnDisable()
    {
        _questImg.transform.Find("fx_quest_levelup").gameObject.SetActive(false);
    }

    /// <summary>
    /// OnClose runs first so the previous binding's coroutines stop and its extra buttons hide.
    /// PlayerData.Quests must hold this ID, since the state check below reads the found record
    /// without a null check.
    /// </summary>
    public void SetQuest(int questID, LIST_ITEM_POSITION position)
    {
        OnClose();

        _questID = questID;
        this.gameObject.name = _questID.ToString();
        _questData = Singleton.Normal<CSVData>.Instance.GetQuestData(_questID);
        _playerQuest = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Find(quest => quest.ID == questID);

        EarnedGoldEffect.gameObject.SetActive(false);
        SetQuestPosition(position);

        if (_playerQuest.State == PlayerData.Quest.STATE.CLOSED)
        {
            SetQuestNotOpen();
        }
        else
        {
            SetQuestAlreadyOpen();
        }

        // Key is elapsed seconds and Value the total duration (Update shows Key/Value as
        // progress); Key >= Value means the cycle can be collected.
        KeyValuePair<double, double> questTime = Singleton.MonoBehaviour<QuestManager>.Instance.GetQuestTime(_questID);
        if (questTime.Key >= questTime.Value)
        {
            // The tap hint shows only for an opened quest; _questBtn keeps whatever
            // SetQuestAlreadyOpen or SetQuestNotOpen chose.
            TabMe.gameObject.SetActive(_playerQuest.State == PlayerData.Quest.STATE.OPENED);
        }
        else
        {
            _questBtn.interactable = false;
            TabMe.gameObject.SetActive(false);
        }

        // Full duration for now; Update switches it to the remaining time while the quest runs.
        _timeText.text = TimeUtillity.TimeExtension.ToTimeString(TimeSpan.FromSeconds(questTime.Value));

        _nameText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(_questData.Name, string.Empty);
        _questImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("quest/{0}", _questData.IconResource));

        UpdateByPlayerData();
    }

    /// <summary>
    /// Sets the divider lines: TOP puts x delta 0 on the top line, the BOTTOM case (any value not
    /// TOP or MIDDLE) puts 0 on the bottom line, and every other edge uses -40.
    /// </summary>
    private void SetQuestPosition(LIST_ITEM_POSITION position)
    {
        if (position == LIST_ITEM_POSITION.TOP)
        {
            TopMargin.rectTransform.sizeDelta = new Vector2(0, 2);
            TopMargin.rectTransform.anchoredPosition = new Vector2(0, 2);
            BottomMargin.rectTransform.sizeDelta = new Vector2(-40, 2);
            BottomMargin.rectTransform.anchoredPosition = new Vector2(0, -2);
        }
        else if (position == LIST_ITEM_POSITION.MIDDLE)
        {
            TopMargin.rectTransform.sizeDelta = new Vector2(-40, 2);
            TopMargin.rectTransform.anchoredPosition = new Vector2(0, 2);
            BottomMargin.rectTransform.sizeDelta = new Vector2(-40, 2);
            BottomMargin.rectTransform.anchoredPosition = new Vector2(0, -2);
        }
        else
        {
            TopMargin.rectTransform.sizeDelta = new Vector2(-40, 2);
            TopMargin.rectTransform.anchoredPosition = new Vector2(0, 2);
            BottomMargin.rectTransform.sizeDelta = new Vector2(0, 2);
            BottomMargin.rectTransform.anchoredPosition = new Vector2(0, -2);
        }
    }

    /// <summary>
    /// Reached only for a record that is not CLOSED, and it reads Level through an OpenedQuest
    /// cast, so such a record must be an OpenedQuest.
    /// </summary>
    private void SetQuestAlreadyOpen()
    {
        LevelText.text = string.Format("Lv. {0}", (_playerQuest as PlayerData.OpenedQuest).Level.ToString());
        _questBtn.interactable = true;
        _questImg.color = new Color(1, 1, 1, 1);



        // Gain per level is the table increase times QuestManager's combined artifact-and-buff
        // multiplier.
        _increaseGoldText.text = string.Format("+{0}", StringUtil.BigNumberToString(_questData.IncreaseOutputOfUpgrade * Singleton.MonoBehaviour<QuestManager>.Instance.QuestOutputArtifactAndBuff));
        _increaseGoldTextTen.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("level_up_ten",string.Empty);
        _increaseGoldTextHundred.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("level_up_hundred", string.Empty);
        UpdateUpgradeCostText();
        
        _outputText.text = StringUtil.BigNumberToString(_playerQuest.Output);
        // Dragging the upgrade button also opens the ten and hundred buttons.
        _questUpgradeBtn.GetComponent<UIDragOnController>().OnDragAction = OnOpenUpgradeButtons;
        DeActivatedPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Locked layout: level 0, half-transparent icon, base output from the table, and the overlay
    /// panel shown. Costs still come from the player's record, whose OPEN slot UpdateByPlayerData
    /// checks against gold.
    /// </summary>
    private void SetQuestNotOpen()
    {
        LevelText.text = string.Format("Lv. {0}", 0);
        _questBtn.interactable = false;
        _questImg.color = new Color(1, 1, 1, 0.5f);
        TabMe.gameObject.SetActive(false);
        _increaseGoldText.text = LanguageManagerExtension.ToLocalized("quest_open");
        _increaseGoldTextTen.text = LanguageManagerExtension.ToLocalized("level_up_ten"); ;
        _increaseGoldTextHundred.text = LanguageManagerExtension.ToLocalized("level_up_hundred"); ;
        UpdateUpgradeCostText();
        _outputText.text = StringUtil.BigNumberToString(_questData.BasicOutput);
        _timeProcessing.value = 0;
        DeActivatedPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// The tab calls this once per row on its first refresh. Two handlers go on the buff subject so
    /// the gain text and cost texts both refresh.
    /// </summary>
    public void Initialize()
    {
        SetFont();
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PlayerProperty, new NotificationCenter.UpdateDelegator(UpdateByPlayerData));
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.GamePropertyBuffChanged, new NotificationCenter.UpdateDelegator(UpdateIncreaseGoldText));
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.GamePropertyBuffChanged, new NotificationCenter.UpdateDelegator(UpdateUpgradeCostText));
    }

    private void SetFont()
    {
        Font stringFont = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        Font numberFont = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();

        _nameText.font = stringFont;
        LevelText.font = stringFont;
        _increaseGoldText.font = stringFont;
        _increaseGoldTextTen.font = stringFont;
        _increaseGoldTextHundred.font = stringFont;
        _upgradeGoldText.font = stringFont;
        _upgradeGoldTextTen.font = stringFont;
        _upgradeGoldTextHundred.font = stringFont;
        _outputText.font = stringFont;
        _timeText.font = stringFont;
        EarnGoldAmountText.font = numberFont;
    }

    /// <summary>
    /// Polls QuestManager every frame while the row is bound.
    /// </summary>
    private void Update()
    {
        if (_playerQuest == null)
        {
            return;
        }

        KeyValuePair<double, double> questTime = Singleton.MonoBehaviour<QuestManager>.Instance.GetQuestTime(_questID);

        bool IsQuestComplete = questTime.Key >= questTime.Value;
        ManageQuestButton(IsQuestComplete);

        if (IsQuestComplete)
        {
            _timeProcessing.value = 0;
          
            _timeText.text = TimeSpan.FromSeconds(questTime.Value).ToTimeString();

            // Key > 0 keeps a zero-time state from popping: with Key 0 and Value 0 the quest
            // counts as complete but shows no effect.
            if (questTime.Key > 0 && _isPopEffectOn == false)
            {
                _isPopEffectOn = true;
                EarnedGoldEffect.gameObject.SetActive(true);

                EarnedGoldEffect.SetTrigger("effectOn");
                EarnGoldAmountText.text = string.Format("+{0}", StringUtil.BigNumberToString(_playerQuest.Output));
            }
        }
        else
        {
            _isPopEffectOn = false;
            _questBtn.interactable = false;
            // Example: 30 of 120 seconds elapsed gives a bar of 0.25 and a countdown of 90
            // seconds.
            _timeProcessing.value = (float)(questTime.Key / questTime.Value);
            _timeText.text = TimeSpan.FromSeconds(questTime.Value - questTime.Key).ToTimeString();
        }    
    }

    /// <summary>
    /// The collect button and hint turn on together only when the cycle is done and the quest is
    /// OPENED; in every other case both are off.
    /// </summary>
    private void ManageQuestButton(bool isComplete)
    {
        if (isComplete && _playerQuest.State == PlayerData.Quest.STATE.OPENED)
        {
            _questBtn.interactable = _playerQuest.State == PlayerData.Quest.STATE.OPENED;
            TabMe.gameObject.SetActive(_playerQuest.State == PlayerData.Quest.STATE.OPENED);
        }
        else
        {
            _questBtn.interactable = false;
            TabMe.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each button is enabled when current gold covers its cost slot; a locked quest updates only
    /// the single button, against its OPEN slot.
    /// </summary>
    private void UpdateByPlayerData()
    {
        _isPopEffectOn = true;

        if (_playerQuest == null)
        {
            return;
        }

        if (_playerQuest is PlayerData.OpenedQuest == false)
        {
            _questUpgradeBtn.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= _playerQuest.LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.OPEN];
        }
        else
        {
            _questUpgradeBtn.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= _playerQuest.LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.OPEN];
            _questUpgradeBtnTen.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= _playerQuest.LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.TEN];
            _questUpgradeBtnHundred.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= _playerQuest.LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.HUNDRED];
        }
    }

    /// <summary>
    /// The tab calls this on every row after automation is bought; only the matching row re-reads
    /// its record from PlayerData.Quests, so later reads use the list's current object.
    /// </summary>
    public void SetAuto(int questID)
    {
        if (_questID != questID)
            return;

        _playerQuest = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Find(quest => quest.ID == _questID);
    }

    private void OnClickComplete()
    {
        Singleton.MonoBehaviour<QuestManager>.Instance.StartQuest(_questID);
    }

    /// <summary>
    /// Reached by a drag or by the third quick tap. It ignores locked quests and an already open
    /// set; otherwise it starts a countdown that hides the buttons once
    /// _advancedUpgradeButtonsActivateTimer, left at 5 by OnClose or OnCloseUpgradeButtons, reaches
    /// 0.
    /// </summary>
    private void OnOpenUpgradeButtons()
    {
        if (_playerQuest.State == PlayerData.Quest.STATE.CLOSED)
            return;

        if (_advencedUpgradeButtonsOpen == false && _playerQuest != null)
        {
            UpdateUpgradeCostText();
            _questUpgradeBtnTen.gameObject.SetActive(true);
            _questUpgradeBtnHundred.gameObject.SetActive(true);
            _advencedUpgradeButtonsOpen = true;
            StartCoroutine(AdvancedUpgradeButtonResetByTimer()); 
        }
    }

    /// <summary>
    /// Putting the timer back to 5 gives the next opening a full five-second window.
    /// </summary>
    public void OnCloseUpgradeButtons()
    {
        _questUpgradeBtnTen.gameObject.SetActive(false);
        _questUpgradeBtnHundred.gameObject.SetActive(false);
        _advencedUpgradeButtonsOpen = false;
        _advancedUpgradeButtonsActivateTimer = 5f;
    }

    /// <summary>
    /// Called through the tab when QuestManager reports an artifact or buff change. Example:
    /// increase 200 with a quest_gold buff of 0.5 gives 200 × 1.5 / 100 = +3. Without a record it
    /// shows the open label and leaves the output text unchanged.
    /// </summary>
    public void ApplyingArtifactValue()
    {
        string questImgValue = null;

        if (_playerQuest == null)
        {
            questImgValue = LanguageManagerExtension.ToLocalized("quest_open");
        }
        else
        {
            float artifactBuffValue = 1f + Singleton.Normal<ArtifactManager>.Instance.GetArtifactBuffByType(eArtifactOptionType.quest_gold);
            double upgradeValue = _questData.IncreaseOutputOfUpgrade * artifactBuffValue / 100;
            questImgValue = string.Format("+{0}", upgradeValue.ToBigNum());
        }
        _increaseGoldText.text = questImgValue;
        if (_playerQuest != null)
        {
            _outputText.text = StringUtil.BigNumberToString(_playerQuest.Output);
        }
    }

    /// <summary>
    /// Same gain formula as ApplyingArtifactValue, but a CLOSED quest also gets the open label, and
    /// the ten and hundred labels are reset.
    /// </summary>
    private void UpdateIncreaseGoldText()
    {
        string questImgValue = null;

        if (_playerQuest == null || _playerQuest.State == PlayerData.Quest.STATE.CLOSED)
        {
            questImgValue = LanguageManagerExtension.ToLocalized("quest_open");
        }
        else
        {
            float artifactBuffValue = 1f + Singleton.Normal<ArtifactManager>.Instance.GetArtifactBuffByType(eArtifactOptionType.quest_gold);
            double upgradeValue = _questData.IncreaseOutputOfUpgrade * artifactBuffValue / 100;
            questImgValue = string.Format("+{0}", upgradeValue.ToBigNum());
        }

        _increaseGoldText.text = questImgValue;
        _increaseGoldTextTen.text = LanguageManagerExtension.ToLocalized("level_up_ten");
        _increaseGoldTextHundred.text = LanguageManagerExtension.ToLocalized("level_up_hundred");
    }

    /// <summary>
    /// Stops both countdown coroutines and restores their starting values; runs at the start of
    /// SetQuest and when the tab exits.
    /// </summary>
    public void OnClose()
    {
        StopAllCoroutines();
        _clickResetTimer = 2f;
        _advancedUpgradeButtonsActivateTimer = 5f;
        _clickCount = 0;
        _advencedUpgradeButtonsOpen = false;
        _questUpgradeBtnHundred.gameObject.SetActive(false);
        _questUpgradeBtnTen.gameObject.SetActive(false);
    }

    /// <summary>
    /// LevelUpCost is indexed by LEVEL_UP_STEP; _playerQuest must be set before this runs.
    /// </summary>
    private void UpdateUpgradeCostText()
    {
        _upgradeGoldText.text = _playerQuest.LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.OPEN].ToBigNum();
        _upgradeGoldTextTen.text = _playerQuest.LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.TEN].ToBigNum();
        _upgradeGoldTextHundred.text = _playerQuest.LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.HUNDRED].ToBigNum();
    }

    /// <summary>
    /// Each pass waits one second and subtracts one, so a timer of 2 ends after two passes. Taps
    /// reset it to 2, so the count clears only after a stretch with no taps.
    /// </summary>
    private IEnumerator ClickCountResetByTimer()
    {
        while (_clickResetTimer > 0)
        {
            yield return new WaitForSeconds(1);
            _clickResetTimer -= 1;
        }
        _clickCount = 0;
    }

    /// <summary>
    /// From 5 this runs five one-second passes before hiding the buttons; each use of an extra
    /// button resets the value and lengthens the wait.
    /// </summary>
    private IEnumerator AdvancedUpgradeButtonResetByTimer()
    {
        while (_advancedUpgradeButtonsActivateTimer > 0f)
        {
            yield return new WaitForSeconds(1f);
            _advancedUpgradeButtonsActivateTimer -= 1;
        }

        OnCloseUpgradeButtons();
    }

    #region 퀘스트 아이템 클릭 콜백
    /// <summary>
    /// Opens the detail popup for an opened quest, pushed in front of other dialogs; a null or
    /// CLOSED record is ignored.
    /// </summary>
    public void QuestListItemTabCallBack()
    {

        if (_playerQuest == null)
        {
            return; 
        }
        if (_playerQuest.State == PlayerData.Quest.STATE.CLOSED)
        {
            return;
        }

        UISoundController.Play(UISoundType.Tab);

        DialogData pushedData = new DialogDataQuestDetailPopUp(_questID);
        Singleton.Normal<DialogManager>.Instance.PushFirst(pushedData);
    }

    /// <summary>
    /// Starts the quest only when it is OPENED and its StartTime is later than
    /// ServerTime.RealtimeNow.
    /// </summary>
    public void OnClickQuestImg()
    {
        UISoundController.Play(UISoundType.Button);

        if (_playerQuest.State == PlayerData.Quest.STATE.OPENED && (_playerQuest as PlayerData.OpenedQuest).StartTime > ServerTime.RealtimeNow)
        {
            OnClickComplete();
        }
    }

    /// <summary>
    /// On a locked quest the first press opens it and switches the row to the opened look; later
    /// presses level it by one step. Tap tracking: tap 1 starts the reset coroutine, tap 2 only
    /// counts, tap 3 inside the window opens the extra buttons, and further taps while they are
    /// open renew their five seconds.
    /// </summary>
    public void OnClickUpgradeBtn()
    {
        UISoundController.Play(UISoundType.Button);

        if (_playerQuest is PlayerData.OpenedQuest == false)
        {
            _playerQuest = Singleton.MonoBehaviour<QuestManager>.Instance.OpenQuest(_questID, true);
            _upgradeGoldText.text = StringUtil.BigNumberToString(_questData.BasicCostOfUpgrade);
            // Stays off here; Update turns it on once the first cycle completes.
            _questBtn.interactable = false;
            _questImg.color = new Color(1, 1, 1, 1);
            _questUpgradeBtn.GetComponent<UIDragOnController>().OnDragAction = OnOpenUpgradeButtons;
            DeActivatedPanel.gameObject.SetActive(false);
        }
        else
        {
            _playerQuest = Singleton.MonoBehaviour<QuestManager>.Instance.LevelUpQuest(_questID, PlayerData.Quest.LEVEL_UP_STEP.OPEN);
        }

        SetAfterUpgrade();

        if (_clickCount == 0)
        {
            _clickCount++;
            _clickResetTimer = 2f;
            StartCoroutine(ClickCountResetByTimer());
        }
        else
        {
            _clickCount++;
            _clickResetTimer = 2f;

            if (_clickCount > 2)
            {
                if (_advencedUpgradeButtonsOpen == false)
                {
                    OnOpenUpgradeButtons();
                }
                else
                {
                    _advancedUpgradeButtonsActivateTimer = 5f;
                }
            }
        }
    }

    /// <summary>
    /// Resetting the timer keeps the extra buttons visible while they are in use.
    /// </summary>
    public void OnClickUpgradeTen()
    {
        UISoundController.Play(UISoundType.Button);

        _playerQuest = Singleton.MonoBehaviour<QuestManager>.Instance.LevelUpQuest(_questID, PlayerData.Quest.LEVEL_UP_STEP.TEN);
        SetAfterUpgrade();
        _advancedUpgradeButtonsActivateTimer = 5f;
    }

    public void OnClickUpgradeHundred()
    {
        UISoundController.Play(UISoundType.Button);

        _playerQuest = Singleton.MonoBehaviour<QuestManager>.Instance.LevelUpQuest(_questID, PlayerData.Quest.LEVEL_UP_STEP.HUNDRED);
        SetAfterUpgrade();
        _advancedUpgradeButtonsActivateTimer = 5f;
    }

    /// <summary>
    /// Reads Level through an OpenedQuest cast, so the record returned by OpenQuest or LevelUpQuest
    /// must be an OpenedQuest.
    /// </summary>
    private void SetAfterUpgrade()
    {
        LevelText.text = string.Format("Lv. {0}", (_playerQuest as PlayerData.OpenedQuest).Level.ToString());
        _increaseGoldText.text = "+" + StringUtil.BigNumberToString(_questData.IncreaseOutputOfUpgrade * Singleton.MonoBehaviour<QuestManager>.Instance.QuestOutputArtifactAndBuff);
        UpdateUpgradeCostText();
        UpdateUpgradeButton();
        _outputText.text = StringUtil.BigNumberToString(_playerQuest.Output);
    }

    /// <summary>
    /// Gold is compared with each step's cost so only buttons the player can afford respond.
    /// </summary>
    void UpdateUpgradeButton()
    {
        _questUpgradeBtn.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= _playerQuest.LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.OPEN];
        _questUpgradeBtnTen.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= _playerQuest.LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.TEN];
        _questUpgradeBtnHundred.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= _playerQuest.LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.HUNDRED];
    }
    #endregion
}
