// League tier; the server sends it as an int (League.Create, "tier"), lowest first.
// The names are used as they are in resource paths (icon_league/icon_tier_{name}) and lower-cased in
// string keys (league_rank_{name}). "No tier" is spelled four ways by the callers: all are one value.
// EXPIRED is the state of a league whose season is over, below every tier.
public enum TIER
{
	EXPIRED = -1,

	none = 0,
	/// <summary>
	/// These aliases share none's value, so a switch can list only one of them.
	/// </summary>
	None = none,
	NONE = none,
	NOTHING = none,

	Platinum = 1,
	grandmaster = 2,
}
