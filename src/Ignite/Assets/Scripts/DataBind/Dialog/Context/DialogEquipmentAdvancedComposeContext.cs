/*
 * Runs the second stage of an advanced compose: the player sees candidate equipment from the
 * dialog data, sees the compose scrolls they own against the number the main item needs, and picks
 * one candidate. UpdateData stores the main and sub IDs and calls ShowMain, which rebuilds the
 * list and resets the selection. OnItemSelected tracks the single highlighted item, apply switches
 * to the confirming view, and submit sends the choice to EquipmentService. Retry and cancel each
 * push a confirm dialog whose callback calls the service with the stored IDs, so UpdateData must
 * run before any button handler.
 */
namespace Ignite.DataBind.Dialog
{
    using Ignite.DataBind.Data;
    using Slash.Unity.DataBind.Core.Data;
    using System.Collections.Generic;

    public class DialogEquipmentAdvancedComposeContext : DialogContext<DialogDataEquipmentAdvancedCompose>
    {
        /// <summary>
        /// Read once in the constructor from the MainGameManager singleton; the scroll count and
        /// the main item lookup on submit both come from it.
        /// </summary>
        private PlayerData playerData;
        /// <summary>
        /// True shows the candidate list view and false shows the applying view set by
        /// ShowApplying; ShowMain and the cancel button set it back to true.
        /// </summary>
        private readonly Property<bool> isShowMainProperty = new Property<bool>();

        private readonly Collection<EquipmentItemContext> equipments = new Collection<EquipmentItemContext>();

        private readonly Property<MaterialItemContext> advancedTicketProperty = new Property<MaterialItemContext>();

        private readonly Property<EquipmentItemContext> selectedEquipmentProperty = new Property<EquipmentItemContext>();

        private readonly Property<bool> canApplyProperty = new Property<bool>();

        /// <summary>
        /// Both are copied from the dialog data in UpdateData. mainId drives the scroll cost,
        /// retry, submit and cancel, while subId is only passed to the apply and cancel service
        /// calls.
        /// </summary>
        private int mainId;
        private int subId;

        public DialogEquipmentAdvancedComposeContext()
        {
            this.playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;
        }

        public bool IsShowMain
        {
            get { return this.isShowMainProperty.Value; }
            private set { this.isShowMainProperty.Value = value; }
        }

        public Collection<EquipmentItemContext> Equipments
        {
            get { return this.equipments; }
        }

        public MaterialItemContext AdvancedTicket
        {
            get { return this.advancedTicketProperty.Value; }
            private set { this.advancedTicketProperty.Value = value; }
        }

        public EquipmentItemContext SelectedEquipment
        {
            get { return this.selectedEquipmentProperty.Value; }
            private set { this.selectedEquipmentProperty.Value = value; }
        }

        public bool CanApply
        {
            get { return this.canApplyProperty.Value; }
            private set { this.canApplyProperty.Value = value; }
        }

        public override void UpdateData(DialogDataEquipmentAdvancedCompose data)
        {
            this.mainId = data.MainID;
            this.subId = data.SubID;
            ShowMain(data.Equipments);
        }

        /// <summary>
        /// Called from UpdateData and used as the retry callback, so a retried roll replaces the
        /// list in place. The bound collection is cleared first so items from an earlier roll do
        /// not remain, then each new item gets OnItemSelected on its Clicked event.
        /// </summary>
        private void ShowMain(IEnumerable<EquipmentItemContext> equipments)
        {
            this.IsShowMain = true;
            this.Equipments.Clear();

            foreach (EquipmentItemContext each in equipments)
            {
                this.Equipments.Add(each);
                each.Clicked += this.OnItemSelected;
            }

            // The owned count comes from the player's materials and the needed count from the
            // service. For example, 3 scrolls owned against 2 needed are both carried into the
            // ticket context for display.
            MaterialData data = new MaterialData("compose_scroll", this.playerData.GetMaterialCountByMetadataId("compose_scroll"), -1);
            int needCount = EquipmentService.GetNeedComposeScrollAmount(mainId);
            this.AdvancedTicket = new MaterialItemContext(data, needCount);

            // Selection and CanApply are reset on every show, so a fresh list never starts with
            // apply enabled from an earlier pick.
            this.SelectedEquipment = null;

            this.CanApply = false;

            // Called after the list and the view flag have changed so the dialog layouts match the
            // new content.
            Singleton.Normal<DialogManager>.Instance.RebuildAllLayout(null);
        }

