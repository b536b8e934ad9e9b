/*
 * Wraps a consumable's data as a bindable context whose only value, ItemBrief, is rebuilt from
 * that data at construction and on each UpdateData call.
 */
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.Data
{
	/**
	 * @class	ConsumableItemContext
	 */
	public class ConsumableItemContext : Context
	{
		private readonly Property<ItemBriefContext> itemBriefProperty = new Property<ItemBriefContext>();

		public ConsumableItemContext( ConsumableData consumableData )
		{
			this.UpdateData( consumableData );
		}
		
		public ItemBriefContext ItemBrief
		{
			get { return this.itemBriefProperty.Value; }
			private set { this.itemBriefProperty.Value = value; }
		}

		public void UpdateData( ConsumableData consumableData )
		{
			// Replaces the brief with a new object built from the given data instead of changing
			// the old one.
			ItemBrief = new ItemBriefContext( consumableData );
		}
	}
}
