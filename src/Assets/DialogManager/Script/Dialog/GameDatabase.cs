// The namespaces (GameDatabase, GameDatabase.DataModel) the adventure dialogs import; none of the types they use is declared in them (OwnAdventureData, ServerTime are global).
namespace GameDatabase.DataModel
{
}
