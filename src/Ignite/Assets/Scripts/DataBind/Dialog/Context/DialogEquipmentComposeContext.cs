/*
 * Runs the first stage of equipment composition. The main item A is fixed from the dialog data,
 * the player picks item B through an item-select dialog, and the required materials and scroll
 * count are listed. OnItemSelected recomputes whether normal and advanced compose are allowed.
 * Both compose buttons confirm first, call EquipmentService with A's and B's IDs, then play
 * DoComposeEffect. A normal compose then shows the result view, while an advanced compose closes
 * this dialog and opens the advanced compose dialog with the returned IDs and candidates.
 */
namespace Ignite.DataBind.Dialog
{
    using Ignite.DataBind.Data;
    using Slash.Unity.DataBind.Core.Data;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class DialogEquipmentComposeContext : DialogContext<DialogDataEquipmentCompose>
    {
        /// <summary>
        /// The main item, loaded in UpdateData; ShowMain, OnSlotSelected and the item picker all
        /// read it.
        /// </summary>
        private EquipmentData equipmentData;
        private PlayerData playerData;

        private readonly Property<bool> isShowMainProperty = new Property<bool>();

        private readonly Property<InventoryItemContext> equipmentAProperty = new Property<InventoryItemContext>();
        private readonly Property<InventoryItemContext> equipmentBProperty = new Property<InventoryItemContext>();

        private readonly Collection<MaterialItemContext> composeMaterials = new Collection<MaterialItemContext>();

        private readonly Property<bool> canComposeProperty = new Property<bool>();

        private readonly Property<MaterialItemContext> advancedTicketProperty = new Property<MaterialItemContext>();

        private readonly Property<bool> canAdvancedComposeProperty = new Property<bool>();

        private readonly Property<ItemBriefContext> resultProperty = new Property<ItemBriefContext>();

        private readonly Property<bool> showComposeEffectProperty = new Property<bool>();

        private readonly Property<bool> showSuccessEffectProperty = new Property<bool>();

        public DialogEquipmentComposeContext()
        {
            this.playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;

            // Both slots exist from construction, so bindings never see a null slot. Only slot B
            // gets a Clicked handler, so only B opens the picker.
            this.EquipmentA = new InventoryItemContext();
            this.EquipmentB = new InventoryItemContext();

            this.EquipmentB.Clicked += this.OnSlotSelected;
        }

        public bool IsShowMain
        {
            get { return this.isShowMainProperty.Value; }
            private set { this.isShowMainProperty.Value = value; }
        }

        public InventoryItemContext EquipmentA
        {
            get { return this.equipmentAProperty.Value; }
            private set { this.equipmentAProperty.Value = value; }
        }

        public InventoryItemContext EquipmentB
        {
            get { return this.equipmentBProperty.Value; }
            private set { this.equipmentBProperty.Value = value; }
        }

        public Collection<MaterialItemContext> ComposeMaterials
        {
            get { return this.composeMaterials; }
        }

        public bool CanCompose
        {
            get { return this.canComposeProperty.Value; }
            private set { this.canComposeProperty.Value = value; }
        }

        public MaterialItemContext AdvancedTicket
        {
            get { return this.advancedTicketProperty.Value; }
            private set { this.advancedTicketProperty.Value = value; }
        }

        public bool CanAdvancedCompose
        {
            get { return this.canAdvancedComposeProperty.Value; }
            private set { this.canAdvancedComposeProperty.Value = value; }
        }

        public ItemBriefContext Result
        {
            get { return this.resultProperty.Value; }
            private set { this.resultProperty.Value = value; }
        }

        public bool ShowComposeEffect
        {
            get { return this.showComposeEffectProperty.Value; }
            private set { this.showComposeEffectProperty.Value = value; }
        }

        public bool ShowSuccessEffect
        {
            get { return this.showSuccessEffectProperty.Value; }
            private set { this.showSuccessEffectProperty.Value = value; }
        }

        public override void UpdateData(DialogDataEquipmentCompose data)
        {
            // Returns early when the inherited IsAreadyBuild flag is set, so a repeat call keeps
            // the current state, including any item already placed in slot B.
            if (IsAreadyBuild)
                return;

            this.equipmentData = playerData.GetEquipmentDataByID(data.ID);

            ShowMain();
        }

        #region STATE_EVENT
        private void ShowMain()
        {
            this.IsShowMain = true;

            this.EquipmentA.UpdateData(new ItemBriefContext(this.equipmentData), false);
            this.EquipmentB.UpdateEmpty();

            this.ComposeMaterials.Clear();

            // Adds one material row per table entry. The owned count passed in is 0, and the
            // needed count is the table value.
            foreach (KeyValuePair<string, int> pair in this.equipmentData.ComposeTableData.NeedMaterials)
            {
                MaterialData material = new MaterialData(pair.Key, 0, -1);
                this.ComposeMaterials.Add(new MaterialItemContext(material, pair.Value));
            }

            // Unlike the material rows, the scroll row uses the player's real scroll count against
            // the table's NeedComposeScroll.
            MaterialData ticket = new MaterialData("compose_scroll", this.playerData.GetMaterialCountByMetadataId("compose_scroll"), -1);

            this.AdvancedTicket = new MaterialItemContext(ticket, this.equipmentData.ComposeTableData.NeedComposeScroll);

            // Both compose options stay off until slot B holds an item, because CanAdvancedCompose
            // is derived from CanCompose.
            this.CanCompose = false;
            this.CanAdvancedCompose = this.CanCompose && this.AdvancedTicket.IsEnough;
        }

        private void ShowResult(ItemBriefContext result)
        {
            this.IsShowMain = false;

            this.Result = result;
        }

        /// <summary>
        /// Disables the scene's EventSystem so no UI input is taken during the 1.5 s compose effect
        /// and the 1 s success effect. endCallback then runs before input is enabled again, so
        /// about 2.5 s pass before the result or the next dialog appears.
        /// </summary>
        private System.Collections.IEnumerator DoComposeEffect(System.Action endCallback)
        {
            EventSystem eventSystem = GameObject.FindObjectOfType<EventSystem>();
            eventSystem.enabled = false;
            this.ShowComposeEffect = true;

            yield return new WaitForSeconds(1.5f);

            this.ShowComposeEffect = false;
            this.ShowSuccessEffect = true;


            /* Successed Effect */
            yield return new WaitForSeconds(1f);

            this.ShowSuccessEffect = false;

            if (endCallback != null)
                endCallback();

            eventSystem.enabled = true;
        }

        /// <summary>
        /// Picks the prompt text by whether the main item's CSV entry is special, and asks
        /// InventoryService for the candidates that fit this main item. The chosen item comes back
        /// through OnItemSelected.
        /// </summary>
        private void OnSlotSelected(InventoryItemContext slot)
        {
            CSVData.EquipmentData data = Singleton.Normal<CSVData>.Instance.GetEquipmentDataById(this.equipmentData.MetadataID);

            string targetEquipmentTextKey = null;

            if (!data.IsSpecial)
            {
                targetEquipmentTextKey = "desc_selec_sub_epuipment_popup";
            }
            else
            {
                targetEquipmentTextKey = "desc_selec_sub_special_epuipment_popup";
            }

            DialogDataItemSelect dialogData = new DialogDataItemSelect(
                LanguageManagerExtension.ToLocalized("title_equipment_compose_popup", string.Empty),
                LanguageManagerExtension.ToLocalized(targetEquipmentTextKey, string.Empty),
                InventoryService.GetComposeTargetEquipments(this.equipmentData),
                this.OnItemSelected);

            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        /// <summary>
        /// Normal compose needs every material row to report IsEnough, and advanced compose also
        /// needs the scroll row to be enough. Example: if all rows are enough but the ticket is
        /// not, CanCompose is true and CanAdvancedCompose is false.
        /// </summary>
        private void OnItemSelected(ItemBriefContext item)
        {
            this.EquipmentB.UpdateData(item, false);
            this.CanCompose = this.ComposeMaterials.All(m => m.IsEnough);
            this.CanAdvancedCompose = this.CanCompose && this.AdvancedTicket.IsEnough;
        }
        #endregion

        #region EVENT
        public void OnCloseButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.EquipmentComposePopUp);
        }

