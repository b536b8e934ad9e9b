/*
 * Drives idle gold production from the quests held in the player data. It scales each quest's
 * output, level-up cost and production time by artifact options and gold buffs. It runs one
 * coroutine per producing quest, and each coroutine adds that quest's output to gold at the end of
 * every production period. It also settles gold earned while the game was closed or paused.
 * Initialize must run before Start's offline settlement, which waits on _initialized. Quests move
 * from plain to opened to auto by replacing their list entries, and _questCoroutines keys the
 * running coroutines by quest ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static CSVData;

public class QuestManager : Singleton.MonoBehaviour<QuestManager>
{
    /// <summary>
    /// 포션, 보주 아이템 변경 시 호출
    /// 층변경(퀘스트 manager에서 퀘스트 데이터 리셋시), 버프 변경시
    /// </summary>
    public System.Action ApplyArtifactOrBuffCallback;

    /// <summary>
    /// Set at the end of Initialize. Start's offline settlement waits for it, and ClearQuest
    /// reapplies artifact scaling only once it is true.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Production coroutine per quest ID. A null value means that quest's routine ran its last
    /// cycle and ended; StopAllQuests empties the map.
    /// </summary>
    private Dictionary<int, Coroutine> _questCoroutines = new Dictionary<int, Coroutine>();
    /// <summary>
    /// Server time of the last pause. On resume it is the origin from which timed gold buffs count
    /// their remaining seconds.
    /// </summary>
    private System.DateTime _lastPauseTime;

    public float GoldBuff
    {
        get
        {
            // Sums the table values of every active gold buff, so buffs of 0.5 and 1.0 give 1.5.
            float gold = 0.0f;
            List<KeyValuePair<int, double>> goldBuffs = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetGamePropertyBuff(CSVData.GamePropertyBuffData.TYPE.GOLD);
            for (int i = 0; i < goldBuffs.Count; ++i)
            {
                gold += Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[goldBuffs[i].Key].Value;
            }

            // No buffs, or a non-positive total, becomes 1 so the result can multiply output
            // without zeroing it.
            if (gold <= 0)
                gold = 1.0f;

            return gold;
        }
    }

    public float QuestOutputArtifactAndBuff
    {
        get
        {
            // Artifact quest_gold percent turned into a factor, times GoldBuff: 20 percent with no
            // buffs gives (1 + 0.2) * 1 = 1.2.
            return (1 + (Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.quest_gold] / 100f)) * GoldBuff;
        }
    }

    public void Initialize()
    {
        // Both subscriptions re-run scaling whenever artifacts or gold buffs change after startup.
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.ArtifactPropertyChange, ApplyArtifact);
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.GamePropertyBuffChanged, ApplyGoldBuff);

        // Applies artifact scaling once before _initialized is set, so quests hold current costs,
        // output and times before Start settles offline gold.
        ApplyArtifact();

        _initialized = true;
    }

    IEnumerator Start()
    {
        // Waits one frame, then polls each frame until Initialize has run.
        yield return null;

        while (!_initialized)
        {
            yield return null;
        }

        // GetOfflineGold also credits the gold and starts production coroutines; the values are
        // kept only for the popup.
        KeyValuePair<double, double> offlineGold = GetOfflineGold();

        double lastQuitTime = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetElapsedTimeFromLastQuitToTarget(ServerTime.RealtimeNow);
        // The offline summary popup is queued only when the accrued stage is at least 5, at least
        // 1 gold was settled and at least 60 seconds passed since the last quit.
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AccrueStage >= 5
            && (offlineGold.Key + offlineGold.Value >= 1.0d) && lastQuitTime >= 60)
        {
            DialogDataOfflineSituationPopup dialogData = new DialogDataOfflineSituationPopup(lastQuitTime, offlineGold.Key, offlineGold.Value);
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }
    }

    void OnApplicationPause(bool pauseState)
    {
        // On pause it records the time and halts every production coroutine. On resume it settles
        // the paused interval and restarts production; resume overwrites map entries per quest
        // instead of clearing them.
        if (pauseState)
        {
            _lastPauseTime = ServerTime.RealtimeNow;
            StopAllCoroutines();
        }
        else
        {
            GetOfflineIncomeAndQuestStart();
        }
    }

    private void GetOfflineIncomeAndQuestStart()
    {
        // Settles income from the pause to now. The artifact rate and the timed buffs are passed
        // separately to each quest's IncomeWithStart, and the sum is added to gold once at the
        // end.
        System.DateTime targetTime = ServerTime.RealtimeNow;

        float outputRate = 1 + (Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.quest_gold] / 100f);
        KeyValuePair<System.DateTime, float>[] goldBuffs = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetGamePropertyBuff(CSVData.GamePropertyBuffData.TYPE.GOLD, CSVData.GamePropertyBuffData.ELAPSED_TYPE.Time).
                                                            ConvertAll<KeyValuePair<System.DateTime, float>>(
                                                            (KeyValuePair<int, double> buff) =>
                                                            {
                                                                // buff.Value is treated as the buff's remaining
                                                                // seconds, counted from _lastPauseTime, giving its
                                                                // expiry moment.
                                                                return new KeyValuePair<System.DateTime, float>(_lastPauseTime.AddSeconds(buff.Value), Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[buff.Key].Value);
                                                            }).
                                                            ToArray();
        double totalOfflineOutput = 0.0d;
        for (int i = 0, count = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Count; i < count; ++i)
        {
            PlayerData.Quest quest = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[i];
            totalOfflineOutput += quest.IncomeWithStart(targetTime, outputRate, goldBuffs);

            // Only auto quests, or opened quests whose start time has already passed, get a new
            // production coroutine.
            if (quest.State == PlayerData.Quest.STATE.AUTO || (quest.State == PlayerData.Quest.STATE.OPENED && (quest as PlayerData.OpenedQuest).StartTime < targetTime))
            {
                _questCoroutines[quest.ID] = StartCoroutine(WaitForQuestProduct(quest));
            }
        }
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold + totalOfflineOutput);

    }

    private void ApplyArtifact()
    {
        // Percent options become factors: quest_level_up 10 gives a cost rate of 0.9, and
        // quest_time 25 gives a time rate of 0.75.
        float levelupCostRate = 1 - (Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.quest_level_up] / 100f);
        float outputRate = QuestOutputArtifactAndBuff;
        float productionTimeRate = 1 - (Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.quest_time] / 100f);
        for (int i = 0; i < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Count; ++i)
        {
            // 렙업 비용 변경
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[i].CalculateLevelUpCost(levelupCostRate);
            // 황금 변경
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[i].CalculateOutput(outputRate);
            // 퀘스트 진행시간 변경
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[i].CalculateProductionTime(productionTimeRate);
        }

        // Listeners are told after every quest has been recomputed, so they read consistent
        // values.
        if (ApplyArtifactOrBuffCallback != null)
            ApplyArtifactOrBuffCallback();
    }

    private void ApplyGoldBuff()
    {
        // Only output depends on gold buffs, so a buff change recomputes output alone before
        // notifying listeners.
        float outputRate = QuestOutputArtifactAndBuff;
        for (int i = 0; i < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Count; ++i)
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[i].CalculateOutput(outputRate);
        }

        if (ApplyArtifactOrBuffCallback != null)
            ApplyArtifactOrBuffCallback();
    }

    public void ClearQuest(bool firstOpen = true)
    {
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Clear();

        // Quest IDs come from the world saved in PlayerPrefs, defaulting to world 1.
        List<int> appearingQuestIDs = new List<int>(Singleton.Normal<CSVData>.Instance.GetWorldData(PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentSelectedWorld, 1)).AppearQuest);
        // Sorting makes the list order match ascending quest ID, which GetCurrentAutoQuestState
        // and SetAutoQuest rely on when they scan by index.
        appearingQuestIDs.Sort();   // buggy dict ordering을 막기위해서 정렬한다.

        for (int i = 0; i < appearingQuestIDs.Count; ++i)
        {
            // IDs absent from the quest table are skipped and get no entry.
            if (!Singleton.Normal<CSVData>.Instance.QuestDatas.ContainsKey(appearingQuestIDs[i]))
                continue;

            // Only index 0 may be opened, and only when firstOpen is true. If the lowest ID is
            // skipped, index 0 is never added, so no quest is opened here.
            if (i == 0)
            {
                if (firstOpen)
                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Add(new PlayerData.OpenedQuest(appearingQuestIDs[i]));
                else
                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Add(new PlayerData.Quest(appearingQuestIDs[i]));
            }
            else
            {
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Add(new PlayerData.Quest(appearingQuestIDs[i]));
            }
        }

        // Owners of the auto quest item get every opened quest promoted to auto right away.
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.HasAutoQuestItem)
            SetAutoQuestAll();

        // Before Initialize, scaling is left to Initialize itself.
        if (_initialized)
            ApplyArtifact();
    }

    /// <summary>
    /// ENABLE means the quest after the last auto quest is opened and can be made auto. DISABLE
    /// means that quest is not yet opened. MAX means the final quest is already auto.
    /// </summary>
    public enum AUTO_QUEST_STATE
    {
        ENABLE = 0,
        DISABLE,
        MAX,
    }

    public KeyValuePair<int, AUTO_QUEST_STATE> GetCurrentAutoQuestState()
    {
        List<PlayerData.Quest> quests = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests;
        PlayerData.Quest quest = null;
        // Reports the quest just after the last auto quest. With [auto, auto, opened, plain],
        // lastIndex is 1 and index 2 gives ENABLE; with no auto quest, index 0 is examined.
        int lastIndex = quests.FindLastIndex((PlayerData.Quest q) =>
        {
            return q.State == PlayerData.Quest.STATE.AUTO;
        });

        // The last auto quest is the final entry, so there is no next quest and MAX is returned
        // with its ID.
        if (lastIndex >= quests.Count - 1)
        {
            quest = quests[quests.Count - 1];
            if (quest.State == PlayerData.Quest.STATE.AUTO)
                return new KeyValuePair<int, AUTO_QUEST_STATE>(quest.ID, AUTO_QUEST_STATE.MAX);
        }
        else if (lastIndex == -1)
        {
            quest = quests[0];
        }
        else
        {
            quest = quests[lastIndex + 1];
        }

        return new KeyValuePair<int, AUTO_QUEST_STATE>(quest.ID, quest.State == PlayerData.Quest.STATE.OPENED ? AUTO_QUEST_STATE.ENABLE : AUTO_QUEST_STATE.DISABLE);
    }

    public KeyValuePair<double, double> GetOfflineGold()
    {
        // Key is the per-minute income over the whole offline minutes. Value is what quests in
        // progress at quit earned through IncomeWithStart. Both are credited to gold here, and
        // producing quests get coroutines.
        System.DateTime now = ServerTime.RealtimeNow;

        double elapsedTime = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetElapsedTimeFromLastQuitToTarget(now);

        // A zero or negative elapsed time returns zeros without crediting gold or starting
        // coroutines.
        if (elapsedTime <= 0.0d)
            return new KeyValuePair<double, double>(0, 0);

        // lastTime is the quit moment, from which timed buffs count their remaining seconds.
        System.DateTime lastTime = now.AddSeconds(-elapsedTime);

        // Only whole minutes count: 150 seconds give 2.
        int elapsedMinutes = Mathf.FloorToInt((float)elapsedTime / 60);

        float goldIncomeRate = 1 + (Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.quest_gold] / 100f);
        float howManyOutputMinute = 0;      // 나갔다온시간동안 몇분치의 버프를 정산해줘야하는지
        KeyValuePair<System.DateTime, float>[] goldBuffs = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetGamePropertyBuff(CSVData.GamePropertyBuffData.TYPE.GOLD, CSVData.GamePropertyBuffData.ELAPSED_TYPE.Time).
                                                            ConvertAll<KeyValuePair<System.DateTime, float>>(
                                                            (KeyValuePair<int, double> buff) =>
                                                            {
                                                                return new KeyValuePair<System.DateTime, float>(lastTime.AddSeconds(buff.Value), Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[buff.Key].Value);
                                                            }).
                                                            ToArray();
        for (int i = 0; i < goldBuffs.Length; ++i)
        {
            // A buff still running now adds its full value. An expired buff adds its value scaled
            // by the share of offline minutes it covered.
            if (goldBuffs[i].Key >= now)
            {
                howManyOutputMinute += goldBuffs[i].Value;
            }
            else
            {
                // With 10 elapsed minutes, a 1.0 buff that ended 3 minutes ago (rounded up) adds
                // 1.0 * (10 - 3) / 10 = 0.7. This value is at least 1 here, so with zero elapsed
                // minutes the branch is skipped and never divides by zero.
                int endRemainMinute = Mathf.CeilToInt((float)(now - goldBuffs[i].Key).TotalSeconds / 60);

                if (endRemainMinute < elapsedMinutes)
                {
                    howManyOutputMinute += (goldBuffs[i].Value) * ((float)(elapsedMinutes - endRemainMinute) / elapsedMinutes);
                }
            }
        }


        double offlineGold = 0.0f;
        double lastQuitOfflineGold = 0.0f;
        for (int i = 0, count = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Count; i < count; ++i)
        {
            PlayerData.Quest quest = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[i];
            // Buff minutes are added to the artifact rate to form one multiplier for the
            // per-minute estimate.
            offlineGold += quest.IncomePerMinute(elapsedMinutes, goldIncomeRate + howManyOutputMinute);
            lastQuitOfflineGold += quest.IncomeWithStart(now, goldIncomeRate, goldBuffs);

            if (quest.State == PlayerData.Quest.STATE.AUTO || (quest.State == PlayerData.Quest.STATE.OPENED && (quest as PlayerData.OpenedQuest).StartTime < now))
            {
                _questCoroutines[quest.ID] = StartCoroutine(WaitForQuestProduct(quest));
            }
        }

        // Both amounts are credited together before being returned for display.
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold + offlineGold + lastQuitOfflineGold);

        return new KeyValuePair<double, double>(offlineGold, lastQuitOfflineGold);
    }

    public KeyValuePair<double, double> GetQuestTime(int questID)
    {
        // Returns (elapsed seconds, production time) for the quest's progress. An unknown ID gives
        // (0, 0), and a closed quest shows a full bar.
        PlayerData.Quest quest = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Find((PlayerData.Quest q) =>
        {
            return q.ID == questID;
        });
        if (quest == null)
            return new KeyValuePair<double, double>(0.0f, 0.0f);

        if (quest.State == PlayerData.Quest.STATE.CLOSED)
            return new KeyValuePair<double, double>(quest.ProductionTime, quest.ProductionTime);

        System.DateTime now = ServerTime.RealtimeNow;
        System.DateTime start = (quest as PlayerData.OpenedQuest).StartTime;

        // A start time not yet reached reports the full production time. A quest started 4 seconds
        // ago with a 10-second period gives (4, 10).
        return new KeyValuePair<double, double>(start >= now ? quest.ProductionTime : (now - start).TotalSeconds, quest.ProductionTime);
    }

    /// <summary>
    /// 현재 퀘스트들의 수입 시간 경과 후의 수입을 계산한다.
    /// 관문 이동시에 수익 하락 없도록 구현하기 위한 계산
    /// (관문 이동 전후 수익이 0~최대로 변동가능한 버프는 퀘스트에 존재하지 않음)
    /// </summary>
    public double IncomeAfterSecond(double elapsedSeconds)
    {
        double afterOutput = 0;

        System.DateTime now = ServerTime.RealtimeNow;
        System.DateTime afterTime = now.AddSeconds(elapsedSeconds);
        float outputRate = 1 + (Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.quest_gold] / 100f);
        // Timed buffs here count their remaining seconds from now, and each quest's Income is
        // evaluated at now plus elapsedSeconds.
        KeyValuePair<System.DateTime, float>[] goldBuffs = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetGamePropertyBuff(CSVData.GamePropertyBuffData.TYPE.GOLD, CSVData.GamePropertyBuffData.ELAPSED_TYPE.Time).
                                                            ConvertAll<KeyValuePair<System.DateTime, float>>(
                                                            (KeyValuePair<int, double> buff) =>
                                                            {
                                                                return new KeyValuePair<System.DateTime, float>(now.AddSeconds(buff.Value), Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[buff.Key].Value);
                                                            }).
                                                            ToArray();
        for (int i = 0; i < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Count; ++i)
        {
            PlayerData.Quest quest = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[i];

            afterOutput += quest.Income(afterTime, outputRate, goldBuffs);
        }

        return afterOutput;
    }

    public PlayerData.Quest LevelUpQuest(int questID, PlayerData.Quest.LEVEL_UP_STEP levelUpStep)
    {
        // Finds the non-closed quest with this ID. LevelUpCost is indexed by the step's enum
        // value.
        PlayerData.OpenedQuest quest = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Find((PlayerData.Quest q) =>
        {
            return q.State != PlayerData.Quest.STATE.CLOSED && q.ID == questID;
        }) as PlayerData.OpenedQuest;

        // With too little gold nothing changes, and the quest is returned as it was.
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= quest.LevelUpCost[(int)levelUpStep])
        {
            int stepCount = 1;
            switch (levelUpStep)
            {
                case PlayerData.Quest.LEVEL_UP_STEP.TEN:
                    stepCount = 10;
                    break;
                case PlayerData.Quest.LEVEL_UP_STEP.HUNDRED:
                    stepCount = 100;
                    break;
            }

            // Gold is charged before the level changes, then cost is recalculated from the new
            // level so the next purchase is priced correctly.
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold - quest.LevelUpCost[(int)levelUpStep]);
            quest.LevelUp(stepCount);
            quest.CalculateLevelUpCost(1 - (Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.quest_level_up] / 100f));
            quest.CalculateOutput(QuestOutputArtifactAndBuff);
        }

        return quest;
    }

    public PlayerData.Quest OpenQuest(int questID, bool withStart = true)
    {
        int index = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.FindIndex((PlayerData.Quest q) =>
        {
            return q.ID == questID;
        });

        // The entry is replaced with an opened quest built from the old one. The new entry then
        // gets current output and cost scaling before the open cost is charged.
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[index] = new PlayerData.OpenedQuest(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[index], withStart);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[index].CalculateOutput(QuestOutputArtifactAndBuff);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[index].CalculateLevelUpCost(1 - (Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.quest_level_up] / 100f));
        // The quest_open percent is passed as a fraction, so 10 becomes 0.1.
        double openCost = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[index].GetOpenQuestCost(questID, Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.quest_open] / 100f);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold - openCost);

        if (withStart)
            StartQuest(questID);

        // The auto quest item may promote this quest to auto, so the return value re-reads the
        // entry afterwards.
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.HasAutoQuestItem)
            SetAutoQuestAll();

        return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[index];
    }

    public int SetAutoQuest()
    {
        // Promotes the first opened quest to an auto quest and returns its ID, or -1 when none
        // remains.
        int index = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.FindIndex((PlayerData.Quest q) =>
        {
            return q.State == PlayerData.Quest.STATE.OPENED;
        });

        if (index == -1)
            return index;

        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[index] = new PlayerData.AutoQuest(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[index]);

        PlayerData.Quest quest = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[index];

        // Any running coroutine for this quest is stopped first, so two routines never pay out for
        // the same quest.
        if (_questCoroutines.ContainsKey(quest.ID) && _questCoroutines[quest.ID] != null)
            StopCoroutine(_questCoroutines[quest.ID]);

        _questCoroutines[quest.ID] = StartCoroutine(WaitForQuestProduct(quest));

        return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[index].ID;
    }

    public void SetAutoQuestAll()
    {
        // Promotes one quest per call until SetAutoQuest returns a non-positive value.
        while (SetAutoQuest() > 0)
        {
        }

        // The quest tab is refreshed only when the game scene is current.
        if (SceneController.CurrentSceneController() is GameSceneController)
        {
            UIComponentQuestTab questUI = (SceneController.CurrentSceneController() as GameSceneController).QuestUI as UIComponentQuestTab;
            questUI._scrollRect.Refresh();
            questUI.SetCurrentAutoQuest();
        }
    }

    public void StartQuest(int questID)
    {
        // The int overload looks the quest up and starts its routine, and the handle is stored for
        // later stopping.
        _questCoroutines[questID] = WaitForQuestProduct(questID);
    }

    public void StopAllQuests()
    {
        // Stops every coroutine and forgets their handles, then puts each OpenedQuest entry into
        // its stopped state.
        StopAllCoroutines();
        _questCoroutines.Clear();

        for (int i = 0; i < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Count; ++i)
        {
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[i] is PlayerData.OpenedQuest)
                (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests[i] as PlayerData.OpenedQuest).Stop();
        }
    }

    private Coroutine WaitForQuestProduct(int questID)
    {
        PlayerData.Quest quest = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Find((PlayerData.Quest q) =>
        {
            return q.ID == questID;
        });

        return StartCoroutine(WaitForQuestProduct(quest));
    }

    /// <summary>
    /// Plays one production cycle, then repeats while the quest is auto. Closed quests end
    /// immediately.
    /// </summary>
    private IEnumerator WaitForQuestProduct(PlayerData.Quest quest)
    {
        if (quest.State == PlayerData.Quest.STATE.CLOSED)
        {
            yield break;
        }

        PlayerData.OpenedQuest openedQuest = quest as PlayerData.OpenedQuest;
        System.DateTime now = ServerTime.RealtimeNow;
        // A start time not yet reached means the quest is idle, so it starts now and waits the
        // full period.
        if (openedQuest.StartTime >= now)
        {
            openedQuest.Start();
            yield return new WaitForSecondsRealtime(quest.ProductionTime);
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold + openedQuest.Output);
        }
        else
        {
            // A past start time means a cycle was already running. A 10-second period started 4
            // seconds ago waits 6 seconds, and a cycle already past its end pays at once.
            double elapsedTime = (now - openedQuest.StartTime).TotalSeconds;
            if (elapsedTime >= quest.ProductionTime)
            {
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold + openedQuest.Output);
            }
            else
            {
                yield return new WaitForSecondsRealtime(quest.ProductionTime - (float)elapsedTime);
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold + openedQuest.Output);
            }
        }

        // Auto quests restart after each payout; an opened quest leaves after one cycle.
        while (openedQuest.State == PlayerData.Quest.STATE.AUTO)
        {
            openedQuest.Start();
            yield return new WaitForSecondsRealtime(quest.ProductionTime);
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold + openedQuest.Output);
        }

        // The quest is marked stopped, and its map entry is nulled while the key is kept.
        openedQuest.Stop();

        if (_questCoroutines.ContainsKey(quest.ID))
            _questCoroutines[quest.ID] = null;
    }
}
