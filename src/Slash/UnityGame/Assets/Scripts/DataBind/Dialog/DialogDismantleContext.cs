/*
 * Drives the dismantle dialog in two views: the main view lists the kinds of reward the chosen
 * items would give, and the result view lists what a finished dismantle returned. UpdateData
 * stores the items and the success callback, then opens the main view. The dismantle button passes
 * the stored items to ItemService with OnDismantleSucceed as its callback, which switches to the
 * result view and then calls the stored callback. Rewards is one shared collection that each view
 * clears and refills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.Dialog
{
    public class DialogDismantleContext : DialogContext<DialogDataDismantle>
    {
        #region Properties

        /// <summary>
        /// True while the preview of reward kinds is shown, and false once a dismantle result has
        /// arrived.
        /// </summary>
        private readonly Property<bool> isShowMainProperty = new Property<bool>();

        public bool IsShowMain
        {
            get { return this.isShowMainProperty.Value; }
            private set { this.isShowMainProperty.Value = value; }
        }

        private readonly Collection<ItemBriefContext> rewards = new Collection<ItemBriefContext>();

        public Collection<ItemBriefContext> Rewards
        {
            get { return this.rewards; }
        }
		
        private readonly Property<bool> hasRewardsProperty = new Property<bool>();

        public bool HasRewards
        {
            get { return this.hasRewardsProperty.Value; }
            private set { this.hasRewardsProperty.Value = value; }
        }

        #endregion Properties

        private IEnumerable<ItemBriefContext> targetItems;
        private Action onSucceed;

        public override void UpdateData(DialogDataDismantle data)
        {
            targetItems = data.Items;
            onSucceed = data.OnSucceed;

            ShowMain();
        }

        private void ShowMain()
        {
            IsShowMain = true;

            // Cleared first so that reopening the main view never mixes preview entries with an
            // earlier result list.
            Rewards.Clear();

            var rewardContexts = ItemService.GetKindsOfDismantleReward(targetItems);

            foreach (var rewardContext in rewardContexts)
            {
                Rewards.Add(rewardContext);
            }
        }
		
        private void OnDismantleSucceed(IEnumerable<ItemBriefContext> items)
        {
            IsShowMain = false;

            // An empty result, or one in which every count is zero, leaves HasRewards false and
            // Rewards empty.
            HasRewards = items.Any(i => i.Count > 0);
            
            Rewards.Clear();

            if (HasRewards)
            {
                foreach (var item in items)
                {
                    Rewards.Add(item);
                }
            }

            // A null callback, which the material info dialog passes, is skipped.
            if (onSucceed != null) onSucceed();
        }
        
        #region Events
        
        public void OnDismantleButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            ItemService.Dismantle(targetItems, OnDismantleSucceed);
        }

        public void OnCancelButtonClicked()
        {
            UISoundController.Play(UISoundType.Button);

            DialogManager.Instance.PopTargetedDialog(DialogType.DismantlePopUp);
        }
        
        #endregion
    }
}
