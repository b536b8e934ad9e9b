/*
 * Shows one material from the player's data and offers a way to dismantle it. UpdateData rebuilds
 * the material context from the id and count in the dialog data. The dismantle button closes this
 * popup and opens the dismantle dialog for that single item.
 */
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.Dialog
{
    public class DialogMaterialInfoContext : DialogContext<DialogDataMaterialInfo>
    {
        #region Properties

        private readonly Property<MaterialItemContext> materialProperty = new Property<MaterialItemContext>();

        public MaterialItemContext Material
        {
            get { return this.materialProperty.Value; }
            private set { this.materialProperty.Value = value; }
        }

        #endregion Properties

        public override void UpdateData(DialogDataMaterialInfo data)
        {
            var metadataMaterial = MainGameManager.Instance.PlayerData.GetMaterialDataById(data.Id);
            // The metadata id comes from the player's stored record, but the count comes from the
            // dialog data, not from that record.
            var material = new MaterialData(metadataMaterial.MetadataID, data.Count, data.Id);
            
            Material = new MaterialItemContext(material);
        }
        
        #region Events

        public void OnCloseButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            DialogManager.Instance.PopTargetedDialog(DialogType.MaterialInfoPopUp);
        }
        
        public void OnDismantleButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);
            
            DialogManager.Instance.PopTargetedDialog(DialogType.MaterialInfoPopUp);
            // The null success callback is caught by the dismantle dialog's null check, so nothing
            // runs after a dismantle started here.
            var dialogData = new DialogDataDismantle(new[] { Material.ItemBrief },null);

            DialogManager.Instance.PushFirst(dialogData);
        }
        
        #endregion
    }
}
