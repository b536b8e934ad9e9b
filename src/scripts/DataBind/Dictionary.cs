/*
 * An empty generic class with three type parameters and a do-nothing constructor.
 */
namespace Ignite.DataBind
{
    internal class Dictionary<T1, T2, T3>
    {
        public Dictionary()
        {
        }
    }
}
