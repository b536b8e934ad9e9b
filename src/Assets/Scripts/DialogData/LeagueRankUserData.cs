// One row of a league's ranking (leagues/{id}/rank: top_ranker[], my_rank) or of its hall of fame,
// where UserID holds the league id, Rank the round and ELOPoint the accrued rune stones (DialogDataShowLeagueRanking).
public struct LeagueRankUserData
{
	public int UserID;
	public int Rank;
	public double ELOPoint;
	public string NickName;
	public int WinCount;
	public int LoseCount;
}
