/*
 * Backs the consumable item info popup. UpdateData builds the item shown from the player's stored
 * consumable and the dialog's count. The three button handlers close the popup, consume the item
 * through ItemService, or hand the item to the dismantle dialog.
 */
namespace Ignite.DataBind.Dialog
{
    using System.Linq;
    using Data;
    using Singleton;
    using Slash.Unity.DataBind.Core.Data;
    using Data = Slash.Unity.DataBind.Core.Data;

    public class DialogConsumableInfoContext : DialogContext<DialogDataConsumableInfo>
    {
        private readonly Property<ConsumableItemContext> consumableProperty = new Property<ConsumableItemContext>();

        /// <summary>
        /// Current Item.
        /// </summary>
        public ConsumableItemContext Consumable
        {
            get { return this.consumableProperty.Value; }
            private set { this.consumableProperty.Value = value; }
        }

        public override void UpdateData(DialogDataConsumableInfo data)
        {
            var consumable = MainGameManager.Instance.PlayerData.GetConsumableDataById(data.Id);
            // The stored item supplies only the metadata id. The count shown comes from the dialog
            // data, not from the inventory entry.
            var newData = new ConsumableData(consumable.MetadataID, data.Count, data.Id);
            this.Consumable = new ConsumableItemContext(newData);
        }

        public void OnCloseButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ConsumableInfoPopUp);
        }

        public void OnConsumeButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);
            // This handler does not close the popup; closing is left to OnConsumeSucceed.
            ItemService.Consume(this.Consumable.ItemBrief.Id, this.OnConsumeSucceed);
        }

        public void OnDismantleButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);
            // The popup is popped before the dismantle dialog is pushed, and the dismantle dialog
            // receives a one-element array holding this item.
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ConsumableInfoPopUp);
            var dialogData = new DialogDataDismantle(new ItemBriefContext[] { this.Consumable.ItemBrief }, null);
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        private void OnConsumeSucceed(RewardStruct[] reward)
        {
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ConsumableInfoPopUp);
            
            // An empty reward array closes the popup without showing anything. Otherwise the
            // rewards go to a reward dialog titled by the str_consumable_result key.
            if (reward.Length > 0)
            {
                var dialogData = new DialogDataReward("str_consumable_result", reward,0);
                Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
            }
        }
    }
}
