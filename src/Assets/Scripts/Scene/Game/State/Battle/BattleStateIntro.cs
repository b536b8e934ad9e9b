/*
 * Runs the scripted introduction battle, with fixed heroes, fixed equipment and three fixed enemy
 * waves. The constructor announces the start and queues a cutscene dialog. Both of the dialog's
 * callbacks end up calling OnBattleEnd with TIMEOVER, one of them after a fade to white. Each
 * enemy wipe moves to the next wave. TIMEOVER writes the intro key, disables UI input and switches
 * to the normal battle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class BattleStateIntro : BattleState {
    private int _currentBattleStepIndex;
    /// <summary>
    /// Paired by index with _introPlayerPartyEquipmentIDs: five heroes with one equipment ID each.
    /// </summary>
    private int[] _introPlayerPartyMetadataIDs = { 819, 820, 821, 822, 823 };
    private int[] _introPlayerPartyEquipmentIDs = { 28, 90, 119, 148, 207 };

    /// <summary>
    /// One row per wave, in order. The first wave has five enemies and the next two have one each.
    /// _currentBattleStepIndex selects the row.
    /// </summary>
    private int[][] _introEnemyPartyMetadatIDs = {
        new int[] {826, 826, 827, 828, 829},
        new int[] {824},
        new int[] {825}
    };

    public BattleStateIntro() {
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.IntroBattleStart);
        _currentBattleStepIndex = 0;

        // The first callback pushes a fade from clear to white. When the fade completes, it ends
        // the battle with TIMEOVER, restores Time.timeScale to 1 and pops the cutscene dialog. The
        // second callback ends the battle with TIMEOVER directly.
        DialogDataCutScene dialog = new DialogDataCutScene(this, "intro_battle", () => {
            DialogDataEffectFadeIO endOfIntro = new DialogDataEffectFadeIO(Color.clear, Color.white,
             1f, 0.5f, 1f, false, () => {
                 OnBattleEnd(ResultType.TIMEOVER);
                 Time.timeScale = 1;
                 Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.CutsceneEvent);
             });
            Singleton.Normal<DialogManager>.Instance.PushFirst(endOfIntro);
        }, () => { OnBattleEnd(ResultType.TIMEOVER); });
        // PushFirst puts the cutscene ahead of other queued dialogs.
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
    }

    public override void OnBattleFirstStartStage() {
        base.OnBattleFirstStartStage();

        Singleton.MonoBehaviour<BattleManager>.Instance.SpawnIntroHeroes(_introPlayerPartyMetadataIDs, _introPlayerPartyEquipmentIDs);

        BGMSoundManager.ChangeBGM("bgm/horror_04_loop");
        Singleton.MonoBehaviour<BattleManager>.Instance.SortingPlayerMemberWithOrder();
        Singleton.MonoBehaviour<BattleManager>.Instance.ResetCharacterPosition();
        Singleton.MonoBehaviour<BattleManager>.Instance.SetNextStepPosition();
        ((GameSceneController)SceneController.CurrentSceneController()).StateController.StageProcessivity.SetAreaText(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_name_world1_dark_lord", string.Empty), string.Empty, new Vector2(2.0f, -2.0f), new Color(0, 0, 0));
        // Spawns wave 0, because the constructor set the index to 0.
        SpawnMinions();
        string[] focusLayerResourceKeys = { "object_1_satan_castle", "object_2_satan_castle", "object_3_satan_castle" };
        Singleton.MonoBehaviour<BattleManager>.Instance.SetSatgeBackGround("bg_layer_satan_castle", focusLayerResourceKeys, "focus_layer_satan_castle");
        Singleton.MonoBehaviour<BattleManager>.Instance.OnStepChange();
    }

    public override void OnBattleEnd(ResultType result) {
        base.OnBattleEnd(result);
        switch (result) {
            case ResultType.ENEMYPARTY_EXTERMINATE: StepUp(); break;
            case ResultType.PLAYERPARTY_EXTERMIANTE:
                Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.PlayerPartyEliminated);
                break;
            case ResultType.TIMEOVER:
                // Stores 0 under the "passed_intro" key in PlayerPrefs.
                PlayerPrefs.SetInt("passed_intro", 0);
                var eventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();
                // FindObjectOfType can return null, hence the check. Disabling the EventSystem
                // stops UI input while the switch happens.
                if (eventSystem != null) eventSystem.enabled = false;
                Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.IntroBattleEnd);
                // Hands control to the normal battle and then sets up tips.
                Singleton.MonoBehaviour<BattleManager>.Instance.ChangeBattle(new BattleStateNormal());
                Singleton.MonoBehaviour<TipManager>.Instance.Initialize();
                break;
        }
    }

    public void StepUp() {
        _currentBattleStepIndex++;
        // After the third wave the index becomes 3, which is not below the three rows, so nothing
        // more spawns. The battle then waits for TIMEOVER.
        if (_currentBattleStepIndex >= _introEnemyPartyMetadatIDs.Length) {
        } else {
            Singleton.MonoBehaviour<BattleManager>.Instance.SetNextStepPosition();
            SpawnMinions();
            Singleton.MonoBehaviour<BattleManager>.Instance.OnStepChange();
        }
    }

    public override void OnResetBattle() {
        base.OnResetBattle();
    }
    public void OnEventEnd() {
    }
    public void SpawnMinions() {
        // The same five start slots as the league opponents use. Waves 1 and 2 pass only one ID
        // along with these five slots.
        Vector3[] position = new Vector3[5];
        position[0] = ConstantValue.LeagueBattleEnemyPartyStartPos_First;
        position[1] = ConstantValue.LeagueBattleEnemyPartyStartPos_Second;
        position[2] = ConstantValue.LeagueBattleEnemyPartyStartPos_Third;
        position[3] = ConstantValue.LeagueBattleEnemyPartyStartPos_Forth;
        position[4] = ConstantValue.LeagueBattleEnemyPartyStartPos_Fifth;

        Singleton.MonoBehaviour<BattleManager>.Instance.SpawnIntroEnemies(_introEnemyPartyMetadatIDs[_currentBattleStepIndex], position);
    }
    /// <summary>
    /// The intro always reports stage 1.
    /// </summary>
    public override int GetStage() {
        return 1;
    }
    public override void OnBattleChanged() {

    }
    internal override void OnConflict() {
    }

}
