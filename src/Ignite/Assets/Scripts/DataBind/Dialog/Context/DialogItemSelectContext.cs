/*
 * Shows a titled grid of items and lets the player highlight one. On submit it closes itself and
 * hands that item's brief to the callback from the dialog data. DialogEquipmentComposeContext uses
 * it to choose the second compose item, receiving the pick in its OnItemSelected.
 */
namespace Ignite.DataBind.Dialog
{
    using Ignite.DataBind.Data;
    using Slash.Unity.DataBind.Core.Data;
    using System;

    public class DialogItemSelectContext : DialogContext<DialogDataItemSelect>
    {
        /// <summary>
        /// Public, and replaced from the dialog data on each UpdateData; it may be null, which
        /// submit checks.
        /// </summary>
        public Action<ItemBriefContext> OnSelected;

        private readonly Property<string> titleProperty = new Property<string>();

        private readonly Property<string> descProperty = new Property<string>();

        private readonly Collection<InventoryItemContext> items = new Collection<InventoryItemContext>();

        private readonly Property<InventoryItemContext> selectedItemProperty = new Property<InventoryItemContext>();

        public string Title
        {
            get { return this.titleProperty.Value; }
            private set { this.titleProperty.Value = value; }
        }

        public string Desc
        {
            get { return this.descProperty.Value; }
            private set { this.descProperty.Value = value; }
        }

        public Collection<InventoryItemContext> Items
        {
            get { return this.items; }
        }

        public InventoryItemContext SelectedItem
        {
            get { return this.selectedItemProperty.Value; }
            private set  { this.selectedItemProperty.Value = value; }
        }

        public override void UpdateData(DialogDataItemSelect data)
        {
            this.Title = data.Title;
            this.Desc = data.Desc;
            this.OnSelected = data.OnSelected;
            // Cleared on every update so a reused dialog cannot submit an item from an earlier
            // list.
            this.SelectedItem = null;

            ContextUtility.UpdateCustomInventory(Items, data.Items, s => 
            {
                s.Clicked += this.OnItemClicked;
            }, 5, 4);
        }

        /// <summary>
        /// Keeps a single highlight: the previous item is unmarked before the clicked one is stored
        /// and marked.
        /// </summary>
        private void OnItemClicked(InventoryItemContext context)
        {
            if (this.SelectedItem != null)
            {
                this.SelectedItem.IsSelected = false;
            }

            this.SelectedItem = context;
            this.SelectedItem.IsSelected = true;
        }

        public void OnSubmitButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ItemSelect);

            // The dialog closes either way. The callback runs only when one is set, an item is
            // highlighted and that slot holds a brief.
            if (this.OnSelected != null && SelectedItem != null && SelectedItem.HasBrief)
            {
                this.OnSelected(SelectedItem.Brief);
            }
        }

        public void OnCancelButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ItemSelect);
        }
    }
}