        /// <summary>
        /// Keeps at most one item highlighted: the previous pick is unmarked before the new one is
        /// stored and marked.
        /// </summary>
        private void OnItemSelected(EquipmentItemContext context)
        {
            if (this.SelectedEquipment != null)
            {
                this.SelectedEquipment.IsSelected = false;
            }

            this.SelectedEquipment = context;
            this.SelectedEquipment.IsSelected = true;
            this.CanApply = this.SelectedEquipment != null;
        }

        private void ShowApplying()
        {
            this.IsShowMain = false;

            Singleton.Normal<DialogManager>.Instance.RebuildAllLayout(null);
        }

        /// <summary>
        /// The scroll cost is formatted into the localized message before the confirm dialog is
        /// pushed. The retry service call runs only when the player accepts, and its result list
        /// goes straight into ShowMain.
        /// </summary>
        public void OnRetryButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            int needCount = EquipmentService.GetNeedComposeScrollAmount(mainId);

            DialogDataConfirm dialogData = new DialogDataConfirm(
                LanguageManagerExtension.ToLocalized("artifact_refresh", string.Empty),
                string.Format(LanguageManagerExtension.ToLocalized("confirm_change_list_power_compose", string.Empty), needCount),
                () => 
                {
                    EquipmentService.RetryAdvancedCompose(mainId, this.ShowMain);
                }, string.Empty, string.Empty, null);

            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        /// <summary>
        /// Only switches to the applying view; nothing is sent to the service until submit.
        /// </summary>
        public void OnApplyButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            this.ShowApplying();
        }

        /// <summary>
        /// Removes the main item's enchant materials from the local inventory, then sends the main
        /// ID, sub ID and the selected item's ID. This dialog is popped only in the service's
        /// completion callback. SelectedEquipment is dereferenced here, so a pick must exist by
        /// this point.
        /// </summary>
        public void OnSubmitButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            EquipmentData mainData = playerData.GetEquipmentDataByID(mainId);
            IEnumerable<ItemBriefContext> appilyMaterial = EquipmentService.GetEnchantMaterials(mainData.ComposeTableData);
            InventoryService.RemoveItems(appilyMaterial);

            EquipmentService.ApplyAdvancedCompose(mainId, subId, this.SelectedEquipment.ItemBrief.Id, () => 
            {
                Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.EquipmentAdvancedComposePopUp);
            });
        }

        public void OnCancelButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            this.IsShowMain = true;
        }

        /// <summary>
        /// The accept callback calls the cancel service, and once it replies both the confirm
        /// dialog and this dialog are popped. The decline callback pops only the confirm dialog,
        /// which leaves this dialog open.
        /// </summary>
        public void OnCancleAdvancedCompose()
        {
            UISoundController.Play(UISoundType.Button);

            DialogData texts = new DialogDataConfirm(LanguageManagerExtension.ToLocalized("cancel_advance_compose_title", string.Empty),
                                                     LanguageManagerExtension.ToLocalized("cancel_advance_compose_desc", string.Empty),
                new System.Action(() =>
                {
                    EquipmentService.CancelAdvancedCompose(mainId, subId, () =>
                    {
                        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.Confirm);
                        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.EquipmentAdvancedComposePopUp);
                    });
                })
                , LanguageManagerExtension.ToLocalized("confirm", string.Empty)
                , LanguageManagerExtension.ToLocalized("cancel", string.Empty)
                , () =>
                {
                    Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.Confirm);
                });

            Singleton.Normal<DialogManager>.Instance.PushFirst(texts);
        }
    }
}
