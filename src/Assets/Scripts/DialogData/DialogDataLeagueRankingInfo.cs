/*
 * Builds ranking-dialog data from one of two JSON shapes. The tier comes from "tier", or is none
 * if that key is absent. League mode reads optional promotion and demotion rates, an optional
 * entry count, the "top_ranker" list and "my_rank". It looks up the user's list position only when
 * their rank fits within the list. Hall-of-fame mode reads "result" into the same fields under
 * other keys and orders the entries by round, highest first.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

public class DialogDataShowLeagueRanking : DialogData
{
    public DialogDataShowLeagueRanking(League league, bool isHOF, JSONObject json) : base(DialogType.ShowLeagueRanking)
    {
        this.League = league;
        IsHOF = isHOF;

        if (json.ContainsKey("tier"))
        {
            LeagueTier = (TIER)(int)json["tier"].Number;
        }
        else
        {
            LeagueTier = TIER.none;
        }

        #region LEAGUE_RANKING
        if (!IsHOF)
        {
            // The rates are set only when both keys are present; otherwise PromoDemoRate keeps its
            // default of (0, 0).
            if (json.ContainsKey("promotion_rate") && json.ContainsKey("demotion_rate"))
            {
                PromoDemoRate = new Vector2((float)System.Convert.ToDecimal(json["promotion_rate"].Number), (float)System.Convert.ToDecimal(json["demotion_rate"].Number));
            }

            if (json.ContainsKey("count"))
            {
                LeagueEntry = (int)json["count"].Number;
            }

            var jsonResult = json["top_ranker"].Array;

            RankDatas = new LeagueRankUserData[jsonResult.Length];
            for (int i = 0; i < RankDatas.Length; i++)
            {
                RankDatas[i].UserID = (int)jsonResult[i].Obj["user_id"].Number;
                RankDatas[i].Rank = (int)jsonResult[i].Obj["rank"].Number;
                RankDatas[i].ELOPoint = (int)jsonResult[i].Obj["elo"].Number;
                RankDatas[i].NickName = jsonResult[i].Obj["nickname"].Str;
                RankDatas[i].WinCount = (int)jsonResult[i].Obj["win"].Number;
                RankDatas[i].LoseCount = (int)jsonResult[i].Obj["lose"].Number;
            }

            UserData = new LeagueRankUserData();
            UserData.UserID = (int)json["my_rank"].Obj["user_id"].Number;
            UserData.Rank = (int)json["my_rank"].Obj["rank"].Number;
            UserData.ELOPoint = (int)json["my_rank"].Obj["elo"].Number;
            UserData.NickName = json["my_rank"].Obj["nickname"].Str;
            UserData.WinCount = (int)json["my_rank"].Obj["win"].Number;
            UserData.LoseCount = (int)json["my_rank"].Obj["lose"].Number;

            // The lookup by user id runs only when the rank is within the list length. Example:
            // with 50 top rankers and rank 120, the index stays null. If the id is not in the
            // list, FindIndex gives -1, which matches no row.
            if (UserData.Rank <= RankDatas.Length)
                UserRankingIndex = Array.FindIndex(RankDatas, (user) => user.UserID == UserData.UserID);
        }
        #endregion
        #region HALL_OF_FAME
        else
        {
            UserRankingIndex = null;

            var jsonResult = json["result"].Array;

            RankDatas = new LeagueRankUserData[jsonResult.Length];
            var count = RankDatas.Length;
            for (int i = 0; i < count; i++)
            {
                // In hall-of-fame mode the fields are reused: UserID holds league_id, Rank holds
                // round, and ELOPoint holds accrue_rune_stone.
                RankDatas[i].UserID = (int)jsonResult[i].Obj["league_id"].Number;
                RankDatas[i].Rank = (int)jsonResult[i].Obj["round"].Number;
                RankDatas[i].ELOPoint = jsonResult[i].Obj["accrue_rune_stone"].Number;
                RankDatas[i].NickName = jsonResult[i].Obj["nickname"].Str;
                RankDatas[i].WinCount = (int)jsonResult[i].Obj["win"].Number;
                RankDatas[i].LoseCount = (int)jsonResult[i].Obj["lose"].Number;
            }
            // For every pair, entry i swaps with entry j when i's round is larger, which leaves
            // the array in descending round order. Example: rounds [1,3,2] become [3,1,2] at i=1,
            // then [3,2,1] at i=2.
            for(int i = 0; i < count;i++)
            {
                for(int j=0; j < count; j++)
                {
                    if(RankDatas[i].Rank > RankDatas[j].Rank)
                    {
                        var rank = RankDatas[j];
                        RankDatas[j] = RankDatas[i];
                        RankDatas[i] = rank;
                    }
                }
            }
        }
        #endregion
    }

    #region Properties
    public League League { get; private set; }
    public int LeagueID => League.Id;
    public int LeagueEntry { get; private set; }
    public TIER LeagueTier { get; private set; }
    public Vector2 PromoDemoRate { get; private set; }
    public bool IsHOF { get; private set; }
    public LeagueRankUserData[] RankDatas { get; private set; }
    public int? UserRankingIndex { get; private set; }
    /// <summary>
    /// A public field, filled only in league mode and left at its default for the hall of fame.
    /// </summary>
    public LeagueRankUserData UserData;
    #endregion
}
