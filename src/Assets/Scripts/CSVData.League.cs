using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The league tables: the leagues and their rank rewards.
/// </summary>
public partial class CSVData
{
	public class LeagueData
	{
		public string Name;
		public string Description;
		public string IconResource;
		public int NumOfPartyMember;

		/// <summary>[0]: what an evolved hero's HP and attack are multiplied by; 0 keeps evolved heroes out of the league.</summary>
		public double[] HeroEvolutionDivision;

		/// <summary>By grade: what a hero's HP and attack are divided by; 0 (or no entry) keeps the grade out of the league.</summary>
		public double[] HeroGradeDivision;
		public double HeroEnchantMultiplier;
		public double EquipEnchantMultiplier;

		/// <summary>True when the player's hero (a hirable hero id) may not fight in the league.</summary>
		public static bool IsRestricted(int league, int hero)
		{
			LeagueData data;
			if (!Singleton.Normal<CSVData>.Instance.LeagueDatas.TryGetValue(league, out data))
				return true;

			var heroData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(hero);
			if (heroData == null)
				return true;

			var grade = heroData.TableData.Grade;
			if (grade < 0 || grade >= data.HeroGradeDivision.Length || data.HeroGradeDivision[grade] <= 0)
				return true;

			return heroData.TableData.Evolve && (data.HeroEvolutionDivision.Length == 0 || data.HeroEvolutionDivision[0] <= 0);
		}
	}

	public class LeagueRewardData
	{
		public int League;

		/// <summary>The rank the reward is for; 0 when it is for the top RankPercentage percent.</summary>
		public int Rank;
		public int RankPercentage;

		/// <summary>The reward table holds it per tier, as RewardName_tier.</summary>
		public string RewardName;
	}

	[Table("league")]
	private Dictionary<int, LeagueData> _leagueDatas;

	[Table("league_reward")]
	private Dictionary<int, LeagueRewardData> _leagueRewardDatas;

	public Dictionary<int, LeagueData> LeagueDatas
	{
		get { return _leagueDatas; }
	}

	/// <summary>The rewards of the league, in table order.</summary>
	public List<LeagueRewardData> GetLeagueRewards(int league)
	{
		return _leagueRewardDatas.OrderBy(pair => pair.Key).Select(pair => pair.Value).Where(data => data.League == league).ToList();
	}
}
