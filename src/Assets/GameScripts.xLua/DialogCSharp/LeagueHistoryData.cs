// One of the player's league battles (leagues/{id}/history: result[]), a row of the battle history dialog.
public struct LeagueHistoryData
{
	public LEAGUE_BATTLE_RESULT_STATE State;

	// The opponent's user id.
	public int UserID;

	// Seconds since the battle.
	public double PassedTime;
	public string OpponentNickName;
	public double OpponentAccrueRunstone;
	public int ELODiff;
}
