// The namespace the guild dialogs (attend information, change position, create) import; none of the types or extension methods they use is declared in it (ColorExtension, ServerTime are global).
namespace GameUtility
{
}
