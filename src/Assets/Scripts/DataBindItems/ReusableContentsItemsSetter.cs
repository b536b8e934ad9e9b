/*
 * Mirrors a bound item collection into a ReusableContents target. Each item's Context is added or
 * removed, a reset clears them all, and UpdateItems is called after the base change handling.
 */
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Utils;
using Slash.Unity.DataBind.Foundation.Setters;
using UnityEngine;

public class ReusableContentsItemsSetter : ItemsSetter<ReusableContents>
{
    protected override void ClearItems()
    {
        this.Target.ClearContext();
    }

    protected override void RemoveItem(object itemContext)
    {
        Context context = itemContext as Context;
        // Items that are not Context objects are skipped, both here and in CreateItem.
        if (context != null)
        {
            this.Target.RemoveContext(context);
        }
    }

    protected override void OnItemsChanged()
    {
        base.OnItemsChanged();
        Target.UpdateItems();
    }

    protected override void CreateItem(object itemContext, int itemIndex)
    {
        Context context = itemContext as Context;
        if (context != null)
        {
            this.Target.AddContext(context);
        }
    }
}
