/*
 * Presents one additional option of an equipment item to data-bound UI: its text, min-max range,
 * lock state, one change marker and a tint color. The main constructor looks up the owned
 * equipment and its matching option, fills the texts and the lock flag, and then picks the marker,
 * because a locked option shows no marker. The second constructor describes an option type from
 * its metadata id alone, without equipment, and tints it gray. A click in Lock mode asks the
 * equipment service to toggle the lock and passes along the caller's callback.
 */
using Slash.Unity.DataBind.Core.Data;
using System.Linq;
using UnityEngine;
using System;

namespace Ignite.DataBind.Data
{
	public class EquipmentOptionContext : Context
	{
		public enum ShowType
		{
			None,
			New,
			Up,
			Down,
			NotChange
		}

		public enum InteractType
		{
			None,
			Lock
		}
		
		#region Property
		private int equipmentId;
		private int optionMetaDataId;
		
		/// <summary>
		/// Only the equipment constructor sets these two fields; the metadata-only constructor
		/// leaves them null, so UpdateData and a Lock click rely on the first constructor.
		/// </summary>
		private EquipmentData equipmentData;
		private AdditionalOptionData optionData;
		
		private Action successCallback;
		
		private Property<string> optionProperty = new Property<string>();
		private Property<string> minMaxProperty = new Property<string>();
		private Property<bool> isLockProperty = new Property<bool>();
		private Property<bool> isUpProperty = new Property<bool>();
		private Property<bool> isDownProperty = new Property<bool>();
		private Property<bool> isNewProperty = new Property<bool>();
		private Property<bool> isNotChangeProperty = new Property<bool>();
		private Property<InteractType> optionInteractTypeProperty = new Property<InteractType>();
		private readonly Property< Color > colorProperty = new Property< Color >();
		
		public string Option
		{
			get { return this.optionProperty.Value; }
			private set { this.optionProperty.Value = value; }
		}
		
		public string MinMax
		{
			get { return this.minMaxProperty.Value; }
			private set { this.minMaxProperty.Value = value; }
		}
		
		public bool IsLock
		{
			get { return this.isLockProperty.Value; }
			private set { this.isLockProperty.Value = value; }
		}
		
		public bool IsUp
		{
			get { return this.isUpProperty.Value; }
			private set { this.isUpProperty.Value = value; }
		}

		public bool IsDown
		{
			get { return this.isDownProperty.Value; }
			private set { this.isDownProperty.Value = value; }
		}

		public bool IsNew
		{
			get { return this.isNewProperty.Value; }
			private set { this.isNewProperty.Value = value; }
		}

		public bool IsNotChange
		{
			get { return this.isNotChangeProperty.Value; }
			private set { this.isNotChangeProperty.Value = value; }
		}

		public InteractType OptionInteractType
		{
			get { return this.optionInteractTypeProperty.Value; }
			private set { this.optionInteractTypeProperty.Value = value; }
		}

		public Color Color
		{
			get { return this.colorProperty.Value; }
			private set { this.colorProperty.Value = value; }
		}
		#endregion

		public EquipmentOptionContext( int equipmentId, int optionMetaDataId, Action successCallback = null, ShowType showType = ShowType.None, InteractType type = InteractType.None )
		{
			this.equipmentId = equipmentId;
			this.optionMetaDataId = optionMetaDataId;
			this.equipmentData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetEquipmentDataByID( equipmentId );
			// First throws when no option on the equipment has this metadata id, so the id must
			// belong to that equipment.
			this.optionData = equipmentData.AdditionalOptions.Where( data => data.MetadataID == optionMetaDataId ).First();
			// Must run before RefreshShowType, because the IsLock value it sets decides whether
			// any marker is shown.
			UpdateData();
			
			RefreshShowType( showType );
			OptionInteractType = type;
			this.successCallback = successCallback;
			Color = new Color( 1f, 1f, 1f, 1f );
		}

		public EquipmentOptionContext(int optionMetaDataId)
		{
			this.optionMetaDataId = optionMetaDataId;
			
			CSVData.AdditionalOptionData data = Singleton.Normal<CSVData>.Instance.GetEquipmentOptionType(optionMetaDataId);
			// Builds a localization key from the option type name in lower case, so a type named X
			// gives desc_x.
			string key = "desc_" + data.Type.ToString().ToLower();
			Option = key.ToLocalized();
			MinMax = StringFormatter.GetEquipmentAdditionalMinMax( data );

			IsLock = false;
			// The gray tint sets this type-only entry apart from an owned option, which is opaque
			// white.
			Color = new Color(0.75f, 0.75f, 0.75f, 1f);
		}

		/// <summary>
		/// Clears all four marker flags, then sets at most one; a locked option or ShowType.None
		/// leaves all four false.
		/// </summary>
		private void RefreshShowType( ShowType showType )
		{
			IsUp = false;
			IsDown = false;
			IsNew = false;
			IsNotChange = false;
			if( IsLock )
			{
			}
			else if( showType == ShowType.Up )
			{
				IsUp = true;
			}
			else if( showType == ShowType.Down )
			{
				IsDown = true;
			}
			else if( showType == ShowType.New )
			{
				IsNew = true;
			}
			else if( showType == ShowType.NotChange )
			{
				IsNotChange = true;
			}
		}
		
		/// <summary>
		/// Re-reads the option text from the equipment data and the range from the option table;
		/// IsLock comes from the optionData object found once in the constructor.
		/// </summary>
		public void UpdateData()
		{
			CSVData.AdditionalOptionData data = Singleton.Normal<CSVData>.Instance.GetEquipmentOptionType(optionMetaDataId);
			Option = StringFormatter.GetEquipmentAdditionalStat( equipmentData, optionMetaDataId );
			MinMax = StringFormatter.GetEquipmentAdditionalMinMax( data );
			IsLock = optionData.IsLock;
		}

		public void OnClickListItem()
		{
			// The tab sound plays on every click, including clicks that take no action.
			UISoundController.Play( UISoundType.Tab );
			if( OptionInteractType == InteractType.None )
			{
				return;
			}
		
			if( OptionInteractType == InteractType.Lock )
			{
				// Passes the callback given at construction, which defaults to null.
				EquipmentService.ChangeOptionLock( equipmentData, optionData, successCallback );
			}
		}
	}
}
