using UnityEngine;

namespace DataBindExt
{
    /// <summary>
    /// Binary color selector, has one color when a given boolean value is true, has the false color otherwise.
    /// </summary>
    [AddComponentMenu("Data Bind/Foundation/Extensions/[DB] Binary Color Selector")]
    public class BinaryColorSelector : BinaryDataSelectorBase<Color>
    {
    }
}
