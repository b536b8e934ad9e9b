/*
 * Fills the bindable properties of the equipment option dialog from a
 * DialogDataEquipmentShowOption. UpdateData builds an item context for the equipment and a
 * localized option count range from its table data. It then builds the option list: first the
 * options the item already has, then the options of its table option group whose ability type none
 * of the owned options share. Finally it sizes the option grid from the length of that list.
 * CloseButtonCallback plays a button sound and pops this dialog type.
 */
using System;
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;
using Ignite.DataBind.Data;

namespace Ignite.DataBind.Dialog
{
    using System.Collections.Generic;
    using System.Linq;

    public class DialogEquipmentShowOptionContext : DialogContext<DialogDataEquipmentShowOption>
    {
        private EquipmentData equipmentData;
        private readonly Property<EquipmentItemContext> equipmentProperty = new Property<EquipmentItemContext>();
 
        private readonly Property<string> optionCountProperty = new Property<string>();

        private readonly Collection<EquipmentOptionContext> options = new Collection<EquipmentOptionContext>();

        private readonly Property<Vector2> optionGridSizeProperty = new Property<Vector2>();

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

        public Collection<EquipmentOptionContext> Options
        {
            get
            {
                return options;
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

        public override void UpdateData(DialogDataEquipmentShowOption data)
        {
            this.equipmentData = data.EquipmentData;
            this.Equipment = new EquipmentItemContext(this.equipmentData, EquipmentItemContext.StatsPrintType.None);

            var format = LanguageManagerExtension.ToLocalized("equipment_option_count_format", "Option Count : {0} ~ {1}");
            this.OptionCount = string.Format(format, this.equipmentData.tableData.AdditionalOptionCountMin, this.equipmentData.tableData.AdditionalOptionCountMax);
            // Cleared before refilling, so calling UpdateData again for another item does not
            // append to the previous list.
            this.Options.Clear();

            var id = this.equipmentData.ID;

            foreach (var option in this.equipmentData.AdditionalOptions)
            {
                var optionContext = new EquipmentOptionContext(id, option.MetadataID);
                this.Options.Add(optionContext);
            }

            // Distinct ability types among the owned options, used below to leave out group
            // options of a type the item already has.
            List<AbilityEnums.ABILITY> existTypes = new List<AbilityEnums.ABILITY>();

            foreach (var option in this.equipmentData.AdditionalOptions)
            {
                if (existTypes.Contains(option.Type))
                    continue;

                existTypes.Add(option.Type);
            }

            var groupOptions = Singleton.Normal<CSVData>.Instance.GetEquipmentOptionByGroupName(this.equipmentData.tableData.AdditionalOptionName);
            groupOptions = groupOptions.Where(option => !existTypes.Contains(option.Value.Type)).ToList();

            foreach (var option in groupOptions)
            {
                // Group options are built from their key alone, unlike owned options, which pass
                // the equipment ID and the option's metadata ID.
                var optionContext = new EquipmentOptionContext(option.Key);
                this.Options.Add(optionContext);
            }

            // Width is fixed at 590, and the height works out to 54 per option minus 1; for
            // example, 3 options give 12 - 1 + 150 = 161.
            this.OptionGridSize = new Vector2(590f, 4 * Options.Count - 1 + 50 * options.Count);
        }

        public void CloseButtonCallback()
        {
            UISoundController.Play(UISoundType.Button);
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.EquipmentShowOption);
        }
    }
}
