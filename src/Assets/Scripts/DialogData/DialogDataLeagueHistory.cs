/*
 * Turns the "result" array of the JSON into one LeagueHistoryInfo for each entry, kept in array
 * order. Each entry's ELO difference, end date, opponent rune stones and opponent nickname are
 * copied in. Its state string is mapped by GetResultState.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;

public class DialogDataLeagueHistory : DialogData
{
    public DialogDataLeagueHistory(JSONObject json) : base(DialogType.ShowLeagueHistory)
    {
        JSONArray jsonArray = json["result"].Array;
        History = new LeagueHistoryInfo[jsonArray.Length];
        for (int ind = 0; ind < jsonArray.Length; ind++)
        {
            // The fields are written directly into the elements of the newly allocated array.
            History[ind].EloDifference = (int)jsonArray[ind].Obj["elo_difference"].Number;
            History[ind].EndDate = jsonArray[ind].Obj["end_date"].Str;
            History[ind].OpponentRuneStone = jsonArray[ind].Obj["opponent_accrue_rune_stone"].Number;
            History[ind].OpponentNickName = jsonArray[ind].Obj["opponent_nickname"].Str;
            History[ind].ResultState = this.GetResultState(jsonArray[ind].Obj["state"].Str);
        }
    }

    public LeagueHistoryInfo[] History { get; private set; }

    public LEAGUE_BATTLE_RESULT_STATE GetResultState(string str)
    {
        // Only the exact string "win" maps to WIN. Any other value, such as an empty string,
        // becomes LOSE.
        switch (str)
        {
            case "win":
                return LEAGUE_BATTLE_RESULT_STATE.WIN;

            default:
                return LEAGUE_BATTLE_RESULT_STATE.LOSE;
        }
    }
}
