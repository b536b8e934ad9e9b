// The namespace the league and honor-shop list items import; none of the types they use is declared in it (LeagueRankUserData, StringUtil are global).
namespace DataStructs
{
}
