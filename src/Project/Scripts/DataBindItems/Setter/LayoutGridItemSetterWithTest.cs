using UnityEngine;
using UnityEngine.UI;
using Slash.Unity.DataBind.Foundation.Setters;
using Slash.Unity.DataBind.Core.Data;

namespace Slash.Unity.DataBind.UI.Unity.Setters
{
    /// <summary>
    /// Items setter which clones a given prefab object to all items (as child of given target object).
    /// </summary>
    public class LayoutGridItemSetterWithTest : GameObjectItemsSetter<LayoutGroup>
    {
    }
}
