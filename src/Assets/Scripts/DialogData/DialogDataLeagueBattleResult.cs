/*
 * Result data for one league battle, built from the server JSON. The new rank and ELO are cast to
 * int. Rewards are parsed from the "result" object only on a win. Reading Rewards also sets
 * IsUseRewardDatas. IsAlreadyUpdated is a public flag that the result dialog sets after its first
 * Build.
 */
using System.Linq;
using Boomlagoon.JSON;

public class DialogDataLeagueBattleResult : DialogData
{
    private RewardStruct[] rewards;
    public bool IsAlreadyUpdated = false;

    public DialogDataLeagueBattleResult(League league, LEAGUE_BATTLE_RESULT_STATE state, JSONObject json) : base(DialogType.ShowLeagueBattleResult)
    {
        this.IsUseRewardDatas = false;
        this.IsAlreadyUpdated = false;

        this.League = league;
        this.ResultState = state;
        this.NewRanking = (int)json["rank"].Number;
        this.NewElo = (int)json["elo"].Number;

        if (state == LEAGUE_BATTLE_RESULT_STATE.WIN)
        {
            // On a loss this branch is skipped, so rewards stays null.
            this.rewards = Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(json.GetObject("result")).ToArray();
        }
    }

    #region Properties
    public int LeagueID => League.Id;
    public LEAGUE_BATTLE_RESULT_STATE ResultState { get; private set; }
    public int NewRanking { get; private set; }
    public int NewElo { get; private set; }
    public bool IsUseRewardDatas { get; private set; }
    internal League League { get; private set; }


    public RewardStruct[] Rewards
    {
        get
        {
            // A read through this getter marks the rewards as used, so even a read only for
            // inspection changes IsUseRewardDatas.
            this.IsUseRewardDatas = true;
            return this.rewards;
        }
    }
    #endregion
}
