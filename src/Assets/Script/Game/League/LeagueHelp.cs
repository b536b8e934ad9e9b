/// <summary>
/// Computes promotion and demotion rank cutoffs and colors or labels a rank by the band it falls
/// in.
/// </summary>
public static class LeagueHelp
{
	public const int unrankedManCreteria = 1;

	/// <summary>
	/// x is ceil(entry × promoRate) and y is entry − ceil(entry × demoRate). Entry 10 with rates
	/// 0.3 and 0.2 gives (3, 8): ranks 1–3 are green with ↑, 4–8 gray with -, and 9–10 red with ↓.
	/// </summary>
	public static iVector2 GetPromotionDemoRate(float promoRate, float demoRate, int entry)
	{
		return new iVector2(UnityEngine.Mathf.CeilToInt(entry * promoRate), entry - UnityEngine.Mathf.CeilToInt(entry * demoRate));
	}

	public static string GetColoredRank(string content, int rank, iVector2 rate)
	{
		return rank <= rate.x ? content.ToRich("#00ff00") : rank <= rate.y ? content.ToRich("#c4c4c4") : content.ToRich("#ff0000");
	}
	
	public static string GetPolishedRankText(string content, int rank, iVector2 rate)
	{		
		return rank <= rate.x ? string.Format(LanguageManagerExtension.ToLocalized("reward_limit_rank_to_one", string.Empty), rank.ToString()) + "↑"
				: rank <= rate.y ? string.Format(LanguageManagerExtension.ToLocalized("reward_limit_rank_to_one", string.Empty), rank.ToString()) + " -"
				: string.Format(LanguageManagerExtension.ToLocalized("reward_limit_rank_to_one", string.Empty), rank.ToString()) + "↓";
	}	
}
