/*
 * Fills a read-only dialog that shows the weapon and the accessory a hero is wearing. UpdateData
 * builds one info-style item context per slot straight from the data it receives, without looking
 * anything up in player data. It then sets each visible label from a localization key. Both the
 * confirm and close handlers just pop this dialog, so the dialog has no state to save or undo.
 */
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Ignite.DataBind.Dialog
{
    public class DialogEquipmentOfHeroContext : DialogContext<DialogDataEquipmentsOfHero>
    {
        #region Property

        private readonly Property<EquipmentItemContext>		                            weaponProperty      	= new Property<EquipmentItemContext>();
        private readonly Property<EquipmentItemContext>		                            accessoryProperty       = new Property<EquipmentItemContext>();
        private readonly Property<string>			                                    dialogTitleProperty     = new Property<string>();
        private readonly Property<string>			                                    weaponTitleProperty     = new Property<string>();
        private readonly Property<string>			                                    accessoryTitleProperty  = new Property<string>();
        private readonly Property<string>			                                    weaponAdditionalOptionTitleProperty     = new Property<string>();
        private readonly Property<string>			                                    accessoryAdditionalOptionTitleProperty  = new Property<string>();
        private readonly Property<string>					                            confirmTextProperty     = new Property<string>();

        public EquipmentItemContext Weapon
        {
            get 
            {
                return weaponProperty.Value;
            }
            private set 
            {
                weaponProperty.Value = value;
            }
        }

        public EquipmentItemContext Accessory
        {
            get 
            {
                return accessoryProperty.Value;
            }
            private set 
            {
                accessoryProperty.Value = value;
            }
        }

        public string DialogTitle
        {
            get 
            {
                return dialogTitleProperty.Value;
            }
            private set 
            {
                dialogTitleProperty.Value = value;
            }
        }

        public string WeaponTitle
        {
            get 
            {
                return weaponTitleProperty.Value;
            }
            private set 
            {
                weaponTitleProperty.Value = value;
            }
        }

        public string AccessoryTitle
        {
            get 
            {
                return accessoryTitleProperty.Value;
            }
            private set 
            {
                accessoryTitleProperty.Value = value;
            }
        }

        public string WeaponAdditionalOptionTitle
        {
            get 
            {
                return weaponAdditionalOptionTitleProperty.Value;
            }
            private set 
            {
                weaponAdditionalOptionTitleProperty.Value = value;
            }
        }

        public string AccessoryAdditionalOptionTitle
        {
            get 
            {
                return accessoryAdditionalOptionTitleProperty.Value;
            }
            private set 
            {
                accessoryAdditionalOptionTitleProperty.Value = value;
            }
        }

        public string ConfirmText
        {
            get 
            {
                return confirmTextProperty.Value;
            }
            private set 
            {
                confirmTextProperty.Value = value;
            }
        }

        #endregion


        public override void UpdateData(DialogDataEquipmentsOfHero data)
        {
            // Both slots use the Info print type, the same detail level as the single-item info
            // popup. The weapon and accessory data come from the caller, so a null slot in the
            // data reaches the item context unchanged.
            Weapon = new EquipmentItemContext(data.weaponData, EquipmentItemContext.StatsPrintType.Info);
            Accessory = new EquipmentItemContext(data.accessoryData, EquipmentItemContext.StatsPrintType.Info);
            // Every label is set again on each UpdateData call rather than once, so reopening the
            // dialog rewrites all of them.
            DialogTitle = "wearable_equipment".ToLocalized(); 
            WeaponTitle = "str_weapon".ToLocalized(); 
            AccessoryTitle = "str_accessory".ToLocalized(); 
            // Both option titles use the same shared key, so the weapon and accessory sections
            // always show identical headings.
            WeaponAdditionalOptionTitle = ConstantValue.additionalOptionTitle.ToLocalized();
            AccessoryAdditionalOptionTitle = ConstantValue.additionalOptionTitle.ToLocalized(); 
            ConfirmText = "confirm".ToLocalized(); 
        }


        /// <summary>
        /// Confirm and close do exactly the same thing. Unlike the other equipment dialogs here,
        /// neither plays a button sound before closing.
        /// </summary>
        public void ConfirmButtonCallback()
        {
            DialogManager.Instance.PopTargetedDialog(DialogType.EquipmentsOfHero);
        }

        public void ClsoeButtonCallback()
        {
            DialogManager.Instance.PopTargetedDialog(DialogType.EquipmentsOfHero);
        }
    }
}
