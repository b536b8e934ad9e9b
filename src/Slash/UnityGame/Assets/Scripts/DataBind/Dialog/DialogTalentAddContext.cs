/*
 * Lists the talents offered for adding to a hero, with one slot context per target enchant talent,
 * each built through the add-flow factory with the hero's data. The close button pops the dialog.
 */
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.Dialog
{
    public class DialogTalentAddContext : DialogContext<DialogDataTalentAdd>
    {
        #region Properties

        private readonly Collection<TalentSlotContext> itemsProperty = new Collection<TalentSlotContext>();

        public Collection<TalentSlotContext> Items
        {
            get { return this.itemsProperty; }
        }

        #endregion Properties
        
        public override void UpdateData(DialogDataTalentAdd data)
        {
            // Cleared first so a repeated UpdateData replaces the slots instead of appending to
            // the old list. An empty talent list leaves Items empty.
            itemsProperty.Clear();

            for (var index = 0; index < data.TargetEnchantTalents.Count; index++)
            {
                itemsProperty.Add(TalentSlotContext.CreateForTalentAdd(data.HeroData, data.TargetEnchantTalents[index]));
            }
        }

        #region Events

        public void OnCloseButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            DialogManager.Instance.PopTargetedDialog(DialogType.TalentAdd);
        }

        #endregion
    }
}
