// The namespace AbilityController imports; none of the types or extension methods it uses is declared in it (they are global).
namespace EnumerableExtension
{
}
