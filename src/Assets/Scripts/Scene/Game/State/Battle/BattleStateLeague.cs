/*
 * Runs a league duel between the player's league heroes and an opponent's heroes, both taken from
 * a League object. Starting the battle builds the scene, spawns both parties, starts a timer
 * coroutine and saves the start time. The first end, whether from a wipe or the timer, stops the
 * timer, decides win or lose and reports it through APIHelper.LeagueDuelFinish. The success
 * callback shows the result dialog and both callbacks switch back to BattleStateNormal.
 * _battleEnded makes sure the result is reported once.
 */
using UnityEngine;
using System.Collections;

public class BattleStateLeague : BattleState {
    /// <summary>
    /// This static record is separate from the dungeon's. It is reset at each start and raised only
    /// through the rise-only setter.
    /// </summary>
    private static ObjectObs<double> _observableHighestTotalDamamge = new ObjectObs<double>(0);
    public static double HighestTotalDamamge {
        get { return _observableHighestTotalDamamge.Val; }
        set { if (value > _observableHighestTotalDamamge.Val) _observableHighestTotalDamamge.Val = value; }
    }
    public static void SubscribeHighestTotalDamamge(GameObject go, ObjectObs<double>.StateChangeHandler callback) {
        _observableHighestTotalDamamge.Subscribe(go, callback);
    }

    /// <summary>
    /// Holds "win" or "lose" until the server replies, so OnSuccessSendingResult can map it to a
    /// result state.
    /// </summary>
    private string _resultstring = null;
    private IEnumerator _currentRoutine;
    private League _league;

	/// <summary>
	/// Being private, this constructor makes callers supply a League, which every later step reads.
	/// </summary>
	private BattleStateLeague()
	{
	}
	
    public BattleStateLeague(League league) { this._league = league; }

    public override void OnBattleFirstStartStage() {
        base.OnBattleFirstStartStage();
        _observableHighestTotalDamamge.Val = 0;
        Singleton.MonoBehaviour<BattleManager>.Instance.SetSatgeBackGround(ConstantValue.LeagueBattleBGLayerResourceKey, ConstantValue.LeagueBattleMidLayerResourceKey, ConstantValue.LeagueBattleFocLayerResourceKey);
        ((GameSceneController)SceneController.CurrentSceneController()).StateController.StageProcessivity.SetAreaText(string.Empty, string.Empty, new Vector2(2.0f, -2.0f), new Color(0, 0, 0));

        Singleton.MonoBehaviour<BattleManager>.Instance.SpawnPlayerPartyAtLeague(_league.PlayerInfo.heroes);
        Singleton.MonoBehaviour<BattleManager>.Instance.SortingPlayerMemberWithOrder();
        Singleton.MonoBehaviour<BattleManager>.Instance.ResetCharacterPosition();
        Singleton.MonoBehaviour<BattleManager>.Instance.SetNextStepPosition();

        Vector3[] position = new Vector3[5];
        position[0] = ConstantValue.LeagueBattleEnemyPartyStartPos_First;
        position[1] = ConstantValue.LeagueBattleEnemyPartyStartPos_Second;
        position[2] = ConstantValue.LeagueBattleEnemyPartyStartPos_Third;
        position[3] = ConstantValue.LeagueBattleEnemyPartyStartPos_Forth;
        position[4] = ConstantValue.LeagueBattleEnemyPartyStartPos_Fifth;

        Singleton.MonoBehaviour<BattleManager>.Instance.SpawnLeagueOpponentHeroes(_league.EnemyInfo.heroes, position);
        Singleton.MonoBehaviour<BattleManager>.Instance.OnStepChange();
        _battleEnded = false;
        // The enumerator is kept so the same instance can be passed to StopCoroutine.
        _currentRoutine = PassedTime();
        Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine(_currentRoutine);
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.LeagueBattleStart);
        SetStageProcessivity();
        // Saves the server time as text in the format "yyyy-MM-dd HH:mm:ss", with a 24-hour clock.
        PlayerPrefs.SetString(ConstantValue.LeagueBattleStartTimeKey, ServerTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
    }

