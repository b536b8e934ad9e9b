/*
 * Runs a dungeon battle in which the party fights stage after stage until it is wiped out or time
 * runs out. The constructor copies the dungeon party IDs and picks the dungeon for the current
 * weekday. OnBattleFirstStartStage then resumes from the saved stage, builds the scene and spawns
 * either the enemy that survived the last run or a fresh wave. Each enemy wipe advances the stage
 * and spawns the next wave. A loss or time-over stores one surviving enemy for the next entry,
 * exits the dungeon and switches back to BattleStateNormal. The stage counter here and the one in
 * player data move up together.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public class BattleStateDungeon : BattleState {
    #region Ovserable

    /// <summary>
    /// Static, so all dungeon battles share one record. Subscribers registered through
    /// SubscribeHighestTotalDamamge are driven by this observable.
    /// </summary>
    private static ObjectObs<double> _observableHighestTotalDamamge = new ObjectObs<double>(0);
    public static double HighestTotalDamamge {
        get { return _observableHighestTotalDamamge.Val; }
        // The value only rises: setting 500 and then 300 leaves 500.
        set { if (value > _observableHighestTotalDamamge.Val) _observableHighestTotalDamamge.Val = value; }
    }
    public static void SubscribeHighestTotalDamamge(GameObject go, ObjectObs<double>.StateChangeHandler callback) {
        _observableHighestTotalDamamge.Subscribe(go, callback);
    }
    #endregion
    /// <summary>
    /// ToArray takes a snapshot, so later edits to the player's party list do not change the party
    /// of this battle.
    /// </summary>
    public int[] DungeonPartyMemberIds;
    private int _currentDungeonStage;
    /// <summary>
    /// Starts as the weekday's dungeon. SetDungeonData can replace it, but only takes effect if
    /// called before OnBattleFirstStartStage reads it.
    /// </summary>
    private CSVData.DungeonData _currentDungeonData;
    private double _currentRuneStoneReward;
    private int _currentEnemyMetadataID;

    public BattleStateDungeon() {
        DungeonPartyMemberIds = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonPartyMemberIDList.ToArray();

        // DateTime.Today is local time, so the dungeon chosen follows the device's local weekday.
        DayOfWeek today = System.DateTime.Today.DayOfWeek;
        _currentDungeonData = Singleton.Normal<CSVData>.Instance.GetDungeonData(today);
        _currentRuneStoneReward = 0;
    }
    public void SetDungeonData(CSVData.DungeonData data) {
        _currentDungeonData = data;
    }
    public override void OnBattleFirstStartStage() {
        base.OnBattleFirstStartStage();
        // Writes Val directly, getting past the rise-only setter so the record can be reset to
        // zero for each run.
        _observableHighestTotalDamamge.Val = 0;

        // Resumes from the step saved in player data rather than from zero.
        _currentDungeonStage = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.TodaysDungeonStep;

        Singleton.MonoBehaviour<BattleManager>.Instance.SetSatgeBackGround(_currentDungeonData.BgResource, _currentDungeonData.MidResource, _currentDungeonData.FocusResource);
        BGMSoundManager.ChangeBGM(_currentDungeonData.BgmResource);

        // The party has to be spawned before it can be sorted, placed and moved to the next step
        // position.
        Singleton.MonoBehaviour<BattleManager>.Instance.SpawnPlayerPartyMembers(DungeonPartyMemberIds, AbilityEnums.PRESET.HERO_IN_DUNGEON);
        Singleton.MonoBehaviour<BattleManager>.Instance.SortingPlayerMemberWithOrder();
        Singleton.MonoBehaviour<BattleManager>.Instance.ResetCharacterPosition();
        Singleton.MonoBehaviour<BattleManager>.Instance.SetNextStepPosition();

        // A saved enemy is spawned from its table ID and then given its stored HP, so the damage
        // from the previous run carries over.
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.IsMonsterRemained) {
            CharacterBase spawnedEnemy = Singleton.MonoBehaviour<BattleManager>.Instance.SpawnSurvivedDungeonEnemy(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrentSpawnedMonsterMetadataID);
            spawnedEnemy.SetHP(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrentSpawnedMonsterHP);
        } else {
            SpawnMonster();
        }

        // Runs after both sides exist, so the step-change handling sees the full set of
        // characters.
        Singleton.MonoBehaviour<BattleManager>.Instance.OnStepChange();
        Singleton.MonoBehaviour<BattleManager>.Instance.ApplyingGamePropertyBuff();
        SetStageProcessivity();
        _battleEnded = false;
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.EnterDungeon);
    }

    private void EndBattleState() {
        GetReward();
        Singleton.MonoBehaviour<BattleManager>.Instance.ChangeBattle(new BattleStateNormal());
    }

    public override void OnBattleEnd(ResultType result) {
        base.OnBattleEnd(result);
        // Runs for every result, before the branch on the result.
        PlayerPrefs.SetInt(ConstantValue.NormalBattleCurrentStep, 1);
        switch (result) {
            case ResultType.ENEMYPARTY_EXTERMINATE:
                // The stage advances before spawning, so the boss check and the power factor in
                // SpawnMonster use the new stage.
                GoNextStage();
                SpawnMonster();
                break;
            case ResultType.PLAYERPARTY_EXTERMIANTE:
            case ResultType.TIMEOVER:
                _battleEnded = true;
                CharacterBase handOverEnemy = null;

                var enemies = Singleton.MonoBehaviour<BattleManager>.Instance.EnemyInstances;
                // Walks the list from the last index down, so the enemy handed over is the last
                // living one. Null, dead and zero-HP entries are skipped.
                var idx = enemies.Count;
                while (idx-- > 0) {
                    if (enemies[idx] == null || enemies[idx].GetCharacterIsDead() || enemies[idx].GetCurrentHP() <= 0) continue;
                    handOverEnemy = enemies[idx];
                    break;
                }

                // The table ID and current HP are stored, so the next entry can respawn this enemy
                // with the same HP.
                if (handOverEnemy != null) {
                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetMonsterRemained(true);
                    int survivedEnemyMetaDataID = handOverEnemy.TableId;
                    var survivedEnemyHP = handOverEnemy.GetCurrentHP();
                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetMonsterSpawn(survivedEnemyMetaDataID, survivedEnemyHP);
                    EndBattleState();
                } else {
                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetMonsterRemained(false);
                    // With no survivor, the record is cleared to ID 0 and HP 0, and the next entry
                    // spawns a fresh wave.
                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetMonsterSpawn(0, 0);
                    EndBattleState();
                }


                break;
        }
    }

    /// <summary>
    /// Gives no reward itself. It broadcasts DungeonExit and lets player data handle leaving the
    /// dungeon.
    /// </summary>
    public void GetReward() {
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.DungeonExit);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonExit();
    }

    public void GoNextStage() {
        // Checked before the increment, so a reward is added when leaving stages 0, 10, 20 and so
        // on. Integer division gives the exponent: leaving stage 20 with a factor of 2 adds 2^2 =
        // 4, and leaving stage 0 adds 1.
        if (_currentDungeonStage % 10 == 0) {
            _currentRuneStoneReward += Math.Pow(ConstantValue.dungeonRunstoneRewardFactor, _currentDungeonStage / 10);
        }
        _currentDungeonStage++;
        // Keeps the saved step in line with _currentDungeonStage, so a later
        // OnBattleFirstStartStage resumes here.
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonStageUp();
        SetStageProcessivity();
        Singleton.MonoBehaviour<BattleManager>.Instance.SetNextStepPosition();
        Singleton.MonoBehaviour<BattleManager>.Instance.OnStepChange();
    }

    private void SpawnMonster() {
        // Base times growth to the power of the stage. For example, a base of 1 and a growth of
        // 1.1 at stage 2 give 1.21.
        double currentMonsterPowerFactor = ConstantValue.DungeonBattleMonsterAbilityGrowthBase * Math.Pow(ConstantValue.DungeonBattleMonsterAbilityGrowth, _currentDungeonStage);

        int[] spawnedMonsters;
        // Every stage that is a multiple of 5 (0, 5, 10 and so on) spawns the dungeon's boss with
        // the boss preset. Every other stage spawns the minion group.
        if (_currentDungeonStage % 5 == 0) {
            spawnedMonsters = Singleton.MonoBehaviour<BattleManager>.Instance.RespawnMinions(_currentDungeonData.Boss, AbilityEnums.PRESET.ENEMY_DUNGEON_BOSS);
        } else {
            spawnedMonsters = Singleton.MonoBehaviour<BattleManager>.Instance.RespawnMinions(_currentDungeonData.Minion, AbilityEnums.PRESET.ENEMY_DUNGEON_NORAML);
        }
        // Only the first spawned ID is kept. An empty array from RespawnMinions would throw here.
        _currentEnemyMetadataID = spawnedMonsters[0];
    }

    public void SetStageProcessivity() {
        // Builds text such as "12 " followed by the localized step word. The dungeon's localized
        // name is shown beside it.
        string stageState = string.Format("{0} {1}", _currentDungeonStage.ToString(), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.DungeonStepText, string.Empty));
        ((GameSceneController)SceneController.CurrentSceneController()).StateController.StageProcessivity.SetAreaText(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(_currentDungeonData.Name, string.Empty), stageState, new Vector2(2.0f, -2.0f), new Color(0, 0, 0));
    }
    /// <summary>
    /// Reports the live dungeon stage, which rises with each cleared wave.
    /// </summary>
    public override int GetStage() {
        return _currentDungeonStage;
    }
    public override void OnBattleChanged() {

    }

    internal override void OnConflict() {

    }

}
