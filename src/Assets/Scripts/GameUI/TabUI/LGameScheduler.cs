// The namespace PartyMemberListItem imports; none of the types it uses is declared in it (ObjectObs is global: ServerSetting and the battle states use it with no using).
namespace LGameScheduler
{
}
