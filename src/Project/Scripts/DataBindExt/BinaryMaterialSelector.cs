using UnityEngine;

namespace DataBindExt
{
    /// <summary>
    /// Binary material selector, has one material when a given boolean value is true, has the false material otherwise.
    /// </summary>
    [AddComponentMenu("Data Bind/Foundation/Extensions/[DB] Binary Material Selector")]
    public class BinaryMaterialSelector : BinaryDataSelectorBase<Material>
    {
    }
}
