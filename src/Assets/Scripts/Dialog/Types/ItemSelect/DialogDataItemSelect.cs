/*
 * Carries the title, description, candidate items and selection callback for the item-select
 * dialog. Items keeps the caller's sequence reference, so a lazy query is evaluated again each
 * time it is enumerated.
 */
using System.Collections.Generic;
using Ignite.DataBind.Data;
using System;

public class DialogDataItemSelect : DialogData
{
    public string Title { get; private set; }
    public string Desc { get; private set; }
    public Action<ItemBriefContext> OnSelected { get; private set; }

    public IEnumerable<ItemBriefContext> Items { get; private set; }

    public DialogDataItemSelect(string title, string desc, IEnumerable<ItemBriefContext> items, Action<ItemBriefContext> onSelected)
        : base(DialogType.ItemSelect)
    {
        Title = title;
        Desc = desc;
        Items = items;
        OnSelected = onSelected;
    }
}
