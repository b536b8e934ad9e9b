/*
 * Holds one league's state parsed from server JSON. Create sets the id, open flag, round and tier;
 * InitBattleInfo later adds both players, the entry count, the promotion and demotion rates, and
 * the tier again. Name, icon, description and party size come from the CSV table row keyed by Id.
 */
using UnityEngine;

public class League
{
	private League() {}
	public static League Create(Boomlagoon.JSON.JSONObject obj)
	{
		return new League()
		{
			Id = obj.GetNumber("id").ToIntSafe(),
			IsRegistered = obj.GetBoolean("open"),
			round = obj.GetNumber("round").ToIntSafe(),
			LeagueTier = (TIER)obj.GetNumber("tier").ToIntSafe()
		};
	}

	internal void InitBattleInfo(Boomlagoon.JSON.JSONObject json)
	{
		PlayerInfo = LeaguePlayer.Create(this, json["my_property"].Obj);
		EnemyInfo = LeaguePlayer.Create(this, json["opponent_property"].Obj);
		Entry = json.GetNumber("count").ToIntSafe();
		PromoDemoRate.x = json.GetNumber("promotion_rate").ToIntSafe();
		PromoDemoRate.y = json.GetNumber("demotion_rate").ToIntSafe();
		LeagueTier = (TIER)json.GetNumber("tier").ToIntSafe();
	}

	public void ChangeOpponent(Boomlagoon.JSON.JSONObject json)
	{
		EnemyInfo = LeaguePlayer.Create(this, json);
	}
	
	public static string TierToString(TIER tier)
	{
		// NOTHING yields an empty string. Any other tier builds a key from its lowercased enum
		// name (a tier X gives league_rank_x) and inserts the text into the localized league
		// format, which falls back to "{0} League".
		if (TIER.NOTHING == tier)
			return string.Empty;

		string tierText = LanguageManagerExtension.ToLocalized("league_rank_" + tier.ToString().ToLower(), string.Empty);
		return string.Format(LanguageManagerExtension.ToLocalized("str_what_league", "{0} League"), tierText);
	}

	/// <summary>
	/// Rebuilds the player's party in list order from heroes looked up by id in local player data.
	/// It then saves the id list in PlayerPrefsX under the league party key.
	/// </summary>
	public void ResetPlayerParty(System.Collections.Generic.List<int> members)
	{
		PlayerInfo.heroes = new System.Collections.Generic.List<LeagueHeroData>();
		for (int index = 0, count = members.Count; index < count; index++)
		{
			HirableHeroData hero = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(members[index]);
			PlayerInfo.heroes.Add(LeagueHeroData.Create(this, hero));
		}
		PlayerPrefsX.SetIntArray(ConstantValue.LeagueBattlePlayerPartyMemberIDList, members.ToArray());
	}

	public bool IsPartyQualified()
	{
		// The party qualifies only with exactly the table's member count. A null, shorter or
		// longer list fails.
		if (null != PlayerInfo.heroes && PlayerInfo.heroes.Count == PartyMemberLimit)
			return true;
		return false;
	}

	#region Fields
	public int Id, round;
	public bool IsRegistered;
	public int Entry { get; private set; }

	public LeaguePlayer PlayerInfo;
	public LeaguePlayer EnemyInfo;
	public iVector2 PromoDemoRate = iVector2.zero;
	#endregion

	#region Table Searcher
	/// <summary>
	/// Each getter indexes LeagueDatas by Id on every access, so Id must be a key present in the
	/// table.
	/// </summary>
	public CSVData.LeagueData Table { get { return Singleton.Normal<CSVData>.Instance.LeagueDatas[Id]; } }
	public string LeagueNameKey { get { return Singleton.Normal<CSVData>.Instance.LeagueDatas[Id].Name; } }
	public int PartyMemberLimit { get { return Singleton.Normal<CSVData>.Instance.LeagueDatas[Id].NumOfPartyMember; } }
	public string LeagueDescKey { get { return Singleton.Normal<CSVData>.Instance.LeagueDatas[Id].Description; } }
	public string LeagueIconResourceKey { get { return Singleton.Normal<CSVData>.Instance.LeagueDatas[Id].IconResource; } }
	public TIER LeagueTier;
	#endregion
}
