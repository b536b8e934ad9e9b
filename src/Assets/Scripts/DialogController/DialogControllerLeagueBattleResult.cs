/*
 * Shows the outcome of a league battle. Awake sets the number font and the fixed localized labels.
 * Build fills the view only the first time it sees a given data object. It sets both nicknames,
 * the new rank and ELO with a signed difference, runs the reward reveal on a win or hides it on a
 * loss, and lists damage rows for both parties. OnClickConfirm closes the dialog, then asks the
 * server for fresh opponent info for the same league. On success it pushes a selected-league
 * dialog; on failure it sends a maintenance notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerLeagueBattleResult : DialogController
{
    public Text TitleText;
    public Text ResultDescription;
    public Text RankingInfoText;
    public Text EloInfoText;

    public Text RankingAmount;
    public Text RankingDiffAmount;
    public Text ELOAmount;
    public Text ELODiffAmount;

    public Color diffUpColor;
    public Color diffDownColor;

    public Text UserPartyText;
    public Text OpponentPartyText;
    public Text ConfirmText;

    public Text NameMe;
    public Text NameOpponent;
    public RectTransform PlayerDamagePanel;
    public RectTransform EnemyDamagePanel;
    public LeagueBattleDamageResult PlayerDamagePrefab;
    public LeagueBattleDamageResult EnemyDamagePrefab;

    public DialogDataLeagueBattleResult Data { get; private set; }

    public GameObject rewardNode;
    public GameObject rewardWait;
    public GameObject rewardOpen;

    protected override void Awake()
    {
        base.Awake();
        var eloFontResource = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
        ELOAmount.font = eloFontResource;
        RankingAmount.font = eloFontResource;

        UserPartyText.text = "player_party_attack".ToLocalized();
        OpponentPartyText.text = "opponent_party_attack".ToLocalized();
        ConfirmText.text = "confirm".ToLocalized();
        RankingInfoText.text = "str_ranking".ToLocalized();
        EloInfoText.text = "result_elo_info".ToLocalized();
    }

    public override void Build(DialogData data)
    {
        if (data.Type != DialogType.ShowLeagueBattleResult)
            return;

        Data = data as DialogDataLeagueBattleResult;
        // IsAlreadyUpdated lives on the data object. A second Build with the same object returns
        // here, leaving the texts and rows from the first Build unchanged and not starting the
        // reward again.
        if (Data.IsAlreadyUpdated)
        {
            return;
        }

        Data.IsAlreadyUpdated = true;
        NameMe.text = Data.League.PlayerInfo.nickName;
        NameOpponent.text = Data.League.EnemyInfo.nickName;

        var rankingOffset = Mathf.Abs(Data.League.PlayerInfo.rank - Data.NewRanking);
        var eloOffset = Mathf.Abs(Data.League.PlayerInfo.elo - Data.NewElo);

        switch (Data.ResultState)
        {
            case LEAGUE_BATTLE_RESULT_STATE.WIN:
                SetLeagueResult(true);

                // Reading Data.Rewards below sets IsUseRewardDatas to true. Once the rewards have
                // been handed to the coroutine, a later check on this data skips both LeagueWin
                // and the reward reveal.
                if (!Data.IsUseRewardDatas)
                {
                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LeagueWin();
                    StartCoroutine(DoLeagueReward(Data.Rewards));
                }
                break;

            case LEAGUE_BATTLE_RESULT_STATE.LOSE:
                SetLeagueResult(false);
                // On a loss the reward node is hidden and no reward coroutine runs.
                rewardNode.SetActive(false);
                break;
        }

        PlayerDamagePrefab.gameObject.GenerateListItemByActivating<LeagueBattleDamageResult>(PlayerDamagePanel, Data.League.PlayerInfo.heroes.Count,
            (elem, idx) =>
            {
                elem.Initilize(Data.League.PlayerInfo.heroes[idx]);
            });

        EnemyDamagePrefab.gameObject.GenerateListItemByActivating<LeagueBattleDamageResult>(EnemyDamagePanel, Data.League.EnemyInfo.heroes.Count,
            (elem, idx) =>
            {
                elem.Initilize(Data.League.EnemyInfo.heroes[idx]);
            });
    }

    private void SetLeagueResult(bool isWin)
    {
        TitleText.text = isWin ? "str_win".ToLocalized() : "str_lose".ToLocalized();
        ResultDescription.text = isWin ? "league_result_win".ToLocalized() : "league_result_lose".ToLocalized();

        var oldRanking = Data.League.PlayerInfo.rank;
        var newRanking = Data.NewRanking;

        // A lower rank number is better, so the offset is old minus new. Example: going from rank
        // 12 to rank 9 gives +3, shown as "▲3" in the up color. The ELO offset below is new minus
        // old, so a gain is positive there too.
        var offsetRanking = oldRanking - newRanking;
        var rankingUpDownColor = GetUpAndDownColor(offsetRanking);
        var rankingUpDownIcon = GetUpAndDownIconFormat(offsetRanking);
        // A zero offset leaves the difference text empty instead of formatting "{0}" in gray.
        var _differenceRanking = offsetRanking == 0 ? string.Empty : string.Format(rankingUpDownIcon, Mathf.Abs(offsetRanking).ToString()).ToRich(rankingUpDownColor); // 순위

        RankingAmount.text = newRanking.ToString();
        RankingDiffAmount.text = _differenceRanking;


        var oldElo = (int)Data.League.PlayerInfo.elo;
        var newElo = (int)Data.NewElo;

        var offsetElo = newElo - oldElo;
        var eloUpDownColor = GetUpAndDownColor(offsetElo);
        var eloUpDownIcon = GetUpAndDownIconFormat(offsetElo);
        var _differenceElo = offsetElo == 0 ? string.Empty : string.Format(eloUpDownIcon, Mathf.Abs(offsetElo).ToString()).ToRich(eloUpDownColor);

        ELOAmount.text = newElo.ToString();
        ELODiffAmount.text = _differenceElo;
    }


    /// <summary>
    /// Positive offsets get diffUpColor, negative ones diffDownColor, and zero gets gray.
    /// </summary>
    private Color GetUpAndDownColor(int offset)
    {
        if (offset > 0)
            return diffUpColor;
        else if (offset < 0)
            return diffDownColor;
        else
            return Color.gray;
    }

    /// <summary>
    /// The caller passes the absolute value into {0}, so the arrow alone carries the sign.
    /// </summary>
    private string GetUpAndDownIconFormat(int offset)
    {
        if (offset > 0)
            return "▲{0}";
        else if (offset < 0)
            return "▼{0}";
        else
            return "{0}";
    }


    /// <summary>
    /// The reward reveal shows the waiting state, waits for the primary mouse button, switches to
    /// the opened state for one second, then hides the node. After that it pushes a reward dialog
    /// with the given rewards.
    /// </summary>
    private IEnumerator DoLeagueReward(RewardStruct[] rewards)
    {
        rewardNode.SetActive(true);
        rewardWait.SetActive(true);
        rewardOpen.SetActive(false);

        // Input.GetMouseButton(0) is true while the button is held. It is checked once per frame,
        // so holding the button from earlier also ends the wait.
        while (!Input.GetMouseButton(0))
        {
            yield return null;
        }

        rewardOpen.SetActive(true);
        rewardWait.SetActive(false);

        yield return new WaitForSeconds(1.0f);

        rewardNode.SetActive(false);

        var rewardDialogData = new DialogDataReward("novice_league_title", rewards, 0.0f, DialogDataReward.Effect.NONE);
        Singleton.Normal<DialogManager>.Instance.PushFirst(rewardDialogData);
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    public void OnClickConfirm()
    {
        UISoundController.Play(UISoundType.Button);
        // The dialog is popped before the request is sent. The callbacks use only the stored Data,
        // not this dialog's UI.
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ShowLeagueBattleResult);

        //re-calc elo point
        APIHelper.LeagueDuelOpponentInfo(Data.League.Id, json =>
        {
            var _newLeagueInfo = Data.League;
            // The server response is applied to the league by InitBattleInfo before the league is
            // handed to the selected-league dialog.
            _newLeagueInfo.InitBattleInfo(json);
            var _data = new DialogDataSelectedLeagueInfo(_newLeagueInfo, true);
            Singleton.Normal<DialogManager>.Instance.PushFirst(_data);
        }, json =>
        {
            // Server Maintenence
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.LeagueMaintenence);
        });
    }
}
