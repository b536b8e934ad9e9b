/*
 * Exposes one equipment item to data-bound UI: a brief, the full name, stat texts and an expand
 * toggle for the additional stats. The constructor either fills everything from the data or clears
 * it to an empty slot. The stat texts and the toggle state are filled only when the context was
 * built with StatsPrintType.Info. Clicks go out through the Clicked event. Toggling the additional
 * stats flips the arrow text and asks the dialog manager to rebuild all layouts.
 */
using Slash.Unity.DataBind.Core.Data;
using System;

namespace Ignite.DataBind.Data
{
	public class EquipmentItemContext : Context
	{
		public enum StatsPrintType
		{
			None,
			Info
		}

		#region Properties
		/// <summary>
		/// Set once in the constructor; it decides whether UpdateData fills the stat strings and
		/// the toggle state.
		/// </summary>
		private StatsPrintType statPrintType;
		private readonly Property<ItemBriefContext> itemBriefProperty = new Property<ItemBriefContext>();
		private readonly Property<bool> hasBriefProperty = new Property<bool>();
		private readonly Property<string> fullNameProperty = new Property<string>();
		private readonly Property<string> statsProperty = new Property<string>();
		private readonly Property<bool> hasAdditionalStatProperty = new Property<bool>();
		private readonly Property<string> additionalStatProperty = new Property<string>();
		private readonly Property<string> additionalCountProperty = new Property<string>();
		private readonly Property<bool> isSelectedProperty = new Property<bool>();
		private readonly Property<bool> showAdditionalStatsProperty = new Property<bool>();
		private readonly Property<string> additionalButtonTextProperty = new Property<string>();

		public ItemBriefContext ItemBrief
		{
			get { return this.itemBriefProperty.Value; }
			private set { this.itemBriefProperty.Value = value; }
		}

		public bool HasBrief
		{
			get { return this.hasBriefProperty.Value; }
			private set { this.hasBriefProperty.Value = value; }
		}

		public string FullName
		{
			get { return this.fullNameProperty.Value; }
			private set { this.fullNameProperty.Value = value; }
		}

		public string Stats
		{
			get { return this.statsProperty.Value; }
			private set { this.statsProperty.Value = value; }
		}

		public bool HasAdditionalStat
		{
			get { return this.hasAdditionalStatProperty.Value; }
			private set { this.hasAdditionalStatProperty.Value = value; }
		}

		public string AdditionalStat
		{
			get { return this.additionalStatProperty.Value; }
			private set { this.additionalStatProperty.Value = value; }
		}
		
		public string AdditionalCount
		{
			get { return this.additionalCountProperty.Value; }
			private set { this.additionalCountProperty.Value = value; }
		}

		public bool IsSelected
		{
			get { return this.isSelectedProperty.Value; }
			set { this.isSelectedProperty.Value = value; }
		}

		public bool ShowAdditionalStats
		{
			get { return this.showAdditionalStatsProperty.Value; }
			private set { this.showAdditionalStatsProperty.Value = value; }
		}

		public string AdditionalButtonText
		{
			get { return this.additionalButtonTextProperty.Value; }
			private set { this.additionalButtonTextProperty.Value = value; }
		}
		#endregion

		public event Action<EquipmentItemContext> Clicked;

		/// <summary>
		/// Null data gives an empty slot through UpdateEmpty instead of a brief; a later UpdateData
		/// call can still fill it.
		/// </summary>
		public EquipmentItemContext( EquipmentData data, StatsPrintType type = StatsPrintType.None )
		{
			statPrintType = type;
			if( data != null )
				UpdateData( data );
			else
				UpdateEmpty();
		}

		public void UpdateData( EquipmentData data )
		{
			MainGameManager mainManager = Singleton.MonoBehaviour<MainGameManager>.Instance ;
			
			ItemBrief = new ItemBriefContext( data );
			HasBrief = true ;

			FullName = StringFormatter.GetEquipmentFullName( data );
			// True only when the additional option array exists and has at least one entry; both
			// null and empty give false.
			HasAdditionalStat = ( data.AdditionalOptions != null && data.AdditionalOptions.Length > 0 ) ? true : false ;

			// With None, Stats, AdditionalStat, ShowAdditionalStats and AdditionalButtonText are
			// left as they were before this call.
			if( statPrintType == StatsPrintType.Info )
			{
				Stats = StringFormatter.GetEquipmentBasicStats( data, "\n" );
				AdditionalStat = StringFormatter.GetEquipmentAdditionalStats( data, "\n" );
				// Each refresh collapses the additional stats, then sets the arrow text to match
				// the collapsed state.
				ShowAdditionalStats = false;
				UpdateAdditionalButtonText();
			}
		}

		/// <summary>
		/// Clears the visible fields; ShowAdditionalStats, AdditionalButtonText and IsSelected keep
		/// their current values.
		/// </summary>
		public void UpdateEmpty()
		{
			HasBrief = false ;
			ItemBrief = null ;
			FullName = String.Empty ;
			HasAdditionalStat = false ;
			Stats = String.Empty ;
			AdditionalStat = String.Empty ;
		}

		private void UpdateAdditionalButtonText()
		{
			// Up arrow while the extra stats are shown, down arrow while they are hidden.
			AdditionalButtonText = ( ShowAdditionalStats ) ? "▲" : "▼" ;
		}

		public void OnClicked()
		{
			// Raises Clicked with this context only when a handler is attached.
			if( Clicked != null )
			{
				Clicked( this );
			}
		}

		public void OnShowAdditionalButtonClicked()
		{
			ShowAdditionalStats = !ShowAdditionalStats ;
			UpdateAdditionalButtonText();
			// The rebuild runs after the flag and the arrow text change, so the new layout uses
			// the expanded or collapsed content.
			Singleton.Normal<DialogManager>.Instance.RebuildAllLayout();
		}
	}
}
