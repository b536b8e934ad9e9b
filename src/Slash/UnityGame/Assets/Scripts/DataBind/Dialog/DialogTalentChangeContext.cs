/*
 * Lists the talents carried by the talent change data, with one slot context per entry, each built
 * through the selection factory with the hero's data. The close button pops the dialog.
 */
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.Dialog
{
    public class DialogTalentChangeContext : DialogContext<DialogDataTalentChange>
    {
        #region Properties

        private readonly Collection<TalentSlotContext> itemsProperty = new Collection<TalentSlotContext>();

        public Collection<TalentSlotContext> Items
        {
            get { return this.itemsProperty; }
        }

        #endregion Properties
        
        public override void UpdateData(DialogDataTalentChange data)
        {
            // Cleared first so each UpdateData call rebuilds the list from scratch instead of
            // appending to it. Zero talents give an empty Items collection.
            itemsProperty.Clear();
            
            for (var index = 0; index < data.Talents.Count; index++)
            {
                itemsProperty.Add(TalentSlotContext.CreateForTalentSelection(data.heroData, data.Talents[index]));
            }
        }
        
        #region Events

        public void OnCloseButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            DialogManager.Instance.PopTargetedDialog(DialogType.TalentChange);
        }

        #endregion
    }
}
