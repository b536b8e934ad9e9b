/*
 * Shows live info for a running league battle. Start marks the dialog as holding, localizes the
 * two party headers and subscribes CheckLeagueBattleTimer to the LeagueBattleStart notification.
 * Build lists one damage-meter row for each player hero and each enemy hero. When the notification
 * fires, the remaining-time text is set to the full running time and a coroutine counts it down
 * once per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerLeagueBattleInfo : DialogController
{
    public RectTransform PlayerDamagePanel;
    public RectTransform EnemyDamagePanel;
    public LeagueBattleDamageMeterList PlayerDamagePrefab;
    public LeagueBattleDamageMeterList EnemyDamagePrefab;
    
    public Text RemainTimeAmountText;
    public Text PlayerAttackAmountText;
    public Text EnemyAttackAmountText;

    protected override void Start()
    {
        base.Start();
        
        IsHolding = true;
        PlayerAttackAmountText.text = "player_party_attack".ToLocalized();
        EnemyAttackAmountText.text = "opponent_party_attack".ToLocalized();

        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.LeagueBattleStart, CheckLeagueBattleTimer);
    }

    #region Build
    public override void Build(DialogData data)
    {
        if (data.Type != DialogType.LeagueBattle)
            return;

        var leagueModel = data as DialogDataLeagueBattleInfo;
        PlayerDamagePrefab.gameObject.GenerateListItemByActivating<LeagueBattleDamageMeterList>(PlayerDamagePanel, leagueModel.LeagueData.PlayerInfo.heroes.Count,
            (elem, idx) =>
            {
                // The hero's TotalDamageInjures is reset before its row is initialized, so every
                // row starts this battle at zero. The write goes onto the hero object held in the
                // League data, not onto a copy kept by the row.
                leagueModel.LeagueData.PlayerInfo.heroes[idx].TotalDamageInjures.Val = 0;
                elem.Initalize(leagueModel.LeagueData.PlayerInfo.heroes[idx]);
            });

        EnemyDamagePrefab.gameObject.GenerateListItemByActivating<LeagueBattleDamageMeterList>(EnemyDamagePanel, leagueModel.LeagueData.EnemyInfo.heroes.Count,
            (elem, idx) =>
            {
                leagueModel.LeagueData.EnemyInfo.heroes[idx].TotalDamageInjures.Val = 0;
                elem.Initalize(leagueModel.LeagueData.EnemyInfo.heroes[idx]);
            });
    }
    #endregion

    #region Deinitial
    public override void OnClose()
    {
    }
    #endregion

    #region Timer

    public void CheckLeagueBattleTimer()
    {
        // The text is shown at full time here, because the coroutine first changes it only after
        // one second. Example: a running time of 185 shows "03:05".
        StartCoroutine(SetTimer(ConstantValue.LeagueBattleRunningTime));
        var min = (int)ConstantValue.LeagueBattleRunningTime / 60;
        var sec = (int)ConstantValue.LeagueBattleRunningTime % 60;
        RemainTimeAmountText.text = string.Format("{0}:{1}", min.ToString("D2"), sec.ToString("D2"));
    }

    public IEnumerator SetTimer(float time)
    {
        while (time > 0.0f)
        {
            yield return new WaitForSeconds(1.0f);
            // One second is taken off per tick. With whole-second times the loop ends on the tick
            // that reaches 0, whose last text is "00:00". Example: 2 shows "00:01", then "00:00".
            time--;
            var min = (int)time/60;
            var sec = (int)time%60;
            RemainTimeAmountText.text = string.Format("{0}:{1}", min.ToString("D2"), sec.ToString("D2"));
        }
    }

    #endregion
}
