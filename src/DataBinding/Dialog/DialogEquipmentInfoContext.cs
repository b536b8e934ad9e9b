/*
 * Backs the equipment info popup. UpdateData looks the item up by ID, builds its stat context and
 * decides whether enchant and compose are offered. Each action button closes this popup first and
 * then pushes the matching dialog for the same item ID, so the info popup does not stay open
 * underneath. Compose and dismantle refuse equipped items and show an alert instead; enchant and
 * reforge skip that check.
 */
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.Dialog
{
    public class DialogEquipmentInfoContext : DialogContext<DialogDataEquipmentInfo>
    {
        #region Property

        private readonly Property<EquipmentItemContext>		equipmentProperty       = new Property<EquipmentItemContext>();
        private readonly Property<bool>				        canEnchantProperty      = new Property<bool>();
        private readonly Property<bool>				        canComposeProperty      = new Property<bool>();
        private readonly Property<string>                   titleTextProperty       = new Property<string>();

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

        public bool CanEnchant
        {
            get 
            {
                return canEnchantProperty.Value;
            }
            private set 
            {
                canEnchantProperty.Value = value;
            }
        }

        public bool CanCompose
        {
            get 
            {
                return canComposeProperty.Value;
            }
            private set 
            {
                canComposeProperty.Value = value;
            }
        }

        public string TitleText
        {
            get
            {
                return titleTextProperty.Value;
            }
            private set
            {
                titleTextProperty.Value = value;
            }
        }

        #endregion

        public override void UpdateData(DialogDataEquipmentInfo data)
        {
			var equipmentData = MainGameManager.Instance.PlayerData.GetEquipmentDataByID(data.Id);

            // The Info print type selects the detailed stat display, unlike the None type the
            // enchant and reforge dialogs use.
            this.Equipment = new EquipmentItemContext(equipmentData, EquipmentItemContext.StatsPrintType.Info);
            this.CanEnchant = EquipmentService.CanEnchant(equipmentData);
            this.CanCompose = EquipmentService.CanCompose(equipmentData);
            // Every item that is not a weapon gets the accessory title.
            this.TitleText = (equipmentData.tableData.Type == EquipmentType.Weapon) ? LanguageManagerExtension.ToLocalized("str_weapon") : LanguageManagerExtension.ToLocalized("str_accessory");
        }

        public void OnCloseButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);
            DialogManager.Instance.PopTargetedDialog(DialogType.EquipmentInfoPopUp);
        }

        public void OnEnchantButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            DialogManager.Instance.PopTargetedDialog(DialogType.EquipmentInfoPopUp);
            // The new dialog is keyed by the same item ID the info context was built from.
            var data = new DialogDataEquipmentEnchant(this.Equipment.ItemBrief.Id);
            DialogManager.Instance.PushFirst(data);
        }

        public void OnComposeButtonClicked()
        {
            // The check runs before the button sound, so pressing compose on an equipped item
            // plays no click and leaves this popup open behind the alert.
            if (this.CheckEquipping())
            {
                return;
            }

            UISoundController.Play(UISoundType.Button);

            DialogManager.Instance.PopTargetedDialog(DialogType.EquipmentInfoPopUp);
            var data = new DialogDataEquipmentCompose(this.Equipment.ItemBrief.Id);
            DialogManager.Instance.PushFirst(data);
        }

        public void OnDismantleButtonClicked()
        {
            if (this.CheckEquipping())
            {
                return;
            }

            UISoundController.Play(UISoundType.Button);

            DialogManager.Instance.PopTargetedDialog(DialogType.EquipmentInfoPopUp);
            // Dismantle takes an array of items; this popup always passes exactly one.
            var data = new DialogDataDismantle(new ItemBriefContext[] { this.Equipment.ItemBrief }, null);
            DialogManager.Instance.PushFirst(data);
        }

        /// <remarks>
        ///  EquipmentInfo에서 동작하며 장착하지 않은 장비이므로 체크 없이 Reforge 다이얼로그 호출
        /// </remarks>
        public void OnReforgeButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);
            DialogManager.Instance.PopTargetedDialog(DialogType.EquipmentInfoPopUp);
            var data = new DialogDataEquipmentReforge(this.Equipment.ItemBrief.Id);
            DialogManager.Instance.PushFirst(data);
        }

        /// <remarks>
        /// True 가 리턴되면 장착중인 장비이기 때문에 스킵해줘야함
        /// </remarks>
        private bool CheckEquipping()
        {
            // When the item is equipped, an alert with an empty title is pushed and true is
            // returned so the caller stops there.
            if (EquipmentService.CheckEquipping(this.Equipment.ItemBrief.Id) == true)
            {
                var data = new DialogDataAlert(string.Empty, LanguageManagerExtension.ToLocalized("alram_wearing_equipment"), null);
                DialogManager.Instance.PushFirst(data);
                return true;
			}

			return false;
		}
	}
}
