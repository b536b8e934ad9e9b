/*
 * Shows one row of a league ranking, in either hall-of-fame or current-league form, and opens the
 * ranker's party details when clicked. UpdateByData caches the league, the mode and the row data.
 * OnClickRanker later reads these to choose the request: hall-of-fame rows are looked up by rank,
 * other rows by user id. Both requests push a party info dialog on success and ignore failures.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;
using DataStructs;
public class LeagueRankingListItem : MonoBehaviour
{
	public Text RankText;
	public Text NickNameText;
	public Text ELOPointText;
	public Text BattleRecordText;
	/// <summary>
	/// Set only by UpdateByData and skipped by Unity serialization, so it holds a value only after
	/// that call.
	/// </summary>
	[NonSerialized]
	public bool isHOFBuffer;
	[NonSerialized]
	public LeagueRankUserData dataBuffer;
	private League _league;
	public void Start()
	{
		this.RankText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		this.NickNameText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		this.ELOPointText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		this.BattleRecordText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
	}
	public void UpdateByData(League league, bool isHOF, bool isGrandMaster, LeagueRankUserData data, Vector2 promoDemoRate, int leagueEntry)
	{
		this._league = league;
		this.isHOFBuffer = isHOF;
		this.dataBuffer = data;
		if (isHOF)
		{
			this.NickNameText.color = Color.white;
			this.RankText.text = data.Rank.ToString();
			this.NickNameText.text = data.NickName;
			// Hall-of-fame rows pass ELO through BigNumberToString, while league rows cast it to
			// int inside a localized format.
			this.ELOPointText.text = StringUtil.BigNumberToString(data.ELOPoint);
			// The format receives total games and then wins, so 7 wins and 3 losses give 10 and 7.
			this.BattleRecordText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("league_ranking_battle_record", string.Empty), data.WinCount + data.LoseCount, data.WinCount);
		}
		else
		{
			this.NickNameText.color = Color.white;
			// Grand master rows use the plain rank format and skip promotion or demotion
			// colouring.
			if (isGrandMaster)
			{
				this.RankText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("reward_limit_rank_to_one", string.Empty), data.Rank.ToString());
			}
			else
			{
				// The two rates and the entry count become an iVector2 that both helpers below use
				// to polish and colour the rank text.
				iVector2 promotionDemoRate = LeagueHelp.GetPromotionDemoRate(promoDemoRate.x, promoDemoRate.y, leagueEntry);
				string rank = data.Rank.ToString();
				rank = LeagueHelp.GetPolishedRankText(rank, data.Rank, promotionDemoRate);
				this.RankText.text = LeagueHelp.GetColoredRank(rank, data.Rank, promotionDemoRate);
			}
			this.NickNameText.text = data.NickName;
			this.ELOPointText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("league_ranking_elo_info", string.Empty), (int)data.ELOPoint);
			this.BattleRecordText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("league_ranking_battle_record", string.Empty), data.WinCount + data.LoseCount, data.WinCount);
		}
	}
	/// <summary>
	/// UpdateByData resets the colour to white, so this has to be called after it.
	/// </summary>
	public void SetListAsPlayer()
	{
		this.NickNameText.color = Color.green;
	}
	/// <summary>
	/// Depends on UpdateByData having filled _league, isHOFBuffer and dataBuffer.
	/// </summary>
	public void OnClickRanker()
	{
		if (this.isHOFBuffer)
		{
			APIHelper.ShowOpponentUserDetailInfoInHallOfFame(this._league.Id, this.dataBuffer.Rank, delegate(JSONObject json)
			{
				DialogDataPartyInfo dialogData = new DialogDataPartyInfo(json, this.isHOFBuffer);
				Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
			}, delegate(JSONObject json)
			{
			});
		}
		else
		{
			APIHelper.ShowOpponentUserDetailInfo(this._league.Id, this.dataBuffer.UserID, delegate(JSONObject json)
			{
				DialogDataPartyInfo dialogData = new DialogDataPartyInfo(json, this.isHOFBuffer);
				Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
			}, delegate(JSONObject json)
			{
			});
		}
	}
}