        /// <summary>
        /// Nothing is sent until the player accepts the confirm dialog. The service result is held
        /// until the effect coroutine on the Coroutiner singleton ends, and only then does
        /// ShowResult switch to the result view.
        /// </summary>
        public void OnComposeButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            DialogDataConfirm dialogData = new DialogDataConfirm(
                LanguageManagerExtension.ToLocalized("title_equipment_compose_popup", string.Empty),
                LanguageManagerExtension.ToLocalized("confirm_equipment_compose_popup", string.Empty),
                () =>
                {
                    EquipmentService.Compose(this.EquipmentA.Brief.Id, this.EquipmentB.Brief.Id, 
                        result => 
                        {
                            Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine
                            (
                                this.DoComposeEffect(
                                    () => { this.ShowResult(result); })
                            );
                        });
                }, string.Empty, string.Empty, null);

            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        /// <summary>
        /// The service reply carries the main ID, sub ID and candidate list, which become the data
        /// of the advanced compose dialog. This dialog is popped before the new one is pushed, and
        /// both steps happen only after the effect finishes.
        /// </summary>
        public void OnAdvancedComposeButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            DialogDataConfirm dialogData = new DialogDataConfirm(
                LanguageManagerExtension.ToLocalized("power_compose", string.Empty),
                LanguageManagerExtension.ToLocalized("confirm_use_power_compose_popup", string.Empty),
                () => 
                {
                    EquipmentService.AdvancedCompose(this.EquipmentA.Brief.Id, this.EquipmentB.Brief.Id, 
                        (mainId, subId, equipments) => 
                        {
                            Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine
                            (
                                this.DoComposeEffect(() => 
                                {
                                    Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.EquipmentComposePopUp);

                                    DialogDataEquipmentAdvancedCompose dialog = new DialogDataEquipmentAdvancedCompose(mainId, subId, equipments);

                                    Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
                                })
                            );
                        });
                }, string.Empty, string.Empty, null);

            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        /// <summary>
        /// Used from the result view and only closes the dialog; the compose itself already
        /// happened in the service call.
        /// </summary>
        public void OnSubmitButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.EquipmentComposePopUp);
        }

        /// <summary>
        /// Opens an alert with the localized guide texts and no callback; unlike the other handlers
        /// it plays no button sound.
        /// </summary>
        public void OnGuideButtonClicked()
        {
            string title = LanguageManagerExtension.ToLocalized("equipment_compose_guide_title", string.Empty);
            string desc = LanguageManagerExtension.ToLocalized("equipment_compose_guide_desc", string.Empty);

            DialogData alertData = new DialogDataAlert(title, desc, null);

            Singleton.Normal<DialogManager>.Instance.PushFirst(alertData);
        }
        #endregion
    }
}
