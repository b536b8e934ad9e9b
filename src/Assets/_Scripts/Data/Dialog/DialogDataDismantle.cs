/*
 * Data for the dismantle popup: the items to dismantle, and an action to run once dismantling
 * succeeds.
 */
using System;
using System.Collections.Generic;
using Ignite.DataBind.Data;

public class DialogDataDismantle : DialogData
{
    public IEnumerable<ItemBriefContext> Items { get; private set; }
    public Action OnSucceed { get; private set; }

    public DialogDataDismantle(IEnumerable<ItemBriefContext> items, Action onSucceed) : base(DialogType.DismantlePopUp)
    {
        Items = items;
        OnSucceed = onSucceed;
    }
}
