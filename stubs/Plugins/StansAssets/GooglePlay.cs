// Stand-in for Stan's Assets Android Native Google Play services: GooglePlayConnection, GooglePlayManager, the player,
// result and achievement types. Sign-in is refused: never connected, no player, no achievement; Connect and
// LoadAchievements raise nothing (src only listens for success); submits, unlocks and UI calls do nothing.
using System;
using SA.Pattern;

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
	// Declared because src subscribes to it; never raised (no one connects).
#pragma warning disable 0067
	public static event Action ActionPlayerConnected;
#pragma warning restore 0067

	/// <summary>How many times Connect was called.</summary>
	public static int ConnectRequests { get; set; }

	/// <summary>Always false: sign-in is refused.</summary>
	public bool IsConnected
	{
		get { return false; }
	}

	/// <summary>Refused: records the request; ActionPlayerConnected is not raised.</summary>
	public void Connect()
	{
		ConnectRequests++;
	}
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
	// Declared because src subscribes to it; never raised (no one is signed in to load them for).
#pragma warning disable 0067
	public static event Action<GooglePlayResult> ActionAchievementsLoaded;
#pragma warning restore 0067

	/// <summary>Always null: no one is signed in.</summary>
	public GooglePlayerTemplate player
	{
		get { return null; }
	}

	public void LoadAchievements()
	{
	}

	/// <summary>Always null: no achievements are loaded.</summary>
	public GPAchievement GetAchievement(string achievementId)
	{
		return null;
	}

	public void UnlockAchievementById(string achievementId)
	{
	}

	public void SubmitScoreById(string leaderboardId, long score)
	{
	}

	public void ShowAchievementsUI()
	{
	}

	public void ShowLeaderBoardsUI()
	{
	}
}

/// <summary>The signed-in Google Play player; never made here (src only compares it with null).</summary>
public class GooglePlayerTemplate
{
}

public class GooglePlayResult
{
	public bool IsSucceeded { get; private set; }
}

public class GPAchievement
{
	public GPAchievementState State { get; private set; }
}

public enum GPAchievementState
{
	STATE_UNLOCKED
}
