using System;
using System.Collections.Generic;
using System.Linq;
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;

/// <summary>
/// Helpers shared by the data-bound contexts: the tab toggles and the item grids of the dialogs.
/// </summary>
public static class ContextUtility
{
	/// <summary>
	/// Sets a toggle's property (a tab bound to a toggle); only when its value changes, the callback of the new value runs.
	/// </summary>
	public static void OnToggleValueChanged(Property<bool> property, bool value, Action onChangedToTrue = null, Action onChangedToFalse = null)
	{
		if (property.Value == value)
			return;

		property.Value = value;

		if (value)
		{
			if (onChangedToTrue != null)
				onChangedToTrue();
		}
		else if (onChangedToFalse != null)
		{
			onChangedToFalse();
		}
	}

	/// <summary>
	/// Fills a grid of cols × rows slots with the items in their order; more rows are added when the items don't fit,
	/// and the slots past the items are empty. A slot created here is handed to onCreate first (to hook its Clicked).
	/// Every slot is left unselected.
	/// </summary>
	public static void UpdateCustomInventory(Collection<InventoryItemContext> slots, IEnumerable<ItemBriefContext> items, Action<InventoryItemContext> onCreate, int cols, int rows)
	{
		List<ItemBriefContext> briefs = items == null ? new List<ItemBriefContext>() : items.Where(item => item != null).ToList();

		int columnCount = Math.Max(1, cols);
		int slotCount = Math.Max(columnCount * Math.Max(0, rows), (briefs.Count + columnCount - 1) / columnCount * columnCount);

		while (slots.Count < slotCount)
		{
			InventoryItemContext slot = new InventoryItemContext();
			if (onCreate != null)
				onCreate(slot);
			slots.Add(slot);
		}

		while (slots.Count > slotCount)
		{
			slots.RemoveAt(slots.Count - 1);
		}

		for (int i = 0; i < slots.Count; ++i)
		{
			InventoryItemContext slot = slots[i];
			slot.IsSelected = false;

			if (i < briefs.Count)
				slot.UpdateData(briefs[i], false);
			else
				slot.UpdateEmpty();
		}
	}
}
