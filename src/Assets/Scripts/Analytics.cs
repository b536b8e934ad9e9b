/*
 * Collects gameplay milestones and sends them as events to Unity Analytics, Tapjoy, AppsFlyer and
 * the game's own server. Progress and first-time markers live in PlayerPrefs, so they survive
 * restarts. Play time for each report is a persisted accumulator plus the seconds since
 * _focusTimeStamp. OnApplicationPause folds that session span into every accumulator and saves it,
 * and each report zeroes only its own accumulator. Most public entry points return early unless
 * the configured server is Live, and the first-hour per-minute reporting runs as chained
 * coroutines started from AnalyticsFlag and resume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;
using System.Text;
using Boomlagoon.JSON;
using UnityEngine.Assertions;

using Facebook.Unity;
using UnityEngine.UI;
using TapjoyUnity;

using static PlayerData;
using static CSVData;

public class Analytics : Singleton.MonoBehaviour<Analytics> {
    /// <summary>
    /// PlayerPrefs key that holds the int array of Flag values already reported, so each one-time
    /// flag is sent once per install.
    /// </summary>
    private const string PlayerPrefKey = "Analytics";

    /// <summary>
    /// The three milestone keys hold the date string written by TimeStamp, which only writes a key
    /// that is absent; TimeReq is therefore measured from the first stamp.
    /// </summary>
    private const string StageMileStoneNoRebirthKey = "StageMileStoneTimeNR";
    private const string StageActivePlayTimeNoRebirthKey = "StageActivePlayTimeNR";
    private const string StageMileStoneKey = "StageMileStoneTime";
    private const string StageActivePlayTimeKey = "StageActivePlayTime";
    private const string LastRebirthTimeKey = "LastRebirthTime";
    private const string RebirthActivePlayTimeKey = "RebirthActivePlayTime";
    /// <summary>
    /// Persisted seconds of focused play, used by QuestOpen and SetDataBeforeReset; no report
    /// zeroes it.
    /// </summary>
    private const string AccruePlayTimeKey = "AccruePlayTime";
    private const string SkillActivePlayTimeKey = "SkillActivePlayTime";
    /// <summary>
    /// Size of the per-skill accumulator array; the keys are SkillActivePlayTime1 to
    /// SkillActivePlayTime3.
    /// </summary>
    private const int MaxSkill = 3;
    /// <summary>
    /// Seconds already spent in the first hour, accumulated only on pause and read back when a
    /// stage is entered.
    /// </summary>
    private const string FirstHourElapsedTimeKey = "FirstHourRemainTime";
    private const string OpenedQuestIDsKey = "OpenedQuestIDs";
    
    private const string TapjoyStarterCategory = "Starter";
    private const string TapjoyStageCategory = "Stage";
    private const string TapjoyABTestCategory = "AB-Test";

    /// <summary>
    /// Stage thresholds: the no-rebirth report covers stages up to 100 in steps of 10, and the
    /// general report starts at 50 in steps of 20; being public static, other code may change them.
    /// </summary>
    public static int AnalyticsEndStageNoRebirth = 100;
    public static int AnalyticsStageGapNoRebirth = 10;
    public static int AnalyticsStartStage = 50;
    public static int AnalyticsStageGap = 20;

    /// <summary>
    /// One-time funnel markers; their int values are what gets persisted under PlayerPrefKey.
    /// </summary>
    public enum Flag {
        EnterLoading,
        FirstUpdated,
        FirstSignIn,
        EnterIntro,
        EnterStage,
        
        FirstPause
    }
    
    /// <summary>
    /// Set by SetAdRewardName; the ad tracking methods send nothing while it is null or empty.
    /// </summary>
    private string AdRewardName;
    /// <summary>
    /// Assigned from outside and reported as the Upgrade parameter of the Rebirth event.
    /// </summary>
    public string _upgradeRebirth;

    /// <summary>
    /// Last stage reported by AnalyticsByStage and AnalyticsByStageNoRebirth, so a repeated call at
    /// the same stage does not resend; these reset to 0 each launch in Awake.
    /// </summary>
    private int _stage;
    private int _stageNoRebirth;
    /// <summary>
    /// In-memory copy of the persisted flag list, checked and appended by AnalyticsFlag.
    /// </summary>
    private List<int> _flagList;
    /// <summary>
    /// True once FirstPause has been recorded, so OnApplicationPause calls AnalyticsFlag for it
    /// only once per install.
    /// </summary>
    private bool _flagPause;
    private int _stageForReset;
    private int _rebirthCountForReset;
    /// <summary>
    /// Snapshot values filled by SetDataBeforeReset and read by AnalyticsByReset, because the live
    /// values are gone once the user data is reset.
    /// </summary>
    private float _playTimeForReset;
    private float _accrueStageActiveTimeNoRebirth;
    private float _accrueStageActiveTime;
    private float _accrueRebirthActiveTime;
    private float _accruePlayTime;
    /// <summary>
    /// realtimeSinceStartup when the app last gained focus; every play time is the accumulator plus
    /// now minus this value.
    /// </summary>
    private float _focusTimeStamp;
    /// <summary>
    /// Non-negative means the first skill use has not yet been reported; UseSkill(long) sets it to
    /// -1 once it has been.
    /// </summary>
    private float _firstSkillTimeSinceActive;
    private float _firstHourElapsedTime;
    private float[] _accrueSkillActiveTime;
    /// <summary>
    /// Handle of the currently waiting per-minute coroutine, replaced on every link of the chain so
    /// FirstHourEnd can stop the latest one.
    /// </summary>
    private IEnumerator _firstHourCoroutine;

    /// <summary>
    /// Nonzero PlayerPrefs "Reinstall" suppresses one-time flags, quest-open events and first-hour
    /// tracking.
    /// </summary>
    [HideInInspector]
    private bool _reinstall {
        get { return PlayerPrefs.GetInt("Reinstall", 0) != 0; }
    }
    /// <summary>
    /// Any player type other than DEFAULT counts as a test user, and their Tapjoy events go to the
    /// AB-Test category.
    /// </summary>
    private bool _isTester {
        get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerType != UserType.DEFAULT; }
    }
    /// <summary>
    /// Takes the larger of the achievement counter and the value saved in PlayerPrefs under the
    /// same name; it falls back to the prefs value when player data or the entry is missing.
    /// </summary>
    private int _rebirthCount {
        get {
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData != null && Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData != null &&
                 Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData.ContainsKey(AchievementData.TYPE.ACCRUE_REBIRTH))
                return (int)Math.Max(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[AchievementData.TYPE.ACCRUE_REBIRTH], PlayerPrefs.GetInt(AchievementData.TYPE.ACCRUE_REBIRTH.ToString(), 0));
            return PlayerPrefs.GetInt(AchievementData.TYPE.ACCRUE_REBIRTH.ToString(), 0);
        }
    }
    /// <summary>
    /// Highest level in the normal battle party, or 0 when there is no data; it sorts a copy in
    /// descending order so the list the game uses stays untouched.
    /// </summary>
    private int _heroLv {
        get {
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData == null || Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberLevelList == null)
                return 0;

            var levelList = new List<int>(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberLevelList);
            if (levelList.Count == 0)
                return 0;
            levelList.Sort((a, b) => { return b.CompareTo(a); });
            return levelList[0];
        }
    }
    /// <summary>
    /// Returns the ID and level of the opened quest with the largest ID, or (0, 0) when none exist;
    /// the list is a filtered copy, so sorting it leaves the player's quests unchanged.
    /// </summary>
    private KeyValuePair<int, int> _lastQuestInfo {
        get {
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData == null || Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests == null)
                return new KeyValuePair<int, int>(0, 0);

            var quests = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.FindAll(q => q is OpenedQuest).ConvertAll(quest => quest as OpenedQuest);
            if (quests.Count == 0)
                return new KeyValuePair<int, int>(0, 0);

            quests.Sort((questA, questB) => { return questB.ID.CompareTo(questA.ID); });

            return new KeyValuePair<int, int>(quests[0].ID, quests[0].Level);
        }
    }
    
    /// <summary>
    /// Loads the reported flag list before any Start runs, so AnalyticsFlag called from other Start
    /// methods already sees it.
    /// </summary>
    void Awake() {
        _stage = _stageNoRebirth = 0;
        _flagList = new List<int>(PlayerPrefsX.GetIntArray(PlayerPrefKey));

        _flagPause = _flagList.IndexOf((int) Flag.FirstPause) != -1;
    }
    
    /// <summary>
    /// Restores all persisted play-time accumulators and marks the start of the first focused span.
    /// </summary>
    void Start() {
        _accrueStageActiveTimeNoRebirth = PlayerPrefs.GetFloat(StageActivePlayTimeNoRebirthKey, 0);
        _accrueStageActiveTime = PlayerPrefs.GetFloat(StageActivePlayTimeKey, 0);
        _accrueRebirthActiveTime = PlayerPrefs.GetFloat(RebirthActivePlayTimeKey, 0);
        _accruePlayTime = PlayerPrefs.GetFloat(AccruePlayTimeKey, 0);

        _accrueSkillActiveTime = new float[MaxSkill];
        for (int i = 0; i < MaxSkill; i++) {
            _accrueSkillActiveTime[i] = PlayerPrefs.GetFloat(SkillActivePlayTimeKey + (i + 1), 0);
        }

        _focusTimeStamp = Time.realtimeSinceStartup;
    }
    
    /// <summary>
    /// Sends a one-time funnel event. EnterStage also stamps the three milestone keys and starts
    /// first-hour tracking every time it is called, even after its own flag was sent. The flag is
    /// saved before the events go out.
    /// </summary>
    public void AnalyticsFlag(Flag flag) {
        if (Singleton.MonoBehaviour<Config>.Instance.Server != Config.ServerType.Live)
            return;

        if (flag == Flag.EnterStage) {
            TimeStamp(StageMileStoneNoRebirthKey);
            TimeStamp(StageMileStoneKey);
            TimeStamp(LastRebirthTimeKey);

            // The first-hour elapsed time is reloaded here because only OnApplicationPause keeps
            // it up to date in memory.
            if (!_reinstall) {
                _firstHourElapsedTime = PlayerPrefs.GetFloat(FirstHourElapsedTimeKey, 0);
                StartCoroutine(FirstHourEnd());
            }
        }

        // Reinstalled users still get the milestone stamps above but no flag events.
        if (_reinstall)
            return;

        // A flag that is already in the list is ignored, so repeated calls do not resend the
        // event.
        if (_flagList.IndexOf((int) flag) != -1)
            return;

        _flagList.Add((int) flag);
        PlayerPrefsX.SetIntArray(PlayerPrefKey, _flagList.ToArray());

        // EnterStage carries session time and player type, FirstSignIn carries only player type,
        // and the other flags are sent without parameters; each goes to both Unity Analytics and
        // the own server.
        switch (flag) {
            case Flag.EnterStage: {
                var param = new Dictionary<string, object> {
                            {"PlayTime", Time.realtimeSinceStartup},
                            {"TestType", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerType.ToString()}
                        };
                UnityEngine.Analytics.Analytics.CustomEvent(flag.ToString(), param);
                OwnAnalytics(flag.ToString(), param);
                break;
            }
            case Flag.FirstSignIn: {
                var param = new Dictionary<string, object> {
                            { "TestType", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerType.ToString() }
                        };
                UnityEngine.Analytics.Analytics.CustomEvent(flag.ToString(), param);
                OwnAnalytics(flag.ToString(), param);
                break;
            }
            default:
                UnityEngine.Analytics.Analytics.CustomEvent(flag.ToString());
                OwnAnalytics(flag.ToString());
                break;
        }
        
        // For FirstSignIn and EnterStage a tester's event is named with the player type appended,
        // for example "EnterStage-" plus the type, under AB-Test; everything else uses Starter.
        if (Tapjoy.IsConnected) {
            switch (flag) {
                case Flag.FirstSignIn:
                case Flag.EnterStage:
                    if (_isTester)
                        Tapjoy.TrackEvent(TapjoyABTestCategory, flag.ToString() + "-" + Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerType.ToString());
                    else
                        Tapjoy.TrackEvent(TapjoyStarterCategory, flag.ToString());
                    break;

                default:
                    Tapjoy.TrackEvent(TapjoyStarterCategory, flag.ToString());
                    break;
            }
        }
    }

    /// <summary>
    /// Writes the current server time only if the key is missing, so the earliest stamp is kept.
    /// </summary>
    private void TimeStamp(string keyName)
    {
        if (PlayerPrefs.HasKey(keyName) == false)
            PlayerPrefs.SetString(keyName, ServerTime.Now.ToString());
    }
    
    /// <summary>
    /// Reports milestones for players who have never rebirthed. For example, stage 30 passes (30 ≤
    /// 100 and 30 % 10 == 0) and produces event "Stage0030-R0", while stage 35 or 110 returns
    /// early.
    /// </summary>
    public void AnalyticsByStageNoRebirth() {
        if (Singleton.MonoBehaviour<Config>.Instance.Server != Config.ServerType.Live)
            return;
        if (_rebirthCount > 0)
            return;

        var stage = PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage);
        if (stage > AnalyticsEndStageNoRebirth || stage % AnalyticsStageGapNoRebirth != 0 || _stageNoRebirth == stage)
            return;

        _stageNoRebirth = stage;
        
        var questInfo = _lastQuestInfo;
        var preTime = PlayerPrefs.GetString(StageMileStoneNoRebirthKey, string.Empty);
        // With no stored stamp the previous time is now, so TimeReq comes out as 0 minutes.
        var preDateTime = preTime.Length == 0 ? ServerTime.Now : DateTime.Parse(preTime);
        TimeStamp(StageMileStoneNoRebirthKey);

        var eventName = TapjoyStageCategory + _stageNoRebirth.ToString("0000") + "-R0";
        // Active seconds since the last zeroing of this accumulator, plus the current focused
        // span.
        var playTime = _accrueStageActiveTimeNoRebirth + (Time.realtimeSinceStartup - _focusTimeStamp);

        var param = new Dictionary<string, object>{ {"QstID", questInfo.Key}, {"QstLv", questInfo.Value}, {"HeroLv", _heroLv}, {"PlayTime", playTime}, {"TimeReq", (int) ((ServerTime.Now - preDateTime).TotalMinutes)}, {"TestType", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerType.ToString()}};
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, param);

        if (Tapjoy.IsConnected) {
            if (_isTester)
                Tapjoy.TrackEvent(TapjoyABTestCategory, eventName + "-" + Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerType.ToString(), null, null, "QstID", questInfo.Key, "HeroLv", _heroLv, "PlayTime", (long) playTime);
            else
                Tapjoy.TrackEvent(TapjoyStarterCategory, eventName, null, null, "QstID", questInfo.Key, "HeroLv", _heroLv, "PlayTime", (long) playTime);
        }

        // Zeroes the accumulator in memory and in prefs, so the next milestone measures from here.
        PlayerPrefs.SetFloat(StageActivePlayTimeNoRebirthKey, _accrueStageActiveTimeNoRebirth = 0);
    }
    
    /// <summary>
    /// Reports every 20th stage from 50 on, rebirth or not: 60 and 80 pass, while 50 fails because
    /// 50 % 20 is 10; stage 60 yields event "Stage0060".
    /// </summary>
    public void AnalyticsByStage() {
        if (Singleton.MonoBehaviour<Config>.Instance.Server != Config.ServerType.Live)
            return;

        var stage = PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage);
        if (stage < AnalyticsStartStage || stage % AnalyticsStageGap != 0 || _stage == stage)
            return;

        _stage = stage;
        
        // Read once so the analytics and Tapjoy events carry the same rebirth count.
        var rebirthCount = _rebirthCount;
        var questInfo = _lastQuestInfo;
        var preTime = PlayerPrefs.GetString(StageMileStoneKey, string.Empty);
        var preDateTime = preTime.Length == 0 ? ServerTime.Now : DateTime.Parse(preTime);
        TimeStamp(StageMileStoneKey);

        var eventName = TapjoyStageCategory + _stage.ToString("0000");
        var playTime = _accrueStageActiveTime + (Time.realtimeSinceStartup - _focusTimeStamp);

        var param = new Dictionary<string, object>{ {"QstID", questInfo.Key}, {"QstLv", questInfo.Value}, {"HeroLv", _heroLv}, {"PlayTime", playTime}, {"TimeReq", (int) ((ServerTime.Now - preDateTime).TotalMinutes)}, {"Rebirth", rebirthCount}};
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, param);

        if (Tapjoy.IsConnected)
            Tapjoy.TrackEvent(TapjoyStageCategory, eventName, null, null, "HeroLv", _heroLv, "PlayTime", (long) playTime, "Rebirth", rebirthCount);

        PlayerPrefs.SetFloat(StageActivePlayTimeKey, _accrueStageActiveTime = 0);
    }
    
    /// <summary>
    /// Reports a rebirth with quest, hero level, stage and currency data, then zeroes the rebirth
    /// play-time accumulator. It has no duplicate guard, so each call sends an event.
    /// </summary>
    public void AnalyticsByRebirth() {
        if (Singleton.MonoBehaviour<Config>.Instance.Server != Config.ServerType.Live)
            return;

        var questInfo = _lastQuestInfo;
        // Computed inline the same way as _heroLv, except that a null level list throws here
        // instead of returning 0.
        var heroLv = 0;
        var levelList = new List<int>(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberLevelList);
        if(levelList.Count > 0) {
            levelList.Sort((a, b) => { return b.CompareTo(a); });
            heroLv = levelList[0];
        }
        
        var preTime = PlayerPrefs.GetString(LastRebirthTimeKey, string.Empty);
        var preDateTime = preTime.Length == 0 ? ServerTime.Now : DateTime.Parse(preTime);
        TimeStamp(LastRebirthTimeKey);

        var lastStage = PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage);
        var playTime = _accrueRebirthActiveTime + (Time.realtimeSinceStartup - _focusTimeStamp);
        
        var param = new Dictionary<string, object> {{"QstID", questInfo.Key}, {"Rebirth", _rebirthCount}, {"QstLv", questInfo.Value}, {"HeroLv", heroLv}, {"PlayTime", playTime}, {"TimeReq", (int) ((ServerTime.Now - preDateTime).TotalMinutes)}, {TapjoyStageCategory, lastStage}, {"Upgrade", _upgradeRebirth}, { "TestType", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerType.ToString()}, { "RS", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.RuneStone }, { "AC", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AncientCoin }};
        UnityEngine.Analytics.Analytics.CustomEvent("Rebirth", param);

        if (Tapjoy.IsConnected)
            Tapjoy.TrackEvent(string.Empty, "Rebirth", null, null, "Rebirth", _rebirthCount, TapjoyStageCategory, lastStage, "PlayTime", (long) playTime);


        PlayerPrefs.SetFloat(RebirthActivePlayTimeKey, _accrueRebirthActiveTime = 0);
    }

    /// <summary>
    /// Must be called before user data is cleared; AnalyticsByReset reports these snapshots, not
    /// the live values.
    /// </summary>
    public void SetDataBeforeReset() {
        _playTimeForReset = _accruePlayTime + (Time.realtimeSinceStartup - _focusTimeStamp);
        _stageForReset = PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage);
        _rebirthCountForReset = _rebirthCount;
    }
    
    /// <summary>
    /// Sends the reset snapshot to Unity Analytics, Tapjoy and the own server.
    /// </summary>
    public void AnalyticsByReset() {
        if (Singleton.MonoBehaviour<Config>.Instance.Server != Config.ServerType.Live)
            return;

        var param = new Dictionary<string, object> {{"Rebirth", _rebirthCountForReset}, {"PlayTime", _playTimeForReset}, {TapjoyStageCategory, _stageForReset}};
        UnityEngine.Analytics.Analytics.CustomEvent("ResetUserData", param);
        // The Tapjoy label is built from the live rebirth count: 0 gives "none", 1 gives
        // "Rebirthed-1", 2 or more gives "Rebirthed".
        var rebirth = _rebirthCount == 0 ? "none" : _rebirthCount > 1 ? "Rebirthed" : "Rebirthed-1";
        if (Tapjoy.IsConnected)
            Tapjoy.TrackEvent(string.Empty, "ResetUserData", rebirth, null, "Rebirth", _rebirthCountForReset, "PlayTime", (long) _playTimeForReset, TapjoyStageCategory, _stageForReset);
        OwnAnalytics("ResetUserData", param);
    }
    
    public void IntroSkip() {
        if (Singleton.MonoBehaviour<Config>.Instance.Server != Config.ServerType.Live)
            return;

        UnityEngine.Analytics.Analytics.CustomEvent("IntroSkip", new Dictionary<string, object> {{"PlayTime", Time.realtimeSinceStartup}});

        if (Tapjoy.IsConnected)
            Tapjoy.TrackEvent(string.Empty, "IntroSkip");
        
        OwnAnalytics("IntroSkip");
    }

    /// <summary>
    /// A non-negative time arms the one-off first-skill event in UseSkill(long).
    /// </summary>
    public void SetFirstSkillTimeSinceActive(float time) {
        _firstSkillTimeSinceActive = time;
    }

    /// <summary>
    /// The first call after arming sends 1stPlayerSkill1 with the stored time and disarms. Later
    /// calls report PlayerSkill1 with skill-slot-0 play time and zero it. Because the field starts
    /// at 0, the first call also takes the first-skill branch when nothing was set.
    /// </summary>
    public void UseSkill(long touch) {
        if (Singleton.MonoBehaviour<Config>.Instance.Server != Config.ServerType.Live)
            return;

        if (_firstSkillTimeSinceActive >= 0) {
            var param = new Dictionary<string, object> {{"TouchTime", _firstSkillTimeSinceActive}, {"Touch", touch}};
            UnityEngine.Analytics.Analytics.CustomEvent("1stPlayerSkill1", param);

            _firstSkillTimeSinceActive = -1;
            return;
        }

        // Start has not run yet while the array is null, so there is nothing to measure.
        if (_accrueSkillActiveTime == null || _accrueSkillActiveTime.Length == 0)
            return;

        var playTime = _accrueSkillActiveTime[0] + (Time.realtimeSinceStartup - _focusTimeStamp);
        var param2 = new Dictionary<string, object> {{"PlayTime", playTime}, {"Touch", touch}};
        UnityEngine.Analytics.Analytics.CustomEvent("PlayerSkill1", param2);

        PlayerPrefs.SetFloat("SkillActivePlayTime1", _accrueSkillActiveTime[0] = 0);
    }

    /// <summary>
    /// The skill index is zero-based: skill 0 sends "PlayerSkill1" and clears
    /// "SkillActivePlayTime1".
    /// </summary>
    public void UseSkill(int skill) {
        if (Singleton.MonoBehaviour<Config>.Instance.Server != Config.ServerType.Live)
            return;

        // Indexes at or past MaxSkill, or calls before Start, are ignored.
        if (_accrueSkillActiveTime == null || _accrueSkillActiveTime.Length <= skill)
            return;

        var playTime = _accrueSkillActiveTime[skill] + (Time.realtimeSinceStartup - _focusTimeStamp);
        var param = new Dictionary<string, object> {{"PlayTime", playTime}};
        UnityEngine.Analytics.Analytics.CustomEvent("PlayerSkill" + (skill+1) , param);

        PlayerPrefs.SetFloat(SkillActivePlayTimeKey + (skill + 1), _accrueSkillActiveTime[skill] = 0);
    }
    
    /// <summary>
    /// Sends 1stQstOpen once per quest ID per install, keeping the sent IDs in PlayerPrefs;
    /// reinstalled users send nothing.
    /// </summary>
    public void QuestOpen(int questID) {
        if (Singleton.MonoBehaviour<Config>.Instance.Server != Config.ServerType.Live)
            return;

        if (_reinstall)
            return;

        var openedQuestIDs = new List<int>(PlayerPrefsX.GetIntArray(OpenedQuestIDsKey));
        if (openedQuestIDs.IndexOf(questID) != -1)
            return;

        var questInfo = _lastQuestInfo;
        // PreQstLv is the level of the highest-ID opened quest at the time of the call.
        var param = new Dictionary<string, object>{ {"QstID", questID}, {"PlayTime", _accruePlayTime + (Time.realtimeSinceStartup - _focusTimeStamp)}, {"Rebirth", _rebirthCount}, {"PreQstLv", _lastQuestInfo.Value}, {"HeroLv", _heroLv}, {"TestType", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerType.ToString()}};
        UnityEngine.Analytics.Analytics.CustomEvent("1stQstOpen", param);

        openedQuestIDs.Add(questID);
        PlayerPrefsX.SetIntArray(OpenedQuestIDsKey, openedQuestIDs.ToArray());
    }
    
    public void SetAdRewardName(string rewardName) {
        AdRewardName = rewardName;
    }

    /// <summary>
    /// Sends only to Tapjoy and skips the Live-server check, unlike most other methods here.
    /// </summary>
    public void NoAdvertisement() {
        if (string.IsNullOrEmpty(AdRewardName))
            return;

        if (Tapjoy.IsConnected)
            Tapjoy.TrackEvent("NoAd-" + AdRewardName);
    }

    /// <summary>
    /// Event name is the ad type and reward name joined with "-", with "Start" or "End" as the
    /// parameter.
    /// </summary>
    public void Advertisement(AdvertisementManager.AD_TYPE adType, bool start = true) {
        if (string.IsNullOrEmpty(AdRewardName))
            return;

        if (Tapjoy.IsConnected)
            Tapjoy.TrackEvent(string.Empty, adType + "-" + AdRewardName, start ? "Start" : "End");
    }

    /// <summary>
    /// Runs the minute-by-minute chain until the first hour of play is used up. If 3600 seconds or
    /// more have already passed, it does nothing.
    /// </summary>
    private IEnumerator FirstHourEnd() {
        if (_firstHourElapsedTime < 60 * 60) {
            // The seconds are truncated before the multiplication. For example, 125.7 s becomes
            // 125000 ms, which is 2 min 5 s, and the next mark is minute 3.
            var elapsedMin = new TimeSpan(0, 0, 0, 0, (int) _firstHourElapsedTime * 1000);
            _firstHourCoroutine = FirstHourAnalyticsPerMinute(elapsedMin, new TimeSpan(0, (int) elapsedMin.TotalMinutes + 1, 0));
            StartCoroutine(_firstHourCoroutine);
            // Waits the rest of the hour, 3600 − 125.7 = 3474.3 s in that example, then stops
            // whichever link of the chain is pending.
            yield return new WaitForSeconds(60 * 60 - _firstHourElapsedTime);
            if(_firstHourCoroutine != null)
                StopCoroutine(_firstHourCoroutine);
        }
    }

    /// <summary>
    /// Waits until the next whole minute, sends EarlyMin for it, then starts the next link one
    /// minute later. In the example the first wait is 55 s and reports Min 3, and each later wait
    /// is 60 s.
    /// </summary>
    private IEnumerator FirstHourAnalyticsPerMinute(TimeSpan currentMin, TimeSpan nextMin) {
        yield return new WaitForSeconds((float) (nextMin - currentMin).TotalSeconds);
        var lastQuestInfo = _lastQuestInfo;
        var param = new Dictionary<string, object> {{"Min", (int) nextMin.TotalMinutes}, {"Rebirth", _rebirthCount},
            {"QstID", lastQuestInfo.Key}, {"QstLv", lastQuestInfo.Value}, {"HeroLv", _heroLv},
            {TapjoyStageCategory, PlayerPrefs.GetInt("LastRebirthStage", 0)},
            {"TestType", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerType.ToString()}};
        UnityEngine.Analytics.Analytics.CustomEvent("EarlyMin", param);
        
        // The handle is replaced before starting, so FirstHourEnd and StopAllCoroutines on pause
        // reach the newest link.
        _firstHourCoroutine = FirstHourAnalyticsPerMinute(nextMin, new TimeSpan(0, (int) nextMin.TotalMinutes + 1, 0));
        StartCoroutine(_firstHourCoroutine);
    }

    /// <summary>
    /// Records only purchases priced in KRW, sending the same amount to Unity Analytics, Tapjoy and
    /// AppsFlyer with a quantity of 1.
    /// </summary>
    public void Transaction(ShopItemData itemData) {
        if (Singleton.MonoBehaviour<Config>.Instance.Server != Config.ServerType.Live)
            return;

        var productId = itemData.GetValidProductId();
        if (itemData.CostType == CURRENCY_TYPE.KRW) {
            UnityEngine.Analytics.Analytics.Transaction(productId, (decimal) itemData.Cost, "KRW");
            Tapjoy.TrackPurchase(productId, "KRW", itemData.Cost);
            
            Dictionary<string, string> afPurchaseEvent = new Dictionary<string, string> ();
            afPurchaseEvent.Add(AFInAppEvents.CURRENCY, "KRW");
            afPurchaseEvent.Add(AFInAppEvents.REVENUE, itemData.Cost.ToString());
            afPurchaseEvent.Add(AFInAppEvents.QUANTITY, 1.ToString());
            AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, afPurchaseEvent);
        }
    }

    /// <summary>
    /// Sends an event to the game's own server. The parameters become a JSON object of string
    /// values placed in the query string. Every value goes through ToString, so a null value throws
    /// before anything is sent.
    /// </summary>
    public void OwnAnalytics(string eventName, Dictionary<string, object> dic) {
        JSONObject jsonObject = new JSONObject();
        foreach (KeyValuePair<string, object> param in dic)
        {
            jsonObject.Add(param.Key, param.Value.ToString());
        }

        // Starts from WWWForm's default headers and adds the JSON content type and the current
        // request signature.
        Dictionary<string, string> headers = new WWWForm().headers;
        headers["Content-Type"] = "application/json";
        headers["Sign"] = Singleton.MonoBehaviour<GameHTTPHandler>.Instance.Signature;

        // The player ID is 0 when player data is missing. The JSON text goes into the URL as-is.
        string url = string.Format("{0}analytics?id={1}&event={2}&params={3}", Singleton.MonoBehaviour<Config>.Instance.Host, (ulong) (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData == null ? 0L : (long) Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID), eventName, jsonObject.ToString());
        StartCoroutine(SendAnalytics(url, headers));
    }

    /// <summary>
    /// Passing null data makes WWW issue a GET; the response is awaited and then disposed without
    /// being read.
    /// </summary>
    private IEnumerator SendAnalytics(string url, Dictionary<string, string> header) {
        using (WWW www = new WWW(url, null, header)) {
            yield return www;
        }
    }
    
    /// <summary>
    /// Same request as the dictionary overload, built from zero or more key/value pairs. Calling it
    /// with only an event name sends an empty JSON object.
    /// </summary>
    public void OwnAnalytics(string eventName, params KeyValuePair<string, object>[] param) {
        JSONObject jsonObject = new JSONObject();
        foreach (KeyValuePair<string, object> p in param) 
            jsonObject.Add(p.Key, p.Value.ToString());

        Dictionary<string, string> headers = new WWWForm().headers;
        headers["Content-Type"] = "application/json";
        headers["Sign"] = Singleton.MonoBehaviour<GameHTTPHandler>.Instance.Signature;

        string url = string.Format("{0}analytics?id={1}&event={2}&params={3}", Singleton.MonoBehaviour<Config>.Instance.Host, (ulong) (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData == null ? 0L : (long) Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID), eventName, jsonObject.ToString());
        StartCoroutine(SendAnalytics(url, headers));
    }

    /// <summary>
    /// On pause, folds the focused span into every accumulator and saves it. On resume, starts a
    /// new span and restarts first-hour tracking.
    /// </summary>
    private void OnApplicationPause(bool pause) {
        if (pause) {
            // This also cancels the first-hour chain and any analytics requests still in flight,
            // since they are coroutines on this object.
            StopAllCoroutines();

            if (!_flagPause) {
                _flagPause = true;

                AnalyticsFlag(Flag.FirstPause);
            }

            // Seconds of focused play since the last resume, or since Start.
            var elapsedTime = Time.realtimeSinceStartup - _focusTimeStamp;

            // The first-hour counter is kept only for non-reinstalled users, matching the checks
            // in AnalyticsFlag and on resume.
            if (!_reinstall) {
                PlayerPrefs.SetFloat(FirstHourElapsedTimeKey, _firstHourElapsedTime += elapsedTime);
            }

            for (int i = 0; i < MaxSkill; i++) {
                var key = SkillActivePlayTimeKey + (i + 1);
                PlayerPrefs.SetFloat(key, _accrueSkillActiveTime[i] += elapsedTime);
            }

            PlayerPrefs.SetFloat(StageActivePlayTimeNoRebirthKey, _accrueStageActiveTimeNoRebirth += elapsedTime);
            PlayerPrefs.SetFloat(StageActivePlayTimeKey, _accrueStageActiveTime += elapsedTime);
            PlayerPrefs.SetFloat(RebirthActivePlayTimeKey, _accrueRebirthActiveTime += elapsedTime);
            PlayerPrefs.SetFloat(AccruePlayTimeKey, _accruePlayTime += elapsedTime);
        }
        else {
            // The new span begins before the Live check, so play time stays correct on other
            // servers as well.
            _focusTimeStamp = Time.realtimeSinceStartup;

            if (Singleton.MonoBehaviour<Config>.Instance.Server != Config.ServerType.Live)
                return;

            // FirstHourEnd uses the in-memory elapsed time and exits at once when the hour is
            // already used up.
            if (!_reinstall) {
                StartCoroutine(FirstHourEnd());
            }
        }
    }
}
