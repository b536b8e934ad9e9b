/*
 * Lets the player swap one equipped item of a character for another item they own. UpdateData
 * records the character, the result callback and whether the current item is a weapon. It then
 * builds the current and selected slot contexts and fills the inventory grid with suitable items
 * sorted by grade. Clicking a grid slot loads that item into the selected slot. The change button
 * sends the IDs to EquipmentService; on reply the equipped item becomes the current one, and the
 * refreshed character is handed to the callback.
 */
namespace Ignite.DataBind.Dialog
{
    using Ignite.DataBind.Data;
    using Slash.Unity.DataBind.Core.Data;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System;

    public class DialogEquipmentChangeContext : DialogContext<DialogDataChangeEquipment>
    {
        private PlayerData playerData;

        private readonly Property<EquipmentItemContext> currentEquipmentProperty = new Property<EquipmentItemContext>();

        private readonly Property<EquipmentItemContext> selectedEquipmentProperty = new Property<EquipmentItemContext>();

        private readonly Collection<InventoryItemContext> equipments = new Collection<InventoryItemContext>();

        /// <summary>
        /// Comes from the dialog data and may be null; the change reply checks for null before
        /// invoking it.
        /// </summary>
        private System.Action<HirableHeroData> onChangeButtonClicked;

        private int selectedCharacterId;

        /// <summary>
        /// Set once in UpdateData from the current item's table type and passed unchanged to
        /// EquipmentService.Change.
        /// </summary>
        private bool isWeapon;

        /// <summary>
        /// The grid slot clicked last. It is kept so its highlight can be cleared on the next click
        /// and so the change reply can look up the item that was equipped.
        /// </summary>
        private InventoryItemContext selectedInvenSlot;

        public DialogEquipmentChangeContext()
        {
            this.playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;
        }

        public EquipmentItemContext CurrentEquipment
        {
            get { return this.currentEquipmentProperty.Value; }
            private set { this.currentEquipmentProperty.Value = value; }
        }

        public EquipmentItemContext SelectedEquipment
        {
            get { return this.selectedEquipmentProperty.Value; }
            private set { this.selectedEquipmentProperty.Value = value; }
        }

        public Collection<InventoryItemContext> Equipments
        {
            get { return this.equipments; }
        }

        public override void UpdateData(DialogDataChangeEquipment data)
        {
            this.selectedCharacterId = data.SelectedCharacterID;
            this.onChangeButtonClicked = data.ChangeResultCallBack;
            this.isWeapon = data.CurrentEquipment.tableData.Type == CSVData.EquipmentData.EquipmentType.WEAPON;

            // Passing null builds an empty selected slot, which OnChangeButtonClicked detects
            // through HasBrief and ignores.
            this.UpdateData(data.CurrentEquipment, null);
        }

        /// <summary>
        /// CurrentEquipment must be set before UpdateEquipments, because GetEquipments reads its ID
        /// to decide which items are suitable.
        /// </summary>
        private void UpdateData(EquipmentData current, EquipmentData selected)
        {
            this.CurrentEquipment = new EquipmentItemContext(current, EquipmentItemContext.StatsPrintType.Info);
            this.SelectedEquipment = new EquipmentItemContext(selected, EquipmentItemContext.StatsPrintType.Info);

            this.UpdateEquipments();
        }

        #region Setting_Item_Info
        /// <summary>
        /// Rebuilds the grid from GetEquipments sorted by descending grade and hooks OnItemClicked
        /// on every slot the utility creates; the two trailing numbers are passed through
        /// unchanged.
        /// </summary>
        public void UpdateEquipments()
        {
            ContextUtility.UpdateCustomInventory(this.Equipments, 
                InventoryUtility.SortAtInventory(this.GetEquipments(), SortType.InventoryGradeDec), s => 
            {
                s.Clicked += this.OnItemClicked;
            }, 6, 4);
        }

        /// <summary>
        /// An iterator, so the suitability filter only runs when the sort enumerates it. It filters
        /// all owned equipment by the current item's type and the character's class and category,
        /// and it yields nothing when the filter returns null.
        /// </summary>
        private IEnumerable<ItemBriefContext> GetEquipments()
        {
            List<EquipmentData> temp = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetAllEquipment();
            HirableHeroData hChar = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(selectedCharacterId);
            CharacterTableData data = Singleton.Normal<CharacterManager>.Instance.GetTableData(hChar.TableId);
            EquipmentData currentEquipmentData = this.playerData.GetEquipmentDataByID(this.CurrentEquipment.ItemBrief.Id);
            EquipmentData[] realData = EquipmentData.GetEquipmentSuitablity(currentEquipmentData.tableData.Type, data.Profile.Class, data.CharacterCategory, temp.ToArray());

            if (realData != null)
            {
                foreach (EquipmentData equipment in realData)
                    yield return new ItemBriefContext(equipment);
            }
        }

        private void OnItemClicked(InventoryItemContext context)
        {
            if (this.selectedInvenSlot != null)
                this.selectedInvenSlot.IsSelected = false;

            this.selectedInvenSlot = context;
            this.selectedInvenSlot.IsSelected = true;

            // The selected slot context is updated in place rather than replaced, so bindings on
            // SelectedEquipment keep the same object.
            EquipmentData selected = this.playerData.GetEquipmentDataByID(this.selectedInvenSlot.Brief.Id);
            this.SelectedEquipment.UpdateData(selected);
            Singleton.Normal<DialogManager>.Instance.RebuildAllLayout(null);
        }
        #endregion

        public void OnChangeButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            // 선택한 장비 데이터가 없을 시 리턴
            if (!this.SelectedEquipment.HasBrief)
                return;

            // In the reply, the item from the last clicked slot becomes the current item and the
            // selection is cleared. The grid is then rebuilt against the new current item, so its
            // suitability and contents follow the swap.
            EquipmentService.Change(this.selectedCharacterId, this.SelectedEquipment.ItemBrief.Id, isWeapon, () =>
            {
                EquipmentData selected = this.playerData.GetEquipmentDataByID(this.selectedInvenSlot.Brief.Id);
                this.UpdateData(selected, null);

                if (this.onChangeButtonClicked != null) 
                    this.onChangeButtonClicked(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(selectedCharacterId));
            });
        }

        public void OnCloseButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ChangeEquipment);
        }
    }
}
