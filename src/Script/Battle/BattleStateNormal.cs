/*
 * Runs the normal stage mode of the battle. It restores the area, stage and step from PlayerPrefs,
 * spawns the party and the monster group for the current step, and moves progress forward each
 * time a battle ends. OnBattleFirstStartStage sets up a stage. OnBattleEnd calls StepUp, which
 * moves one step or, after the last step, on to the next stage. SpawnMonster reads the rows that
 * GetMonsterGroups builds from the world's stage data, where each block of five stages shares one
 * StageData entry. Boss clears request a reward from the server, and the reply is shown at once or
 * held in _stageReward until PushAllStageReward.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;
using Boomlagoon.JSON;
using System.Linq;

public class BattleStateNormal : BattleState
{
    /// <summary>
    /// Stage reward dialogs that arrived while the thunderbolt skill was active; PushAllStageReward
    /// shows them and empties the list.
    /// </summary>
    private List<DialogDataReward> _stageReward = new List<DialogDataReward>();
    public const int ABANDONED_WORLD_SYSTEM = 1;

    public int _currentAreaNumber;
    //현재 스테이지, 이전로드 시 저장된 스테이지부터 진행
    public int _currentStage;
    //현재 단위 스테이지 진행 상황. 1이면 단위 스테이지 시작 부분, 4면 보스전을 제외한 단위 스테이지 마지막 부분, 5면 단위 스테이지 보스전
    public int _currentStep;
    CSVData.WorldData _currentWorldData;

    private int[][] _currentAreaMonstersId;
    private int[] _playerPartyMemberIds;

    /// <summary>
    /// Boss rank that GetBossType picks for a stage's last step; SpawnMonster uses the boss row and
    /// boss preset for every rank except COMMANDER.
    /// </summary>
    public enum CurrentBossSpecies
    {
        COMMANDER = 0,
        CHAMPION,
        AREABOSS,
        ZONEBOSS,
        WORLDBOSS
    }

    static Action<JSONObject> bbf;
    private Vector3 _rewardSpawnPosition;
    /// <summary>
    /// Set when the party is wiped under the stage 21, step 5 first-run condition in OnBattleEnd;
    /// OnSuccessSerialize acts on it and clears it.
    /// </summary>
    private bool _specialPackageTrigger;

    public BattleStateNormal()
        : base()
    {
        // Area defaults to 1, and StepUp keeps it within 1..5.
        _currentAreaNumber = PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentArea, 1);
        
        // With UnlockAllContent the saved stage is ignored and play begins at stage 100.
        _currentStage = Singleton.MonoBehaviour<Config>.Instance.UnlockAllContent ? 100 : PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage, 1);
        _currentStep = PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStep, 1);
        _currentWorldData = Singleton.Normal<CSVData>.Instance.GetWorldData(ABANDONED_WORLD_SYSTEM);
        // Needs _currentStage and _currentWorldData set above, because the groups come from the
        // stage's five-stage block.
        _currentAreaMonstersId = GetMonsterGroups();
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LoadNormalBattlePartyMember();
        _specialPackageTrigger = false;
    }

    public override int GetStage()
    {
        return _currentStage;
    }

    public int GetStep()
    {
        return _currentStep;
    }

    public override void OnBattleFirstStartStage()
    {
        base.OnBattleFirstStartStage();
        
        _playerPartyMemberIds = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList;

        _battleOwner.SpawnPlayerPartyMembers(_playerPartyMemberIds, AbilityEnums.PRESET.HERO_IN_STAGE);
        _battleOwner.SortingPlayerMemberWithOrder();
        _battleOwner.ResetCharacterPosition();
        _battleOwner.SetNextStepPosition();

        // Five stages share one StageData entry: stages 1 to 5 use index 0, and stage 7 uses (7 -
        // 1) / 5 = 1.
        int stageIndex = (_currentStage - 1) / 5;
        CSVData.StageData stageData = _currentWorldData.StageDatas[stageIndex];
        _battleOwner.SetSatgeBackGround(stageData.BgResource, stageData.MidResource, stageData.FocusResource);

        BGMSoundManager.ChangeBGM(stageData.BgmResource, stageData.BgmVolume);

        AnalyticsNotification();

        // SpawnMonster runs before the buff calls, the same order OnBattleEnd keeps, so the new
        // enemies exist when the buffs are applied.
        SpawnMonster();
        
        _battleOwner.OnStepChange();
        _battleOwner.ApplyingGamePropertyBuff();
        _battleOwner.ApplyingPlayerSkillBuff();
		_battleOwner.ApplyingGameSkillPropertyBuff();
        setStageProcessivity();
        if (!Singleton.MonoBehaviour<BattleManager>.Instance.IsBattleEnd)
        {
            Singleton.MonoBehaviour<BattleManager>.Instance.IsBattleEnd = false;
        }
        
        // 각성
        if(_currentStep == 1)
        {
            // On the very first visit the timestamp is seeded with the current time, so the angel
            // cannot appear until a full AngelAppearCoolTime has passed.
            if (PlayerPrefs.HasKey("angel_appeared_time") == false)
            {
                PlayerPrefs.SetString("angel_appeared_time", ServerTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                PlayerPrefs.Save();
            }

			// The stored string is parsed with the same yyyy-MM-dd HH:mm:ss pattern it was written
			// with; a string in any other layout would make ParseExact throw a FormatException.
			TimeSpan time = ServerTime.Now - DateTime.ParseExact(PlayerPrefs.GetString("angel_appeared_time"), "yyyy-MM-dd HH:mm:ss", null);
			if (time.TotalSeconds >= ConstantValue.AngelAppearCoolTime)
			{
                //현 통화 시세로 랜덤리워드 타입 선정
                Singleton.MonoBehaviour<BattleManager>.Instance.AngelMoving.StartAngelMove(Calculator.GetRandomRewardType());
				// The timestamp is reset only when the angel actually appears, so the cooldown
				// restarts from that moment.
				PlayerPrefs.SetString("angel_appeared_time", ServerTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
				PlayerPrefs.Save();
			}
        }
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.StageChange);
    }
    
    public override void OnBattleChanged()
    {
        // Only the stage is saved here; StepUp and OnBattleEnd write the step and area as they
        // change.
        PlayerPrefs.SetInt(ConstantValue.NormalBattleCurrentStage, _currentStage);
    }

    public override void OnBattleEnd(ResultType result)
    {
        base.OnBattleEnd(result);
        switch (result)
        {
            // An enemy wipe and a rebirth both count as a cleared step and take the same progress
            // path.
            case ResultType.ENEMYPARTY_EXTERMINATE:
            case ResultType.REBIRTH:
                AnalyticsNotification();
                ExecuteStageEvents();
                // StepUp returns false when it moved to a new stage, so monsters are spawned here
                // only for a step inside the same stage.
                if (StepUp())
                {
                    // 각성 사라짐.
                    if(_currentStep == 4)
                    {
                        Singleton.MonoBehaviour<BattleManager>.Instance.AngelMoving.FlyAway();
                    }
                    SpawnMonster();
					_battleOwner.ApplyingGameSkillPropertyBuff();   // 몬스터 스폰후 호출
                }
                break;
            case ResultType.PLAYERPARTY_EXTERMIANTE:
                // Only sets the trigger; the reveal waits for OnSuccessSerialize, whereas a win at
                // the same point reveals at once in ExecuteStageEvents.
                if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH] <= 0)
                {
                    if (PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.ACCRUE_REBIRTH.ToString(), 0) <= 0
                        && _currentStage == 21
                        && _currentStep == 5
                        && !PlayerPrefs.HasKey("extra_package_reveal"))
                    {
                        _specialPackageTrigger = true;
                    }
                }
                // A wipe restarts the current stage from step 1 rather than dropping a stage; the
                // saved step is written and flushed so a reload also resumes at step 1.
                Singleton.Normal<PlayerPrefsManager>.Instance.Set_NormalBattleCurrentStep(1);
                PlayerPrefs.Save();
                _currentStep = 1;
                // CameraController ignores this call while its rebirth state is active.
                _battleOwner.GetCameraController().OnStageChange();
                break;
        }
    }
    
    /// <summary>
    /// Only the last step of a stage (StageChangingRequireStep) spawns a commander or boss row;
    /// every other step spawns the minion row.
    /// </summary>
    private void SpawnMonster()
    {
        if (_currentStep == ConstantValue.StageChangingRequireStep)
        {
            switch ((CurrentBossSpecies)GetBossType())
            {
                case CurrentBossSpecies.COMMANDER:
                    _battleOwner.RespawnMinions(_currentAreaMonstersId[ConstantValue.CommanderMonstersIndex], AbilityEnums.PRESET.ENEMY_STAGE_NORAML);
                    break;
                case CurrentBossSpecies.CHAMPION:
                case CurrentBossSpecies.AREABOSS:
                case CurrentBossSpecies.ZONEBOSS:
                case CurrentBossSpecies.WORLDBOSS:
                    _battleOwner.RespawnMinions(_currentAreaMonstersId[ConstantValue.BossMonsterIndex], AbilityEnums.PRESET.ENEMY_STAGE_BOSS);
                    break;
            }
        }
        else
        {
            _battleOwner.RespawnMinions(_currentAreaMonstersId[ConstantValue.MinionsIndex], AbilityEnums.PRESET.ENEMY_STAGE_NORAML);
        }
    }

    /// <summary>
    /// Divisibility is tested from world boss down to champion, so a stage that is a multiple of
    /// several units takes the first rank that matches; a stage matching none gets COMMANDER.
    /// </summary>
    private BattleStateNormal.CurrentBossSpecies GetBossType()
    {
        if (_currentStage % ConstantValue.NormalBattleWorldBossAppearUnitStage == 0)
        {
            return CurrentBossSpecies.WORLDBOSS;
        }
        else if (_currentStage % ConstantValue.NormalBattleZoneBossAppearUnitStage == 0)
        {
            return CurrentBossSpecies.ZONEBOSS;
        }
        else if (_currentStage % ConstantValue.NormalBattleAreaBossAppearUnitStage == 0)
        {
            return CurrentBossSpecies.AREABOSS;
        }
        else if (_currentStage % ConstantValue.NormalBattleChampionAppearUnitStage == 0)
        {
            return CurrentBossSpecies.CHAMPION;
        }
        else
        {
            return CurrentBossSpecies.COMMANDER;
        }
    }

    /// <summary>
    /// Returns true after moving one step inside the stage, and false after clearing the last step
    /// and moving to the next stage.
    /// </summary>
    private bool StepUp()
    {
        bool normalState = true;
        // Progress is flushed with PlayerPrefs.Save straight away, so a restart resumes at the new
        // step.
        if (_currentStep < ConstantValue.StageChangingRequireStep)
        {
            _currentStep++;
            Singleton.Normal<PlayerPrefsManager>.Instance.Set_NormalBattleCurrentStep(_currentStep);
            PlayerPrefs.Save();
            _battleOwner.SetNextStepPosition();
            _battleOwner.OnStepChange();
            setStageProcessivity();
        }
        else
        {
            // The area counts up on each area-boss stage and wraps from 5 back to 1.
            if (_currentStage % ConstantValue.NormalBattleAreaBossAppearUnitStage == 0)
            {
                if (_currentAreaNumber < 5)
                {
                    _currentAreaNumber++;
                    PlayerPrefs.SetInt(ConstantValue.NormalBattleCurrentArea, _currentAreaNumber);
                }
                else
                {
                    _currentAreaNumber = 1;
                    PlayerPrefs.SetInt(ConstantValue.NormalBattleCurrentArea, _currentAreaNumber);
                }
            }

            //보스가 나오는 5단계이면 보스가 잡힌 뒤 TB를 염
            if (_currentStage % 5 == 0)
            {
                // Runs before _currentStage++ and before the step resets to 1, because
                // GetBossReward sends its request only while the step is still the last one and
                // the stage is a multiple of 5, and it must send the cleared stage number.
                GetBossReward();
            }

            _currentStage++;
            // Monster rows are rebuilt only on the first stage after a multiple of the champion
            // unit; other stages keep the rows already loaded.
            if (_currentStage % ConstantValue.NormalBattleChampionAppearUnitStage == 1)
            {
                _currentAreaMonstersId = GetMonsterGroups();
            }
            Singleton.Normal<PlayerPrefsManager>.Instance.Set_NormalBattleCurrentStage(_currentStage);
            _currentStep = 1;
            Singleton.Normal<PlayerPrefsManager>.Instance.Set_NormalBattleCurrentStep(_currentStep);
            // Reports the stage just cleared, which is one below the new current stage.
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CheckStage(1, _currentStage - 1);
            _battleOwner.OnStageChage();
            // Returning false makes OnBattleEnd skip spawning, leaving the stage change path to
            // handle it.
            normalState = false;
        }

        return normalState;
    }

    private void AnalyticsNotification()
    {
        Singleton.MonoBehaviour<Analytics>.Instance.AnalyticsByStageNoRebirth();
        Singleton.MonoBehaviour<Analytics>.Instance.AnalyticsByStage();
    }

    /// <summary>
    /// Builds three rows from the stage's block: minions, commanders, and a one-element boss row.
    /// SpawnMonster selects among them by the ConstantValue index constants.
    /// </summary>
    private int[][] GetMonsterGroups()
    {
        List<int[]> monsterIDsByStep = new List<int[]>();

        // Stages below 1 are raised to 1 and written back to the field, so the block index never
        // goes negative.
        if (_currentStage <= 1)
        {
            _currentStage = 1;
        }

        int stageIndex = (_currentStage - 1) / 5;
        
        //몬스터의 종류를 가져옴
        monsterIDsByStep.Add(_currentWorldData.StageDatas[stageIndex].AppearMinion);
        monsterIDsByStep.Add(_currentWorldData.StageDatas[stageIndex].AppearCommander);
        monsterIDsByStep.Add(new int[] { _currentWorldData.StageDatas[stageIndex].AppearBoss });

        return monsterIDsByStep.ToArray();
    }

    private void setStageProcessivity()
    {
        int maxStep = ConstantValue.StageChangingRequireStep;
        // The area name is a language key for the stage's block and is translated below.
        string stageName = _currentWorldData.StageDatas[(_currentStage - 1)/5].AreaName;
        // Produces two lines: the localized stage label with the stage number, then the step over
        // the max. For stage 12 on step 3, the second line is "3 / " followed by
        // StageChangingRequireStep.
        string stageProgress = (string.Format("{0}\n{1} / {2}", 
            string.Format("{0} {1}", Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("stage"), _currentStage.ToString()),
            _currentStep.ToString(), 
            maxStep.ToString()));

        ((GameSceneController)SceneController.CurrentSceneController()).StateController.StageProcessivity.SetAreaText(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(stageName),
                                                                                                                     stageProgress,
                                                                                                                     new Vector2(2f, -2.0f),
                                                                                                                     new Color(0.0f, 0.0f, 0.0f, 1.0f));
    }

    public void GetReward(Vector3 targetPosition, float groundPos)
    {
        _rewardSpawnPosition = targetPosition;
        int effectType = (int)Mathf.Clamp((_currentStage / 10) + 1, 0, 3);
        double increaseGoldRatio = 0.0f;

        // Sums the values of all owned gold buffs; with none the sum stays 0 and is replaced by 1
        // below, so gold is not zeroed.
        var gamePropertyList = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetGamePropertyBuff(CSVData.GamePropertyBuffData.TYPE.GOLD); //무한 재화량 증폭
        for (var i = 0; i < gamePropertyList.Count; i++)
        {
            increaseGoldRatio += Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[gamePropertyList[i].Key].Value;//무한 스킬 강화로 전체 증폭
        }

        if (increaseGoldRatio < double.Epsilon)
        {
            increaseGoldRatio = 1f;
        }

        // Per-second gold from EarnGoldPerMinute, scaled by NormalBattleMinionGoldRatio as a
        // percent and by the buff multiplier.
        double baseGold = Calculator.EarnGoldPerMinute() / 60 * ConstantValue.NormalBattleMinionGoldRatio / 100.0 * increaseGoldRatio;
        int rewardCount = 0;
        // Branches are tried from world boss down to plain minion, and the boss branches apply
        // only on the last step. Each adds the boss_gold artifact option as a percent, so an
        // option of 25 gives ×1.25.
        if (_currentStep == ConstantValue.StageChangingRequireStep && _currentStage % ConstantValue.NormalBattleWorldBossAppearUnitStage == 0)
        {
            baseGold *= 1 + Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.boss_gold] * 0.01;
            rewardCount = 12;
        }
        else if (_currentStep == ConstantValue.StageChangingRequireStep && _currentStage % ConstantValue.NormalBattleAreaBossAppearUnitStage == 0)
        {
            baseGold *= 1 + Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.boss_gold] * 0.01;
            rewardCount = 8;
        }
        else if (_currentStep == ConstantValue.StageChangingRequireStep && _currentStage % ConstantValue.NormalBattleChampionAppearUnitStage == 0)
        {
            baseGold *= 1 + Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.boss_gold] * 0.01;
            rewardCount = 6;
        }
        else if (_currentStep % ConstantValue.StageChangingRequireStep == 0)
        {
            baseGold *= 1 + Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.boss_gold] * 0.01;
            // The coin count grows with the stage: stages 1 to 9 give 1, stages 10 to 19 give 2,
            // and stage 20 and up give 3.
            rewardCount = (int)Mathf.Clamp((_currentStage / 10) + 1, 0, 3);
        }
        else
        {
            // Ordinary steps use the minion_gold artifact option instead of boss_gold.
            baseGold *= 1 + Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.minion_gold] * 0.01;
            rewardCount = (int)Mathf.Clamp((_currentStage / 10) + 1, 0, 3);
        }

        CoinEffectController.GenerateCoin(targetPosition, groundPos, baseGold, rewardCount);
    }

    public void GetBossReward()
    {
        // Only the last step of a stage that is a multiple of 5 requests a server reward; any
        // other call does nothing.
        if (_currentStep == ConstantValue.StageChangingRequireStep && _currentStage % 5 == 0)
        {
            APIHelper.ClearEnemy(_currentStage, 1,
                                          (json) =>
                                          {
                                              OnSuccessGetBossReward(json);
                                          },
                                          (json) =>
                                          {
                                          });
        }
    }

    public void OnSuccessGetBossReward(JSONObject json)
    {
        List<RewardStruct> rewards = new List<RewardStruct>();

        // Currency is applied before the reward list, and only when the reply carries it.
        if (json.ContainsKey("currency"))
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetCurrencyLegacyWay(json["currency"].Obj);
        }

        JSONArray result = json["result"].Array;
        // Records the value of _currentStage at the time the reply is handled as the latest
        // rewarded stage.
        PlayerPrefs.SetInt(ConstantValue.LatestRewardedStage, _currentStage);
        for (var i = 0; i < result.Length; i++)
        {
            // MainGameManager turns each result entry into reward structs; null results are
            // skipped.
            List<RewardStruct> _rewards = Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(result[i].Obj);
            if (_rewards != null)
            {
                rewards.AddRange(_rewards.ToArray());
            }
        }

        if (rewards != null && rewards.Count > 0)
        {
            DialogDataReward data = new DialogDataReward("reward_stage", rewards.ToArray(), ConstantValue.StageRewardShowingTime, DialogDataReward.Effect.STAGE_REWARD);
            // While the thunderbolt skill is active the dialog is held back; otherwise it is shown
            // after the treasure box delay.
            if (Singleton.MonoBehaviour<BattleManager>.Instance.GetSkillState(PlayerSkill.TYPE.THUNDERBOLT) == PlayerSkill.State.ACTIVATED)
            {
                _stageReward.Add(data);
            }
            else
            {
                Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine(DelayedShowRewardPopup(data));
            }
        }
    }

    public void PushAllStageReward()
    {
        // Each queued dialog gets its own coroutine, so they all wait the same delay. Because the
        // list is cleared at once, a second call does not show them again.
        for (int i = 0; i < _stageReward.Count; i++)
        {
            Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine(DelayedShowRewardPopup(_stageReward[i]));
        }
        _stageReward.Clear();
    }

    /// <summary>
    /// Static, so it can run on the Coroutiner singleton; the dialog is pushed only after
    /// TreasureBoxShowDelay seconds.
    /// </summary>
    public static IEnumerator DelayedShowRewardPopup(DialogDataReward rewardData)
    {
        yield return new WaitForSeconds(ConstantValue.TreasureBoxShowDelay);
        Singleton.Normal<DialogManager>.Instance.PushFirst(rewardData);
    }

    public void OnSuccessSerialize(JSONObject json)
    {
        // Completes the reveal marked in OnBattleEnd; writing the extra_package_reveal key stops
        // the same condition from matching again.
        if(_specialPackageTrigger)
        {
            PlayerPrefs.SetString("extra_package_reveal", ServerTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.RevealSpecialPackage);
            _specialPackageTrigger = false;
        }
        Singleton.MonoBehaviour<MainGameManager>.Instance.CyclicallySynchronization();
    }

    private void ExecuteStageEvents()
    {
        // Same first-run condition as in OnBattleEnd, but on a win the package is revealed at once
        // and any pending trigger is cleared.
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH] <= 0)
        {
            if (PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.ACCRUE_REBIRTH.ToString(), 0) <= 0
                && _currentStage == 21
                && _currentStep == 5
                && !PlayerPrefs.HasKey("extra_package_reveal"))
            {
                PlayerPrefs.SetString("extra_package_reveal", ServerTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.RevealSpecialPackage);
                _specialPackageTrigger = false;
            }
        }

        // Before any rebirth, clearing stage 10 step 5 shows a localized rebirth image, picked by
        // the ISO2 language code in the resource path.
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH] < 1
            && _currentStage == 10
            && _currentStep == 5)
        {
            string path = string.Format("rebirth_reward/rebirth_reward_{0}", Singleton.Normal<LanguageManager>.Instance.GetIso2());
            DialogDataImageView data = new DialogDataImageView(Singleton.Normal<ResourceManager>.Instance.LoadSprite(path));
            Singleton.Normal<DialogManager>.Instance.PushFirst(data);
        }
    }

    internal override void OnConflict()
    {
        // For players with fewer than 3 accrued stages, the quest tutorial overlay is shown and
        // input is re-enabled through the EventSystem.
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AccrueStage < 3)
        {
            Singleton.MonoBehaviour<TutorialManager>.Instance.OverlayTutorial(DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE.QUEST);

            EventSystem eventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();
            if (eventSystem != null)
            {
                eventSystem.enabled = true;
            }

            int worldID = ABANDONED_WORLD_SYSTEM;
            // The list is copied and sorted so that questIDs[0] is the lowest quest ID of the
            // world.
            List<int> questIDs = new List<int>(Singleton.Normal<CSVData>.Instance.GetWorldData(worldID).AppearQuest);
            questIDs.Sort();
            PlayerData.Quest quest = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.FirstOrDefault(elem => elem.ID == questIDs[0]);
            // The quest opens only if it is still READY; the quest tab's scroll view is then
            // refreshed to show it.
            if (quest != null && quest.State == DataEnums._eMissionProgressState._READY)
            {
                Singleton.MonoBehaviour<QuestManager>.Instance.OpenQuest(questIDs[0], false);

                GameObject canvasObject = GameObject.Find("Main/Canvas");
                Transform uiComponentQuestTabTransform = canvasObject.GetComponentInChildren<UIComponentQuestTab>(true).transform;
                uiComponentQuestTabTransform.GetComponent<UIComponentQuestTab>()._scrollRect.Refresh();
            }
        }

        // Startup popups open in every case, after any tutorial steps above.
        GameSceneController controller = (SceneController.CurrentSceneController() as GameSceneController);
        controller.OpenStartupPopups();
    }
}
