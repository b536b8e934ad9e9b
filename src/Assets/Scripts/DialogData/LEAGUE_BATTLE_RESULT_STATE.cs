// Result of a league battle, from the player's side.
public enum LEAGUE_BATTLE_RESULT_STATE
{
	WIN = 0,
	LOSE,
}
