/*
 * Extension method that orders inventory item briefs by grade or by enchant, with fixed
 * tie-breakers, and returns any other sort type unchanged.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Ignite.DataBind.Data;

#endregion

public static class InventoryUtility
{
    public static IEnumerable<ItemBriefContext> SortAtInventory(this IEnumerable<ItemBriefContext> items, SortType type)
    {
        // Ties go to the other key descending, then weapons, accessories, consumables and
        // materials ahead of other types (true sorts first when descending), then Order ascending.
        // Two grade-5 items with enchant 3 thus put a weapon before a material.
        if (type == SortType.InventoryGradeDec)
            return items.OrderByDescending(i => i.Grade).ThenByDescending(i => i.Enchant).ThenByDescending(i => i.Type == ItemBriefType.Weapon).ThenByDescending(i => i.Type == ItemBriefType.Accessory).ThenByDescending(i => i.Type == ItemBriefType.Consumable).ThenByDescending(i => i.Type == ItemBriefType.Material).ThenBy(i => i.Order);
        if (type == SortType.InventoryGradeAsc)
            return items.OrderBy(i => i.Grade).ThenByDescending(i => i.Enchant).ThenByDescending(i => i.Type == ItemBriefType.Weapon).ThenByDescending(i => i.Type == ItemBriefType.Accessory).ThenByDescending(i => i.Type == ItemBriefType.Consumable).ThenByDescending(i => i.Type == ItemBriefType.Material).ThenBy(i => i.Order);
        if (type == SortType.InventoryEnchantDec)
            return items.OrderByDescending(i => i.Enchant).ThenByDescending(i => i.Grade).ThenByDescending(i => i.Type == ItemBriefType.Weapon).ThenByDescending(i => i.Type == ItemBriefType.Accessory).ThenByDescending(i => i.Type == ItemBriefType.Consumable).ThenByDescending(i => i.Type == ItemBriefType.Material).ThenBy(i => i.Order);

        // Sort types other than these three return the input in its original order.
        return items;
    }
}
