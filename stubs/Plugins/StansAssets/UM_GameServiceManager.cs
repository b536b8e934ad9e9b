// Stand-in for Stan's Assets Ultimate Mobile game services: UM_GameServiceManager and its player. Sign-in is refused:
// never connected, no player, and Connect raises nothing (src retries Connect from its own "disconnected" alert, so
// raising OnPlayerDisconnected would trap the player in that alert); the UI calls show nothing.
using System;
using SA.Pattern;

public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
	// Declared because src subscribes to them; never raised (no one connects).
#pragma warning disable 0067
	public static event Action OnPlayerConnected;
	public static event Action OnPlayerDisconnected;
#pragma warning restore 0067

	/// <summary>How many times Connect was called.</summary>
	public static int ConnectRequests { get; set; }

	/// <summary>Always false: sign-in is refused.</summary>
	public bool IsConnected
	{
		get { return false; }
	}

	/// <summary>Always null: no one is signed in.</summary>
	public UM_PlayerTemplate Player
	{
		get { return null; }
	}

	/// <summary>Refused: records the request; no event is raised.</summary>
	public void Connect()
	{
		ConnectRequests++;
	}

	/// <summary>Not connected: nothing to do, no event.</summary>
	public void Disconnect()
	{
	}

	public void ShowAchievementsUI()
	{
	}

	public void ShowLeaderBoardsUI()
	{
	}
}

public class UM_PlayerTemplate
{
	public string PlayerId { get; private set; }
}