    public override void OnBattleEnd(ResultType result) {
        base.OnBattleEnd(result);

        // Written before the guard, so it runs on every call, including repeated ones.
        PlayerPrefs.SetInt(ConstantValue.NormalBattleCurrentStep, 1);
        // Both the timer and a wipe can call this method. Only the first call reports a result.
        if (_battleEnded) return;
        
        _battleEnded = true;
        // Stops the timer so PassedTime cannot report a second result after a wipe.
        Singleton.MonoBehaviour<Coroutiner>.Instance.StopCoroutine(_currentRoutine);
        switch (result) {
            case ResultType.ENEMYPARTY_EXTERMINATE:
                APIHelper.LeagueDuelFinish(_league.Id, "win", OnSuccessSendingResult, OnFailedSendingResult);
                _resultstring = "win";
                break;
            case ResultType.PLAYERPARTY_EXTERMIANTE:
                APIHelper.LeagueDuelFinish(_league.Id, "lose", OnSuccessSendingResult, OnFailedSendingResult);
                _resultstring = "lose";
                break;
            case ResultType.TIMEOVER:

                // Time-over decides first by the number of living characters. For example, 3
                // players against 2 enemies is a win.
                int alivePlayerCharacterCount = 0;
                int aliveEnemyCharacterCount = 0;
                for (int i = 0; i < Singleton.MonoBehaviour<BattleManager>.Instance.PlayerInstances.Count; i++) {
                    if (Singleton.MonoBehaviour<BattleManager>.Instance.PlayerInstances[i] != null
                        && !Singleton.MonoBehaviour<BattleManager>.Instance.PlayerInstances[i].GetCharacterIsDead()) {
                        alivePlayerCharacterCount++;
                    }
                }
                for (int i = 0; i < Singleton.MonoBehaviour<BattleManager>.Instance.EnemyInstances.Count; i++) {
                    if (!Singleton.MonoBehaviour<BattleManager>.Instance.EnemyInstances[i].GetCharacterIsDead()) {
                        aliveEnemyCharacterCount++;
                    }
                }

                if (alivePlayerCharacterCount > aliveEnemyCharacterCount) {
                    APIHelper.LeagueDuelFinish(_league.Id, "win", OnSuccessSendingResult, OnFailedSendingResult);
                    _resultstring = "win";
                } else if (alivePlayerCharacterCount < aliveEnemyCharacterCount) {
                    APIHelper.LeagueDuelFinish(_league.Id, "lose", OnSuccessSendingResult, OnFailedSendingResult);
                    _resultstring = "lose";
                } else {
                    // If the alive counts are equal, total current HP decides. Dead characters are
                    // summed too, with whatever HP they report.
                    double currentPlayerTotalHp = 0;
                    double currentEnemyTotalHp = 0;

                    for (int i = 0; i < Singleton.MonoBehaviour<BattleManager>.Instance.PlayerInstances.Count; i++) {
                        if (Singleton.MonoBehaviour<BattleManager>.Instance.PlayerInstances[i] != null) {
                            currentPlayerTotalHp += Singleton.MonoBehaviour<BattleManager>.Instance.PlayerInstances[i].GetCurrentHP();
                        }
                    }
                    for (int i = 0; i < Singleton.MonoBehaviour<BattleManager>.Instance.EnemyInstances.Count; i++) {
                        currentEnemyTotalHp += Singleton.MonoBehaviour<BattleManager>.Instance.EnemyInstances[i].GetCurrentHP();
                    }

                    // Needs strictly more HP: 1200 against 1200 is a loss.
                    if (currentPlayerTotalHp > currentEnemyTotalHp) {
                        APIHelper.LeagueDuelFinish(_league.Id, "win", OnSuccessSendingResult, OnFailedSendingResult);
                        _resultstring = "win";
                    } else {
                        APIHelper.LeagueDuelFinish(_league.Id, "lose", OnSuccessSendingResult, OnFailedSendingResult);
                        _resultstring = "lose";
                    }
                }

                break;
        }
    }

    public void SetStageProcessivity() {
    }

    public void OnSuccessSendingResult(Boomlagoon.JSON.JSONObject json) {
        LEAGUE_BATTLE_RESULT_STATE result;
        // Anything other than "win", including null, maps to LOSE.
        switch (_resultstring) {
            case "win": result = LEAGUE_BATTLE_RESULT_STATE.WIN; break;
            default:result = LEAGUE_BATTLE_RESULT_STATE.LOSE;break;
        }

        // Closes the league battle dialog before the result dialog is pushed in front.
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.LeagueBattle);
        DialogDataLeagueBattleResult battleResult = new DialogDataLeagueBattleResult(_league, result, json);
        Singleton.Normal<DialogManager>.Instance.PushFirst(battleResult);
        Singleton.MonoBehaviour<BattleManager>.Instance.ChangeBattle(new BattleStateNormal());
        Singleton.MonoBehaviour<Coroutiner>.Instance.StopCoroutine(_currentRoutine);
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.LeagueBattleEnd);
    }

    /// <summary>
    /// On failure no result dialog is shown. The state only closes the league dialog, returns to
    /// the normal battle and announces the end.
    /// </summary>
    public void OnFailedSendingResult(Boomlagoon.JSON.JSONObject json) {
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.LeagueBattle);
        Singleton.MonoBehaviour<BattleManager>.Instance.ChangeBattle(new BattleStateNormal());
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.LeagueBattleEnd);
    }

    public IEnumerator PassedTime() {
        // WaitForSeconds uses scaled time, so changes to Time.timeScale stretch or shorten the
        // duel.
        yield return new WaitForSeconds(ConstantValue.LeagueBattleRunningTime);
        // Skips the report if the battle already ended while the timer was waiting.
        if (_battleEnded == false)
            OnBattleEnd(ResultType.TIMEOVER);
    }

    /// <summary>
    /// A league duel always reports stage 1.
    /// </summary>
    public override int GetStage() {
        return 1;
    }

    public override void OnBattleChanged() {

    }

    internal override void OnConflict() {

    }

}
