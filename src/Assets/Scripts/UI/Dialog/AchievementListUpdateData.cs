/// <summary>An achievement row of DialogControllerAchievement: the player's next achievement of a type.</summary>
public class AchievementListUpdateData
{
	/// <summary>The achievement's id in the achievement table.</summary>
	public int metadataId;

	/// <summary>The achievement's reward name without its amount ("reward_gem" for "reward_gem_10").</summary>
	public string rewardType;
}
