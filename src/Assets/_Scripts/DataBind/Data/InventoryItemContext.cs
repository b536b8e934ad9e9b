/*
 * Represents one inventory slot for data-bound UI in one of three states: empty, locked or holding
 * an item brief, each set by its own Update method. Each state method sets the brief, lock, gray
 * and has-brief values together, so switching states leaves no flag from the old state behind;
 * IsSelected is not touched by any of them. Empty and locked slots use the rank-one frame sprite,
 * while a filled slot takes its frame from the brief. Clicks go out through the Clicked event.
 */
using Slash.Unity.DataBind.Core.Data;
using System;
using UnityEngine;

namespace Ignite.DataBind.Data
{
	public class InventoryItemContext : Context
	{
		private readonly Property<ItemBriefContext> briefProperty = new Property<ItemBriefContext>();
		private readonly Property<Sprite> frameProperty = new Property<Sprite>();
		private readonly Property<bool> hasBriefProperty = new Property<bool>();
		private readonly Property<bool> isLockedProperty = new Property<bool>();
		private readonly Property<bool> isSelectedProperty = new Property<bool>();
		private readonly Property<bool> isGrayProperty = new Property<bool>();
		
		public ItemBriefContext Brief
		{
			get { return this.briefProperty.Value; }
			private set { this.briefProperty.Value = value; }
		}
		
		public Sprite Frame
		{
			get { return this.frameProperty.Value; }
			private set { this.frameProperty.Value = value; }
		}
		
		public bool HasBrief
		{
			get { return this.hasBriefProperty.Value; }
			private set { this.hasBriefProperty.Value = value; }
		}
		
		public bool IsLocked
		{
			get { return this.isLockedProperty.Value; }
			private set { this.isLockedProperty.Value = value; }
		}
		
		public bool IsSelected
		{
			get { return this.isSelectedProperty.Value; }
			set { this.isSelectedProperty.Value = value; }
		}
		
		public bool IsGray
		{
			get { return this.isGrayProperty.Value; }
			set { this.isGrayProperty.Value = value; }
		}
		
		public event Action<InventoryItemContext> Clicked;

		/// <summary>
		/// The slot shows only default values until one of the Update methods is called.
		/// </summary>
		public InventoryItemContext()
		{
		}

		public void UpdateEmpty()
		{
			Brief = null;
			IsLocked = false ;
			HasBrief = false ;
			IsGray = false ;
			Frame = Singleton.Normal<ResourceManager>.Instance.LoadSprite( "item_rank/item_rank1" );
		}

		public void UpdateLocked()
		{
			Brief = null;
			IsLocked = true ;
			HasBrief = false ;
			IsGray = false ;
			Frame = Singleton.Normal<ResourceManager>.Instance.LoadSprite( "item_rank/item_rank1" );
		}

		public void UpdateData( ItemBriefContext context, bool isGray )
		{
			Brief = context ;
			HasBrief = true ;
			IsLocked = false ;
			IsGray = isGray ;
			// context must not be null, because its Frame is read here.
			Frame = context.Frame ;
		}

		public void OnClicked()
		{
			// Raises Clicked with this slot only when a handler is attached.
			if( Clicked != null )
			{
				Clicked( this );
			}
		}
	}
}
