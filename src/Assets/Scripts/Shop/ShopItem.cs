/*
 * Shop entry that pairs an id and a table row with a feature tag. Sorting a list of ShopItem
 * orders the entries by ascending TableData.Priority, and equal priorities compare as 0.
 */
using System;
using UnityEngine;
using static CSVData;

public class ShopItem : IComparable<ShopItem>
{
    public enum FEATURE_TYPE
    {
        NONE,
        HOT,
        BEST,
        MOST,
    }


    public int Id;
    public ShopItemData TableData;
    public FEATURE_TYPE FeatureType;

    public ShopItem(int id, ShopItemData tableData, FEATURE_TYPE featureType)
    {
        this.Id = id;
        this.TableData = tableData;
        this.FeatureType = featureType;
    }

    /// <summary>
    /// Explicit implementation, so CompareTo is reachable only through IComparable&lt;ShopItem&gt;,
    /// which is how List.Sort calls it.
    /// </summary>
    int IComparable<ShopItem>.CompareTo(ShopItem b)
    {
        if (this.TableData.Priority > b.TableData.Priority)
        {
            return 1;
        }
        else if (this.TableData.Priority < b.TableData.Priority)
        {
            return -1;
        }
        return 0;
    }
}
