// The namespace HeroDataContext imports; none of the types it uses is declared in it (its UI types are global or in Ignite.DataBind).
namespace Ignite.Core.UI
{
}
