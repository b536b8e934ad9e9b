using UnityEngine;

namespace DataBindExt
{
    /// <summary>
    /// Binary sprite selector, has one sprite when a given boolean value is true, has the false sprite otherwise.
    /// </summary>
    [AddComponentMenu("Data Bind/Foundation/Extensions/[DB] Binary Sprite Selector")]
    public class BinarySpriteSelector : BinaryDataSelectorBase<Sprite>
    {
    }
}
