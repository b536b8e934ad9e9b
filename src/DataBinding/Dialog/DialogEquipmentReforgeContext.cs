/*
 * Drives an equipment reforge dialog through data-bound properties. UpdateData stores the dialog
 * data and, unless the dialog is already built, RefreshDialog fills the item, cost, affordability,
 * option-count text, option list and grid size from the equipment. Reforging first asks for
 * confirmation in a cost dialog. On success, CompareOptionList reloads the equipment from player
 * data and tags each option Up, Down, NotChange, New or None against the pastOptions snapshot.
 * Both refresh paths end by copying the current options into pastOptions and resizing the grid, so
 * each reforge is compared with the list shown just before it.
 */
using System;
using System.Linq;
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Ignite.DataBind.Dialog
{
    public class DialogEquipmentReforgeContext : DialogContext<DialogDataEquipmentReforge>
    {
        private DialogDataEquipmentReforge data;
        private EquipmentData equipmentData;
        /// <summary>
        /// Snapshot of the options last displayed. While it is null, CompareOptionList tags every
        /// option None rather than New, because there is nothing to compare against.
        /// </summary>
        private AdditionalOptionData[] pastOptions = null;

        #region Property

        /// <summary>
        /// Backing properties for data binding. The public wrappers below expose them with private
        /// setters, so only this context writes the values.
        /// </summary>
        private readonly Property<EquipmentItemContext>		                            equipmentProperty       = new Property<EquipmentItemContext>();
        private readonly Collection<EquipmentOptionContext>                             options                 = new Collection<EquipmentOptionContext>();
        private readonly Property<string>			                                    optionCountProperty     = new Property<string>();
        private readonly Property<int>			                                        costProperty            = new Property<int>();
        private readonly Property<bool>				                                    canShowOptionProperty   = new Property<bool>();
        private readonly Property<bool>				                                    canReforgeProperty      = new Property<bool>();
        private readonly Property<bool>                                                 isEmptyOptionProperty   = new Property<bool>();
        private readonly Property<Vector2>					                            optionGridSizeProperty  = new Property<Vector2>();

        public EquipmentItemContext Equipment
        {
            get 
            {
                return equipmentProperty.Value;
            }
            private set 
            {
                equipmentProperty.Value = value;
            }
        }

        public Collection<EquipmentOptionContext> Options
        {
            get 
            {
                return options;
            }
        }

        public string OptionCount
        {
            get 
            {
                return optionCountProperty.Value;
            }
            private set 
            {
                optionCountProperty.Value = value;
            }
        }

        public int Cost
        {
            get 
            {
                return costProperty.Value;
            }
            private set 
            {
                costProperty.Value = value;
            }
        }

        public bool CanShowOption
        {
            get 
            {
                return canShowOptionProperty.Value;
            }
            private set 
            {
                canShowOptionProperty.Value = value;
            }
        }

        public bool CanReforge
        {
            get 
            {
                return canReforgeProperty.Value;
            }
            private set 
            {
                canReforgeProperty.Value = value;
            }
        }

        public bool IsEmptyOption
        {
            get 
            {
                return isEmptyOptionProperty.Value;
            }
            private set 
            {
                isEmptyOptionProperty.Value = value;
            }
        }

        public Vector2 OptionGridSize
        {
            get 
            {
                return optionGridSizeProperty.Value;
            }
            private set 
            {
                optionGridSizeProperty.Value = value;
            }
        }

        #endregion


        public override void UpdateData(DialogDataEquipmentReforge data)
        {
            this.data = data;

            // Once built, only the data reference is replaced and the displayed values stay as
            // they are until RefreshDialog runs again, for example through the callback handed to
            // each option context.
            if (this.IsAreadyBuild == true)
                return;

            RefreshDialog();
        }

        private void RefreshDialog()
        {
            if(this.equipmentData == null || this.equipmentData.ID != this.data.Equipment.ID)
            {
                this.pastOptions = null;
            }
            this.equipmentData = data.Equipment;
            Equipment = new EquipmentItemContext(this.data.Equipment, EquipmentItemContext.StatsPrintType.None);

            Cost = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("equipment_reforge_cost");
            // Affordable when the player's gems are at least the cost: a cost of 50 with exactly
            // 50 gems gives true.
            CanReforge = Cost <= Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem;
            // An item whose table allows at most 0 options can never be reforged, whatever the gem
            // count.
            CanReforge = CanReforge && this.data.Equipment.tableData.AdditionalOptionCountMax > 0;
            // The option panel is hidden for items that cannot carry options and for grade 1
            // items.
            CanShowOption = this.data.Equipment.tableData.AdditionalOptionCountMax > 0
                         && this.data.Equipment.tableData.Grade != 1;

			// The format takes the minimum count as {0} and the maximum as {1}, so min 1 and max 3
			// show the range 1 ~ 3.
			var descFormat = "equipment_option_count_format".ToLocalized("옵션 개수 : {0} ~ {1}");
			OptionCount = string.Format(descFormat, this.data.Equipment.tableData.AdditionalOptionCountMin, this.data.Equipment.tableData.AdditionalOptionCountMax);

            Options.Clear();

			var id = this.data.Equipment.ID;
			// A null option array is treated as empty. Every option built here is tagged None
			// because a plain refresh shows no change markers.
			foreach (var opt in this.data.Equipment.AdditionalOptions ?? new AdditionalOptionData[0])
            {
                var context = new EquipmentOptionContext(id, opt.MetadataID, this.RefreshDialog, EquipmentOptionContext.ShowType.None, EquipmentOptionContext.InteractType.Lock );
                Options.Add(context);
            }

			// A new array becomes the baseline for the next comparison; it is a separate array,
			// but its elements are the same option objects.
			if (this.data.Equipment.AdditionalOptions != null)
			{
				this.pastOptions = new AdditionalOptionData[this.data.Equipment.AdditionalOptions.Length];
				for(int i = 0; i < this.pastOptions.Length; i ++)
				{
					this.pastOptions[i] = this.data.Equipment.AdditionalOptions[i];
				}
			}
			else
			{
				this.pastOptions = null;
			}

			this.RefreshGridSize();
        }


		private void RefreshGridSize()
		{
            // An empty list still gets one 50-unit row of height so the empty-state placeholder
            // has room.
            this.IsEmptyOption = 0 == Options.Count;
            if (this.IsEmptyOption == true)
            {
                OptionGridSize = new Vector2(590f, 50f);
            }
            else
            {
                // Height is 50 per row plus a 4-unit gap between rows: 3 options give 4*3 - 1 +
                // 150 = 161.
                OptionGridSize = new Vector2(590f, (4 * Options.Count) - 1 + (50f * this.options.Count));
            }
		}

        /// <summary>
        /// Reads the equipment again from player data by the stored ID instead of using the dialog
        /// data, so it sees the values the reforge service produced.
        /// </summary>
        private void CompareOptionList()
        {
            //refresh
            EquipmentData data = MainGameManager.Instance.PlayerData.GetEquipmentDataByID(this.equipmentData.ID);
            Options.Clear();
            int id = this.equipmentData.ID;
            foreach (var opt in data.AdditionalOptions ?? new AdditionalOptionData[0])
            {
                EquipmentOptionContext context = null;
                AdditionalOptionData pre = null;
                AdditionalOptionData tmp = opt;
                //이전 Option을 찾아줌..
                if (this.pastOptions != null)
                {
                    // Options are matched by MetadataID, and the first match in the snapshot wins.
                    foreach(var past in this.pastOptions)
                    {
                        if(past.MetadataID == tmp.MetadataID)
                        {
                            pre = past;
                            break;
                        }
                    }
                }
                if (pre != null)
                {
                    // Values are compared per matched option: a past value of 10 and a new value
                    // of 12 gives Up, while 12 then 10 gives Down.
                    if (pre.Value < tmp.Value)
                    {
                         context = new EquipmentOptionContext(id
                        , opt.MetadataID
                        , this.RefreshDialog
                        , EquipmentOptionContext.ShowType.Up
                        , EquipmentOptionContext.InteractType.Lock
                        );
                    }
                    else if (pre.Value > tmp.Value)
                    {
                        context = new EquipmentOptionContext(id
                        , opt.MetadataID
                        , this.RefreshDialog
                        , EquipmentOptionContext.ShowType.Down
                        , EquipmentOptionContext.InteractType.Lock
                        );
                    }
                    else if (pre.Value == tmp.Value)
                    {
                        context = new EquipmentOptionContext(id
                        , opt.MetadataID
                        , this.RefreshDialog
                        , EquipmentOptionContext.ShowType.NotChange
                        , EquipmentOptionContext.InteractType.Lock
                        );
                    }
                }
                else
                {
                    // With no match, the option counts as New only if a snapshot exists. Without
                    // one there is no baseline, so it gets None.
                    if (this.pastOptions == null)
                    {
                         context = new EquipmentOptionContext(id
                        , opt.MetadataID
                        , this.RefreshDialog
                        , EquipmentOptionContext.ShowType.None
                        , EquipmentOptionContext.InteractType.Lock
                        );
                    }
                    else
                    {
                         context = new EquipmentOptionContext(id
                        , opt.MetadataID
                        , this.RefreshDialog
                        , EquipmentOptionContext.ShowType.New
                        , EquipmentOptionContext.InteractType.Lock
                        );                        
                    }
                }

                // Returning here leaves the list partly filled and skips the snapshot and
                // grid-size updates below.
                if (context == null)
                {
                    Debug.LogError("Error - DialogEquipmentReforgeContext.UpdateData");
                    return;
                }
                Options.Add(context);
            }
			// The result just shown becomes the baseline, so the next reforge is marked relative
			// to this one rather than to the first state.
			if (data.AdditionalOptions != null)
			{
				this.pastOptions = new AdditionalOptionData[data.AdditionalOptions.Length];
				for(int i = 0; i < this.pastOptions.Length; i ++)
				{
					this.pastOptions[i] = data.AdditionalOptions[i];
				}
			}
			else
			{
				this.pastOptions = null;
			}
            RefreshGridSize();
        }
        /// <summary>
        /// The cost is read again here only to show in the confirmation dialog.
        /// EquipmentService.Reforge runs only when that dialog invokes confirmAction.
        /// </summary>
        public void ReforgeButtonCallback()
        {
            var gemCost = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("equipment_reforge_cost");
            var confirmAction = new Action(() 
            => {
                EquipmentService.Reforge(
                     equipmentData
                    , () => {
                        // On success, the completion alert is pushed first, then the option list
                        // is rebuilt with change markers.
                        var data = new DialogDataAlert("equipment_reforge".ToLocalized(), "equipment_reforge_complete_desc".ToLocalized(), null);
                        DialogManager.Instance.PushFirst(data);
                        CompareOptionList();
                    }
                );
            });

            var costData = new DialogDataConfirmCost("equipment_reforge".ToLocalized(), "equipment_reforge_popup_desc".ToLocalized(), COST_TYPE.GEM , gemCost, confirmAction);
            DialogManager.Instance.PushFirst(costData);
        }
        /// <summary>
        /// Opens the option listing for the equipment stored by the last RefreshDialog, identified
        /// by its ID.
        /// </summary>
        public void ShowOptionsCallback()
        {
            var data = new DialogDataEquipmentShowOption(this.equipmentData.ID);
            DialogManager.Instance.PushFirst(data);
        }
        /// <summary>
        /// Closes this dialog by its type rather than by instance.
        /// </summary>
        public void CloseButtonCallback()
        {
            DialogManager.Instance.PopTargetedDialog(DialogType.EquipmentReforge);
        }
    }
}
