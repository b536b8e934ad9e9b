// One of the player's league battles, as DialogDataLeagueHistory reads it from leagues/{id}/history.
public struct LeagueHistoryInfo
{
	public int EloDifference;
	public string EndDate;
	public double OpponentRuneStone;
	public string OpponentNickName;
	public LEAGUE_BATTLE_RESULT_STATE ResultState;
}
