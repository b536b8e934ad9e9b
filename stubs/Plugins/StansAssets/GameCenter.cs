// Stand-in for Stan's Assets iOS Native Game Center: GameCenterManager, GK_Player and GK_AchievementTemplate.
// Sign-in is refused: no player, no achievement; reports and submits do nothing.
public static class GameCenterManager
{
	/// <summary>Always null: no one is signed in.</summary>
	public static GK_Player Player
	{
		get { return null; }
	}

	public static void ReportScore(long score, string leaderboardId, long context)
	{
	}

	/// <summary>Always null: no achievements are loaded.</summary>
	public static GK_AchievementTemplate GetAchievement(string achievementId)
	{
		return null;
	}

	public static void SubmitAchievement(float percent, string achievementId)
	{
	}
}

/// <summary>The signed-in Game Center player; never made here (src only compares it with null).</summary>
public class GK_Player
{
}

public class GK_AchievementTemplate
{
	public bool IsOpen { get; private set; }
}
