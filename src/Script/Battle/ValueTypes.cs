// The namespace BattleManager imports; none of the types it uses is declared in it (ObjectObs and the battle types are global).
namespace ValueTypes
{
}
