/*
 * Turns the server's history response into the list the history dialog shows. Each element of the
 * "result" array becomes one LeagueHistoryData, and the list is sorted by passed time.
 */
using UnityEngine;
using Boomlagoon.JSON;
using System.Collections.Generic;

public class DialogDataShowLeagueHistory : DialogData
{
	public DialogDataShowLeagueHistory(League league, JSONObject json)
		: base(DialogType.ShowLeagueHistory)
	{
		League = league;

		Histories = new List<LeagueHistoryData>();

		JSONArray jArray = json["result"].Array; 
		for (int i = 0; i < jArray.Length; i++) {
			LeagueHistoryData data = new LeagueHistoryData();
				// Only the exact string "win" maps to WIN; any other state value is treated as
				// LOSE.
				if (jArray[i].Obj["state"].Str.CompareTo("win") == 0) {
					data.State = LEAGUE_BATTLE_RESULT_STATE.WIN;
				} else {
					data.State = LEAGUE_BATTLE_RESULT_STATE.LOSE;
				}
				data.UserID = (int)jArray[i].Obj["user_id"].Number;
				data.PassedTime = jArray[i].Obj["passed_time"].Number;
				data.OpponentNickName = jArray[i].Obj["opponent_nickname"].Str;
				data.OpponentAccrueRunstone = jArray[i].Obj["opponent_accrue_rune_stone"].Number;
				data.ELODiff = (int)jArray[i].Obj["elo_difference"].Number;
				Histories.Add(data);
		}

		// Ascending by passed_time, so an entry with 30 comes before one with 600.
		Histories.Sort( (a, b) => a.PassedTime.CompareTo(b.PassedTime) );
	}

	public League League { get; private set; }

	public List<LeagueHistoryData> Histories { get; private set; }

	/// <summary>
	/// Read through League, so it always matches the league passed to the constructor.
	/// </summary>
	public TIER LeagueTier { get { return League.LeagueTier; } }


}
