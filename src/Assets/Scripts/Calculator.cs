using System;
using System.Collections.Generic;

/// <summary>The game's economy formulas.</summary>
public static class Calculator
{
	private const string HeroLevelUpBaseCostKey = "hero_level_up_base_cost";
	private const string HeroLevelUpCostFactorKey = "hero_level_up_cost_factor";

	/// <summary>
	/// The gold that takes a hero from level to level + 1: the constants table's base cost at level 1, growing by its factor each level
	/// (as a quest's upgrade cost grows by questUpgradeCostIncreaseFactor).
	/// </summary>
	public static double HeroLevelUpPrice(int level)
	{
		CSVData table = Singleton.Normal<CSVData>.Instance;
		double baseCost = table.GetConstantValue<double>(HeroLevelUpBaseCostKey);
		double factor = table.GetConstantValue<double>(HeroLevelUpCostFactorKey);
		return baseCost * Math.Pow(factor, level - 1);
	}

	/// <summary>
	/// The gold the player's quests produce in a minute, before buffs and artifacts (callers add theirs):
	/// the unit of gold rewards ("N minutes of income") and of the gold a kill drops.
	/// </summary>
	public static double EarnGoldPerMinute()
	{
		List<PlayerData.Quest> quests = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests;
		double gold = 0d;
		for (int i = 0; i < quests.Count; ++i)
		{
			gold += quests[i].IncomePerMinute(1);
		}
		return gold;
	}

	/// <summary>One of the angel's rewards, each as likely.</summary>
	public static CSVData.ANGEL_REWARD_TYPE GetRandomRewardType()
	{
		Array rewardTypes = Enum.GetValues(typeof(CSVData.ANGEL_REWARD_TYPE));
		return (CSVData.ANGEL_REWARD_TYPE)rewardTypes.GetValue(UnityEngine.Random.Range(0, rewardTypes.Length));
	}
}
