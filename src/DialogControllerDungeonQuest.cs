/*
 * Drives the in-dungeon side panel: a scrolling list of dungeon achievements, a per-hero damage
 * meter, and a countdown bar with the remaining time. Build runs once until the dialog closes,
 * then sets up the list, subscribes CalculateReward to the dungeon-exit notification and starts a
 * timer coroutine. The timer counts down from a saved remainder measured against a server-time
 * stamp, and OnApplicationPause keeps both values current while the app is paused. When time runs
 * out during a dungeon battle, the timer ends that battle and switches back to a normal one. On
 * dungeon exit, CalculateReward records cleared achievements and calls the exit API, and
 * OnSuccessExit applies the server response, queues a reward dialog and unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;

public class DialogControllerDungeonQuest : DialogController
{
    public UIScrollRect DungeonQuestScrollRect;
    public RectTransform DungeonDamamgeMeterPanel;
    public DungeonDamageMeterList DungeonDamageMeterListPrefab;
    private DialogDataDungeonQuest Data { get; set; }
    public RectTransform QuestScroll;
    public bool isInitialized;
    public Slider DungeonDurationProgress;
    public Image CaptainHead;
    public Text TimeText;

    public bool isInitialize;
    public RectTransform QuestListTab;
    public RectTransform DungeonDamageMeterTab;
    /// <summary>
    /// These hold the tab positions captured in Awake; a tab is shown by restoring its origin and
    /// hidden by shifting it 10000 units left.
    /// </summary>
    private Vector3 _questTabOriginPosition;
    private Vector3 _battleInfoTabOriginPosition;

    public Toggle QuestLIstToggle;
    public Text QuestListToggleText;

    public Toggle DungeonDamageMeterToggle;
    public Text DungeonDamageMeterToggleText;

    /// <summary>
    /// Set once Initialize completes and cleared in OnClose, so repeated Build calls while the
    /// dialog is open do nothing.
    /// </summary>
    private bool _isBuilded = false;
    /// <summary>
    /// Holds the last TodaysDungeonStep seen, so the quest list is refreshed only when the player
    /// reaches a higher floor.
    /// </summary>
    private int _prevDungeonFloor;

    /// <summary>
    /// The timer counts down from _remainDungeonMilliSeconds, measured from _timeStamp; a pause
    /// folds the elapsed time into the remainder and a resume sets a fresh stamp.
    /// </summary>
    private IEnumerator _timer;
    private DateTime _timeStamp;
    private double _remainDungeonMilliSeconds;

    protected override void Awake()
    {
        base.Awake();

        // The origins must be captured before any tab switch moves the panels, or the hidden
        // offset would become the restore point.
        this._questTabOriginPosition = this.QuestListTab.localPosition;
        this._battleInfoTabOriginPosition = this.DungeonDamageMeterTab.localPosition;
    }

    protected override void Start()
    {
        base.Start();

        // The damage meter rows are rebuilt each time a dungeon is entered, independently of
        // Build.
        NotificationCenter.Instance.Observe(NotificationCenter.Subject.EnterDungeon, DungeonBattleStarted);
        IsHolding = true;
    }

    public override void Build(DialogData data)
    {
        if (_isBuilded) return;
        if (!(data is DialogDataDungeonQuest)) return;

        Data = data as DialogDataDungeonQuest;

        // Assigning true to a toggle that is already on changes nothing, so in that case the quest
        // tab is pushed directly to make it the visible one.
        if (!this.QuestLIstToggle.isOn)
        {
            this.QuestLIstToggle.isOn = true;
        }
        else
        {
            this.PushQuestTab();
        }

        Initialize();
    }

    void Initialize()
    {
        // The scroll view gets one row per achievement record, and SetObject fills a recycled row
        // from the record at the given data index.
        DungeonQuestScrollRect.Init(CSVData.Instance.DungeonAchievementDatas.Count);
        DungeonQuestScrollRect.SetObject = (gb, childIdx, idx) =>
        {
            gb.GetComponent<DungeonQuestListItem>().UpdateByData(CSVData.Instance.GetDungeonAchievementDataByIndex(idx));
        };
        DungeonQuestScrollRect.Refresh();

        this.isInitialized = true;

        // This subscription is removed both in OnClose and in OnSuccessExit.
        NotificationCenter.Instance.Observe(NotificationCenter.Subject.DungeonExit, CalculateReward);

        RectTransform reference = CaptainHead.GetComponent<RectTransform>();
        CaptainHead.sprite = Data.HeadIcon;
        CaptainHead.SetNativeSize();
        // Native size is applied first, then the size is doubled; for example, a 40x40 sprite ends
        // up 80x80.
        reference.sizeDelta *= 2;

        _isBuilded = true;
        _prevDungeonFloor = MainGameManager.Instance.PlayerData.TodaysDungeonStep;

        this.QuestListToggleText.text = LanguageManager.Instance.ConvertStringInLanguage("daily_achievement", string.Empty);
        this.DungeonDamageMeterToggleText.text = LanguageManager.Instance.ConvertStringInLanguage("battle_statistics", string.Empty);

        DungeonDurationProgress.maxValue = 1;
        DungeonDurationProgress.minValue = 0;

        _timeStamp = ServerTime.RealtimeNow;
        // Each Build starts from the full dungeon duration in milliseconds; for example, 60
        // seconds becomes 60000.
        _remainDungeonMilliSeconds = ConstantValue.dungeonQuitTimeSeconds * 1000;

        _timer = StartDungeonTimer();
        StartCoroutine(_timer);
    }

    /// <summary>
    /// Pausing deducts the time elapsed since the last stamp and stops the coroutine; resuming
    /// restamps and starts a new coroutine from the reduced remainder, so the countdown stays
    /// continuous across a pause.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            _remainDungeonMilliSeconds -= (ServerTime.RealtimeNow - _timeStamp).TotalMilliseconds;

            if (_timer != null)
            {
                StopCoroutine(_timer);
            }
        }
        else
        {
            _timeStamp = ServerTime.RealtimeNow;

            _timer = StartDungeonTimer();
            StartCoroutine(_timer);
        }
    }

    /// <summary>
    /// Runs once per frame until the remainder reaches zero, then ends the current battle with a
    /// time-over result if it is an unfinished dungeon battle.
    /// </summary>
    public IEnumerator StartDungeonTimer()
    {
        // achievementUpdateSec marks the remaining time at the last achievement check; it starts
        // equal to the remainder, so the first check happens after one second has elapsed.
        double dungeonExpeditionMilliSecond = _remainDungeonMilliSeconds;
        double achievementUpdateSec = dungeonExpeditionMilliSecond;
        while (dungeonExpeditionMilliSecond > 0)
        {
            TimeSpan timeGap = ServerTime.RealtimeNow - _timeStamp;
            dungeonExpeditionMilliSecond = _remainDungeonMilliSeconds - timeGap.TotalMilliseconds;

            if (dungeonExpeditionMilliSecond <= 0)
            {
                dungeonExpeditionMilliSecond = 0;
            }

            // The check runs roughly once per elapsed second; for example, if the last check was
            // at 30000 ms, the next one runs once the remainder drops below 29000 ms.
            if (achievementUpdateSec - 1000 > dungeonExpeditionMilliSecond)
            {
                int currentRemainTime = MainGameManager.Instance.PlayerData.TodaysDungeonStep;
                if (currentRemainTime > _prevDungeonFloor)
                {
                    _prevDungeonFloor = currentRemainTime;
                    DungeonQuestScrollRect.Refresh();
                }

                achievementUpdateSec = dungeonExpeditionMilliSecond;
            }

            double dungeonQuitTimeMilliSeconds = ConstantValue.dungeonQuitTimeSeconds * 1000;
            // The bar fills as time passes; with a 60000 ms duration and 45000 ms left, the
            // normalized value is 1 - 0.75 = 0.25.
            DungeonDurationProgress.normalizedValue = 1f - (float)(dungeonExpeditionMilliSecond / dungeonQuitTimeMilliSeconds);

            TimeSpan remainTime = TimeSpan.FromMilliseconds(dungeonExpeditionMilliSecond);
            // At full time the text shows the configured seconds followed by ":00"; otherwise it
            // shows the seconds rounded by "f0" and two-digit hundredths, so 12345 ms shows
            // "12:34".
            TimeText.text = remainTime.TotalMilliseconds >= dungeonQuitTimeMilliSeconds ?
                ConstantValue.dungeonQuitTimeSeconds.ToString("f0") + ":00" :
                string.Format("{0}:{1}", remainTime.TotalSeconds.ToString("f0"), ((int)Math.Floor(remainTime.Milliseconds * 0.1)).ToString("D2"));

            yield return null;
        }

        // Only a dungeon battle that has not already ended is closed with TIMEOVER and replaced by
        // a fresh normal battle.
        if (BattleManager.Instance.GetCurrentBattle() is BattleStateDungeon)
        {
            if (!BattleManager.Instance.GetCurrentBattle().GetBattleEnd())
            {
                BattleManager.Instance.GetCurrentBattle().OnBattleEnd(BattleState.ResultType.TIMEOVER);
                BattleManager.Instance.ChangeBattle(new BattleStateNormal());
            }
        }
    }

    /// <summary>
    /// Runs on the dungeon-exit notification: it stores the achievement IDs reached today, reports
    /// the current monster and floor to the exit API, and pops this dialog if any dialog is open.
    /// </summary>
    public void CalculateReward()
    {
        List<int> checkClearedAchivIDList = new List<int>();

        KeyValuePair<int, CSVData.DungeonAchievementData>[] datas = CSVData.Instance.GetAllDungeonAchievementData();
        for (int i = 0; i < datas.Length; i++)
        {
            // Records of type "step" compare against floors cleared, which is TodaysDungeonStep
            // minus one; all other types compare against today's entry count.
            if (string.Compare(datas[i].Value.Type, "step") == 0)
            {
                // For example, with TodaysDungeonStep 6, a step achievement whose Value is at most
                // 5 counts as cleared.
                if (datas[i].Value.Value <= MainGameManager.Instance.PlayerData.TodaysDungeonStep - 1)
                {
                    checkClearedAchivIDList.Add(datas[i].Key);
                }
            }
            else
            {
                if (datas[i].Value.Value <= MainGameManager.Instance.PlayerData.TodaysDungeonEnterCount)
                {
                    checkClearedAchivIDList.Add(datas[i].Key);
                }
            }
        }

        // IDs already saved are appended after today's matches, and the combined array replaces
        // the stored one.
        int[] clearedAchievement = PlayerPrefsX.GetIntArray(ConstantValue.AlreadyAchievementQuest);
        for (int i = 0; i < clearedAchievement.Length; i++)
        {
            checkClearedAchivIDList.Add(clearedAchievement[i]);
        }

        PlayerPrefsX.SetIntArray(ConstantValue.AlreadyAchievementQuest, checkClearedAchivIDList.ToArray());

        JSONObject recent_monster_json_obj = new JSONObject();
        // With no enemy instances the monster type and HP are sent as 0.
        if (BattleManager.Instance.EnemyInstances.Count > 0)
        {
            recent_monster_json_obj.Add("monster_type", (double)MainGameManager.Instance.PlayerData.CurrentSpawnedMonsterMetadataID);
            recent_monster_json_obj.Add("monster_hp", MainGameManager.Instance.PlayerData.CurrentSpawnedMonsterHP);
        }
        else
        {
            recent_monster_json_obj.Add("monster_type", 0);
            recent_monster_json_obj.Add("monster_hp", 0);
        }

        // The reported step uses the same minus-one adjustment as the step achievements above.
        recent_monster_json_obj.Add("step", MainGameManager.Instance.PlayerData.TodaysDungeonStep - 1);

        // Only success is handled; the failure callback is empty.
        APIHelper.InfinityDungeonExit(MainGameManager.Instance.PlayerData.DungeonExitBody(recent_monster_json_obj), OnSuccessExit, (JSONObject jsonObj) =>
        {
        });

        if (!DialogManager.Instance.IsEmpty)
        {
            DialogManager.Instance.PopTargetedDialog(Data.Type);
        }
    }

    /// <summary>
    /// Applies the server's exit response: ticket count and update time, currency if present, and
    /// every reward entry, flattened into one list.
    /// </summary>
    public void OnSuccessExit(JSONObject obj)
    {
        MainGameManager.Instance.PlayerData.SetDungeonTicketCount((int)obj.GetNumber("dungeon_ticket_count"), ServerTime.ConvertLocalTime(obj.GetString("dungeon_ticket_updated_time")));

        if (obj.ContainsKey("currency"))
        {
            MainGameManager.Instance.PlayerData.SetCurrencyLegacyWay(obj["currency"].Obj);
        }

        List<RewardStruct> list = new List<RewardStruct>();
        for (int i = 0; i < obj.GetArray("reward").Length; i++)
        {
            list.AddRange(MainGameManager.Instance.GetReward(obj.GetArray("reward")[i].Obj).ToArray());
        }  

        if (list.Count > 0)
        {
            DialogDataReward rewardData = new DialogDataReward("reward_dungeon",
                list.ToArray(),
                ConstantValue.DungeonRewardShowingTime,
                DialogDataReward.Effect.NONE);

            // PushFirst is used for the reward dialog, and none is created when the response
            // carries no rewards.
            DialogManager.Instance.PushFirst(rewardData);
        }

        // Saves today's floor under CurrentDungeonStage in PlayerPrefs.
        PlayerPrefs.SetInt(ConstantValue.CurrentDungeonStage, MainGameManager.Instance.PlayerData.TodaysDungeonStep);

        // Stopping the timer and removing the subscription here keep a late tick or a second exit
        // notification from running after the rewards are applied.
        if (_timer != null)
        {
            StopCoroutine(_timer);
        }

        NotificationCenter.Instance.Delete(NotificationCenter.Subject.DungeonExit, CalculateReward);
        // Listeners are told the reward has been handled only after all state above is updated.
        NotificationCenter.Instance.Notify(NotificationCenter.Subject.FinishedGetDungeonReward);
    }

    public override void OnClose()
    {
        base.OnClose();

        // Clearing the flag lets the next Build run Initialize again, which resets the timer and
        // subscribes again.
        _isBuilded = false;
        NotificationCenter.Instance.Delete(NotificationCenter.Subject.DungeonExit, CalculateReward);
    }

    /// <summary>
    /// Creates or activates one meter row per party member, using the member's index.
    /// </summary>
    public void DungeonBattleStarted()
    {
        var memberIDList = MainGameManager.Instance.PlayerData.DungeonPartyMemberIDList;

        UiHelper.GenerateListItemByActivating(DungeonDamageMeterListPrefab.gameObject, DungeonDamamgeMeterPanel, memberIDList.Count,
         (DungeonDamageMeterList elem, int idx) =>
         {
             var heroIDList = MainGameManager.Instance.PlayerData.DungeonPartyMemberIDList;
             HirableHeroData heroData = MainGameManager.Instance.PlayerData.GetHirableCharacterDataByID(heroIDList[idx]);
             // The hero's accumulated damage is reset to zero before the row is bound, so the
             // meter starts empty for each dungeon entry.
             heroData.TotalDamageInjures.Val = 0.0;
             elem.Initialize(heroData);
         });
    }

    public void PushQuestTab()
    {
        UISoundController.Play(UISoundType.Tab);

        this.QuestListTab.localPosition = this._questTabOriginPosition;
        // Hiding subtracts the offset from the current position rather than from the origin, so
        // each repeated push moves the hidden tab another 10000 units left until the other tab
        // restores it.
        this.DungeonDamageMeterTab.localPosition = this.DungeonDamageMeterTab.localPosition - new Vector3(10000.0f, 0.0f, 0.0f);
    }

    public void PushBattleInfoTab()
    {
        UISoundController.Play(UISoundType.Tab);

        this.DungeonDamageMeterTab.localPosition = this._battleInfoTabOriginPosition;
        this.QuestListTab.localPosition = this.QuestListTab.localPosition - new Vector3(10000.0f, 0.0f, 0.0f);
    }
}
