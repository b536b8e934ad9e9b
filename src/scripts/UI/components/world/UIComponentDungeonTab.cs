/*
 * Drives the dungeon tab: it lists daily dungeon quests, shows the chosen party and the ticket
 * count with its recharge countdown, and starts dungeon runs through server requests. A small
 * state machine of UIDungeonTabState objects, registered in Initialize and keyed by State,
 * receives events such as auto-enter on or off, screen touches and a finished party. ChangeState
 * exits the current state, if any, before entering the new one. OnClickDungeonEnter checks the
 * party, tickets and gems, then EnterDungeon sends a buy-ticket or use-ticket request. Its success
 * handlers update player data, open the quest dialog and switch the battle to a dungeon battle.
 * Coroutines run the ticket display, a midnight quest reset and an idle timer while the tab is
 * shown, and OnExit stops them all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Boomlagoon.JSON;
using System.Linq;

public class UIComponentDungeonTab : UIComponent
{
    [SerializeField] private UIScrollRect QuestListRect;
    [SerializeField] private Text DungeonHeadDayQuest;

    [SerializeField] private Text DungeonHeadText;
    [SerializeField] private Text DungeonEnterButtonText;
    [SerializeField] private Text MakePartyText;
    [SerializeField] private Text AutoEnterText;
    [SerializeField] private Text DungeonTicketCount;
    [SerializeField] private Text DungeonTicketChargeTime;

    [SerializeField] private Toggle AutoEnterToggle;
    [SerializeField] private Transform SelectedHeroPanel;

    public HeroSlotBetter HeroSlotPrefab;
    /// <summary>
    /// None means no state is active: OnExit sets it, and ChangeState, OnStateEvent and Update then
    /// skip any state lookup.
    /// </summary>
    private UIDungeonTabState.State currentState = UIDungeonTabState.State.Normal;
    /// <summary>
    /// Filled once in Initialize with six entries and no entry for None, so indexing it with None
    /// would throw.
    /// </summary>
    private Dictionary<UIDungeonTabState.State, UIDungeonTabState> states = new Dictionary<UIDungeonTabState.State, UIDungeonTabState>();
    private const string str_max = "MAX";
    /// <summary>
    /// PlayerPrefs key holding the ServerTime string of the last caution-dialog close; OnEnter
    /// compares its date with today's server date.
    /// </summary>
    private const string lastCautionCloseTimeKey = "last_caution_close_time";
    /// <summary>
    /// Seconds without a left mouse press before the user counts as idle: userSleepTimeCount starts
    /// here and reaches 0 after 90 one-second ticks.
    /// </summary>
    private const float thinkUserSleepTime = 90f;
    private float userSleepTimeCount = thinkUserSleepTime;

    /// <summary>
    /// Handles kept so the two ticket coroutines can be stopped or replaced one at a time; null
    /// means not running.
    /// </summary>
    Coroutine ticketCountCoroutine, ticketTimeCoroutine;

    /// <summary>
    /// Stored in PlayerPrefs as 1 or 0, so the auto-enter choice persists across sessions.
    /// </summary>
    bool AutoEnter
    {
        get
        {
            return PlayerPrefs.GetInt("is_autoenter_checked", 0) != 0;
        }
        set
        {
            PlayerPrefs.SetInt("is_autoenter_checked", value ? 1 : 0);
        }
    }

    public override void Initialize()
    {
        base.Initialize();

        UIDungeonTabState._dungeonTab = this;

        states[UIDungeonTabState.State.Normal] = new UIDungeonTabNormal();
        states[UIDungeonTabState.State.WaitForMakeParty] = new UIDungeonTabWaitForMakeParty();
        states[UIDungeonTabState.State.WaitForTicketCharge] = new UIDungeonTabWaitForTicketCharge();
        states[UIDungeonTabState.State.WaitForCountDown] = new UIDungeonTabWaitForCountDown();
        states[UIDungeonTabState.State.WaitForEnterRequest] = new UIDungeonTabWaitEnterRequest();
        states[UIDungeonTabState.State.WaitForBattleFinish] = new UIDungeonTabWaitForBattleFinish();

        // After a dungeon reward arrives, the tab returns to Normal, replays the auto-enter event
        // and restarts the ticket counter that EnterDungeon stopped.
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.FinishedGetDungeonReward, () =>
        {
            QuestListRect.Refresh();
            ChangeState(UIDungeonTabState.State.Normal);
            // Toggle state maps to DungeonTabEvent by numeric value, 0 when on and 1 when off;
            // OnEnter, PressAutoEnterToggleButton and OnFailedEnter use the same mapping.
            OnStateEvent((UIDungeonTabState.DungeonTabEvent)(AutoEnterToggle.isOn ? 0 : 1));
            if (ticketCountCoroutine == null)
            {
                ticketCountCoroutine = StartCoroutine(TicketCountUpdate());
            }
        });

        // One list row per dungeon achievement; SetQuest fills each visible item from its data
        // index.
        QuestListRect.Init(Singleton.Normal<CSVData>.Instance.DungeonAchievementDatas.Count);
        QuestListRect.SetObject = SetQuest;

        DungeonHeadDayQuest.text = "dungeon_day_quest".ToLocalized();

        DungeonHeadText.text = "dungeon_tab_head".ToLocalized();
        DungeonEnterButtonText.text = "dungeon_enter".ToLocalized();
        MakePartyText.text = "rebirth_party_change".ToLocalized();

        StopAllCoroutines();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Clears coroutines left from an earlier visit, so the timers started below are never
        // doubled.
        StopAllCoroutines();

        QuestListRect.Refresh();
        RedrawDungeonPartyList();
        ChangeState(UIDungeonTabState.State.Normal);

        // If the toggle already matches the stored choice, the event is sent here. Otherwise the
        // toggle is set to the stored value, which in Unity raises onValueChanged, and no event is
        // sent directly.
        if (AutoEnterToggle.isOn == AutoEnter)
        {
            OnStateEvent((UIDungeonTabState.DungeonTabEvent)(AutoEnterToggle.isOn ? 0 : 1));
        }
        else
        {
            AutoEnterToggle.isOn = AutoEnter;
        }

        StartCoroutine(MidnightSequence());
        StartCoroutine(CheckUserSleep());

        ticketCountCoroutine = StartCoroutine(TicketCountUpdate());

        var lastCautionCloseTimeString = PlayerPrefs.GetString(lastCautionCloseTimeKey, string.Empty);
        // The caution dialog opens at most once per server day: when no close time is stored, or
        // the stored date differs from today's.
        if (string.IsNullOrEmpty(lastCautionCloseTimeString) == true || DateTime.Parse(lastCautionCloseTimeString).Date != ServerTime.Now.Date)
        {
            OnClickShowCaution();
        }
    }

    public override void OnExit()
    {
        base.OnExit();

        // Exits the active state and marks none active, so events from Update or callbacks are
        // ignored while the tab is hidden.
        if (currentState != UIDungeonTabState.State.None)
        {
            states[currentState].OnExit();
            currentState = UIDungeonTabState.State.None;
        }

        StopAllCoroutines();
        // StopAllCoroutines does not clear stored handles; they are nulled here so later null
        // checks see the coroutines as stopped.
        ticketCountCoroutine = ticketTimeCoroutine = null;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Once idle, a press restarts the countdown coroutine, which resets the count itself.
            // Otherwise the press only refills the count to 90.
            if (userSleepTimeCount <= 0f)
            {
                StartCoroutine(CheckUserSleep());
            }
            else
            {
                userSleepTimeCount = thinkUserSleepTime;
            }

            if (currentState != UIDungeonTabState.State.None)
            {
                // Every left press is also forwarded to the active state as TouchScreen.
                states[currentState].OnEvent(UIDungeonTabState.DungeonTabEvent.TouchScreen);
            }
        }
    }

    public void ChangeState(UIDungeonTabState.State state)
    {
        // None is rejected here, so only OnExit can clear the state. Changing to the current state
        // exits it and enters it again.
        if (state == UIDungeonTabState.State.None)
        {
            return;
        }

        if (currentState != UIDungeonTabState.State.None)
        {
            states[currentState].OnExit();
        }

        currentState = state;
        states[currentState].OnEnter();
    }

    void OnStateEvent(UIDungeonTabState.DungeonTabEvent e)
    {
        if (currentState == UIDungeonTabState.State.None)
        {
            return;
        }

        states[currentState].OnEvent(e);
    }

    public void UpdateAutoEnterUI(string content)
    {
        AutoEnterText.text = content;
    }

    void SetQuest(GameObject obj, int childIndex, int dataIndex)
    {
        obj.GetComponent<DungeonQuestListItem>().UpdateByData(Singleton.Normal<CSVData>.Instance.GetDungeonAchievementDataByIndex(dataIndex));
    }

    /// <summary>
    /// Saves the choice first, so the next OnEnter restores the same value, then tells the active
    /// state.
    /// </summary>
    public void PressAutoEnterToggleButton(Toggle toggle)
    {
        AutoEnter = toggle.isOn;

        OnStateEvent((UIDungeonTabState.DungeonTabEvent)(toggle.isOn ? 0 : 1));
    }

    public void OnClickPartyMakeBtn()
    {
        UISoundController.Play(UISoundType.Button);
        // Lets the player pick up to the dungeon party cap from hired characters, with the current
        // party preselected. On confirm it saves the new party, sends MadeParty and redraws the
        // slots.
        DialogDataOrganizeParty organizePartyDialogData = new DialogDataOrganizeParty(
            "party_organize",
            string.Empty,
            false,
            ConstantValue.DungeonBattleMaxNumOfPartyMember,
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHiredHirableCharacterIds(),
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonPartyMemberIDList,
            (List<int> heroIds) => {
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.WriteDungeonPartyMember(heroIds);
                OnStateEvent(UIDungeonTabState.DungeonTabEvent.MadeParty);
                RedrawDungeonPartyList();
            });
        Singleton.Normal<DialogManager>.Instance.PushFirst(organizePartyDialogData);
    }

    public void OnClickShowCaution()
    {
        // Dungeon data for today's server day of week.
        CSVData.DungeonData data = Singleton.Normal<CSVData>.Instance.GetDungeonData(ServerTime.Now.DayOfWeek);

        // A running countdown pauses while the caution dialog is open. It resumes on close only if
        // the tab is still in that state.
        if (currentState == UIDungeonTabState.State.WaitForCountDown)
        {
            ((states[currentState]) as UIDungeonTabWaitForCountDown).Pause();
        }

        var dialog = new DialogDataDungeonCaution(data, () =>
        {
            PlayerPrefs.SetString(lastCautionCloseTimeKey, ServerTime.Now.ToString());
            if (currentState == UIDungeonTabState.State.WaitForCountDown)
            {
                ((states[currentState]) as UIDungeonTabWaitForCountDown).Resume();
            }
        });

        Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
    }

    void RedrawDungeonPartyList()
    {
        // Activates exactly the party-cap number of slots. Slot idx shows party member idx, or is
        // cleared when the list is null or shorter. For example, with a cap of 4 and two members,
        // slots 0–1 show heroes and slots 2–3 are empty.
        UiHelper.GenerateListItemByActivating(HeroSlotPrefab.gameObject, SelectedHeroPanel, ConstantValue.DungeonBattleMaxNumOfPartyMember, (HeroSlotBetter slot, int idx) =>
        {
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonPartyMemberIDList != null && idx < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonPartyMemberIDList.Count)
            {
                var data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(
                            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonPartyMemberIDList[idx]);

                slot.DisplayHero(data, () => { });
            }
            else
            {
                slot.ClearDisplay();
            }
        });
    }

    IEnumerator MidnightSequence()
    {
        // Waits until the next server midnight, for example about 30 s at 23:59:30. It then resets
        // the daily quests, refreshes the list and starts itself again for the following night.
        DateTime tomorrow = ServerTime.Now.AddDays(1);
        DateTime midnight = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 0, 0, 0);
        TimeSpan diff = midnight - ServerTime.Now;
        yield return new WaitForSeconds((float)diff.TotalSeconds + (float)diff.Milliseconds * 0.001f);

        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ResetDungeonQuest();
        QuestListRect.Refresh();

        StartCoroutine(MidnightSequence());
    }

    IEnumerator CheckUserSleep()
    {
        // Counts down once per second from 90. The loop runs until the count drops below 0, and
        // Update restarts it only after it has reached 0.
        userSleepTimeCount = thinkUserSleepTime;

        while (userSleepTimeCount >= 0f)
        {
            yield return new WaitForSeconds(1f);
            userSleepTimeCount -= 1f;
        }
    }

    #region Dungeon Enter
    public void OnClickDungeonEnter()
    {
        UISoundController.Play(UISoundType.Button);

        // Checks run in order: empty party, then no tickets and too few gems, then a dungeon
        // dialog already open or a dungeon battle already running (silently ignored). After that,
        // the run uses a ticket if one remains, or else asks to pay gems.
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonPartyMemberIDList.Count == 0)
        {
            var emptyErrorDialog = new DialogDataFadeAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("dungeon_party_empty"), null);
            Singleton.Normal<DialogManager>.Instance.PushFirst(emptyErrorDialog);
            return;
        }

        int remainedTickets = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonTicketInfo.Key;

        if (remainedTickets <= 0 && Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem.ToIntSafe() < ConstantValue.RequiredGemToEnterDungeon)
        {
            var ticketErrorDialog = new DialogDataAlert(string.Empty, errorCode.ErrorMessage(errorCode.Code.not_enough_ticket));
            Singleton.Normal<DialogManager>.Instance.PushFirst(ticketErrorDialog);
            return;
        }

        if ((Singleton.Normal<DialogManager>.Instance.CurrentDialog != null
            && Singleton.Normal<DialogManager>.Instance.CurrentDialog.DialogType == DialogType.Dungeon)
            || Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentBattle() as BattleStateDungeon != null)
        {
            return;
        }

        if (remainedTickets <= 0)
        {
            var gemConfirmDialog = new DialogDataConfirmCost(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("dungeon_enter_paid_title"),
                                                             Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("dungeon_enter_paid_desc"),
                                                             COST_TYPE.GEM,
                                                             ConstantValue.RequiredGemToEnterDungeon,
                                                             () =>
            {
                // Called with the default useGem true, so the buy-ticket request is sent.
                EnterDungeon();
            },
                                                             () =>
            {
            });
            Singleton.Normal<DialogManager>.Instance.PushFirst(gemConfirmDialog);
        }
        else
        {
            EnterDungeon(false);
        }
    }

    public void EnterDungeon(bool useGem = true)
    {
        // Ignored while the tab is inactive, for example if a gem confirm callback fires after the
        // tab was left.
        if (gameObject.activeSelf == false)
        {
            return;
        }

        // Enters WaitForEnterRequest before the request is sent. OnSuccess handlers or
        // OnFailedEnter move the tab out of it.
        ChangeState(UIDungeonTabState.State.WaitForEnterRequest);

        if (useGem)
        {
            APIHelper.InfinityDungeonBuyTicket(OnSuccessEnterBuyTicket, OnFailedEnter);
        }
        else
        {
            APIHelper.InfinityDungeonEnter(OnSuccessEnterUseTicket, OnFailedEnter);
        }

        // The enter achievement is recorded as soon as the request is sent, before the server
        // answers.
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchieveEnterDungeon();
    }

    void OnSuccessEnterBuyTicket(JSONObject json)
    {
        // If a dungeon battle is already running, the tab only waits for it to finish and applies
        // none of the response.
        if (Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentBattle() as BattleStateDungeon != null)
        {
            ChangeState(UIDungeonTabState.State.WaitForBattleFinish);
            return;
        }

        if (json.ContainsKey("gem"))
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem((int)json["gem"].Number);
        }

        EnterDungeon(json);
    }

    void EnterDungeon(JSONObject json)
    {
        // Server step and enter counts are stored one higher; for example, "step": 4 becomes 5.
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonEnter((int)json.GetNumber("step") + 1, (int)json["enter"].Number + 1);
        // A nonzero monster_type means a monster remains, and it is spawned with that type and the
        // server's HP.
        if ((int)json["monster_type"].Number != 0)
        {
            var type = (int)json["monster_type"].Number;
            var hp = json["monster_hp"].Number;

            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetMonsterRemained(true);
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetMonsterSpawn(type, hp);
        }
        else
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetMonsterRemained(false);
        }

        PlayerPrefs.SetInt(ConstantValue.CurrentDungeonStage, Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.TodaysDungeonStep);

        Singleton.Normal<DialogManager>.Instance.PopAllDialogs();

        // Uses the first party member's icon; OnClickDungeonEnter guarantees the party is not
        // empty.
        var mainPartyHeroIconResourceName = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonPartyMemberIDList[0]).TableData.CharacterIconResource;
        var dialog = new DialogDataDungeonQuest(mainPartyHeroIconResourceName);
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
        ChangeState(UIDungeonTabState.State.WaitForBattleFinish);

        // Ticket coroutines stop for the run. The FinishedGetDungeonReward observer restarts the
        // count afterwards.
        if (ticketTimeCoroutine != null)
        {
            StopCoroutine(ticketTimeCoroutine);
            ticketTimeCoroutine = null;
        }
        if (ticketCountCoroutine != null)
        {
            StopCoroutine(ticketCountCoroutine);
            ticketCountCoroutine = null;
        }

        Singleton.MonoBehaviour<BattleManager>.Instance.ChangeBattle(new BattleStateDungeon());
    }

    void OnSuccessEnterUseTicket(JSONObject json)
    {
        if (Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentBattle() as BattleStateDungeon != null)
        {
            ChangeState(UIDungeonTabState.State.WaitForBattleFinish);
            return;
        }

        // Decrements the local ticket count to match the server. If the count was at or above the
        // premium cap, the charge time becomes now; otherwise it is set to default(DateTime). For
        // example, with a cap of 5, 5 tickets become 4 with the charge time set to now, while 3
        // become 2 with default(DateTime).
        int tickets = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonTicketInfo.Key;
        if(tickets > 0)
        {
            if(tickets >= Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.DungeonTicketLimitUpgrade))
            {
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetDungeonTicketCount(tickets - 1, ServerTime.Now);
            }
            else
            {
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetDungeonTicketCount(tickets - 1, default(DateTime));
            }
        }
        EnterDungeon(json);
    }

    void OnFailedEnter(JSONObject json)
    {
        // Dialogs are cleared only when the user is idle. The tab then returns to Normal and
        // replays the auto-enter event, which can retry automatically.
        if (userSleepTimeCount <= 0f)
        {
            Singleton.Normal<DialogManager>.Instance.PopAllDialogs();
        }

        ChangeState(UIDungeonTabState.State.Normal);

        OnStateEvent((UIDungeonTabState.DungeonTabEvent)(AutoEnterToggle.isOn ? 0 : 1));
    }
    #endregion

    IEnumerator TicketTimeUpdate(DateTime nextChargeTime)
    {
        while(true)
        {
            DateTime now = ServerTime.Now;
            if (nextChargeTime > now)
            {
                TimeSpan remainTime = nextChargeTime - now;
                // Minutes come from TotalMinutes, so waits of an hour or more show past 59, for
                // example "75 : 05".
                DungeonTicketChargeTime.text = ((int)remainTime.TotalMinutes).ToString("00") + " : " + remainTime.Seconds.ToString("00");
                yield return new WaitForSeconds(1f);
            }
            else
            {
                // Clears its own handle on finishing, so TicketCountUpdate sees it as not running.
                ticketTimeCoroutine = null;
                break;
            }
        }
    }

    IEnumerator TicketCountUpdate()
    {
        // Key is the ticket count; Value is the next charge time, passed to TicketTimeUpdate.
        var tickets = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonTicketInfo;

        var premiumMaxTicket = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.DungeonTicketLimitUpgrade).ToIntSafe();

        DungeonTicketCount.text = string.Format("{0} / {1}", tickets.Key, premiumMaxTicket);

        // At or above the premium cap, the label shows MAX and the loop ends.
        if (tickets.Key >= premiumMaxTicket)
        {
            ticketCountCoroutine = null;
            DungeonTicketChargeTime.text = str_max;
        }
        else
        {
            // Replaces any running countdown with one aimed at the current charge time.
            if (ticketTimeCoroutine != null)
            {
                StopCoroutine(ticketTimeCoroutine);
            }
            ticketTimeCoroutine = StartCoroutine(TicketTimeUpdate(tickets.Value));

            TimeSpan remainingTime = tickets.Value - ServerTime.Now;
            // Sleeps until the charge time, then starts a fresh instance that rereads the ticket
            // data and redraws.
            yield return new WaitForSeconds((float)(remainingTime.TotalMilliseconds * 0.001f));
            ticketCountCoroutine = StartCoroutine(TicketCountUpdate());
        }
    }
}
