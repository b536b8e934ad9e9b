/*
 * Backs an inventory tab that shows the player's items in a fixed grid of slot contexts and
 * filters them by category. The slots are created once in the constructor. UpdateCollection
 * refills them from a sorted brief list whenever the inventory changes, a category toggle fires,
 * or the sort type changes. Clicks on slots open extension, info or dismantle flows, depending on
 * the slot state and the current mode. The dismantle, sort and select-all flags are plain bound
 * booleans that the event handlers switch on and off. Selection state lives on each slot context.
 */
namespace Ignite.DataBind.HUD
{
    using System.Collections.Generic;
    using System.Linq;

    using Ignite.DataBind.Data;

    using Slash.Unity.DataBind.Core.Data;

    using UnityEngine;
    using UnityEngine.UI;

    public class InventorySubTabContext : Context
    {
        /// <summary>
        /// Captured once in the constructor; every later rebuild reads equipment, consumables,
        /// materials and the usable slot count from this same object.
        /// </summary>
        private PlayerData playerData;

        /// <summary>
        /// Passed to InventoryUtility.SortAtInventory on every rebuild. Until OnSortButtonClicked
        /// sets it, it holds the enum's default value.
        /// </summary>
        private SortType sortType;

        /// <summary>
        /// Fixed-size pool of slot contexts that are reused on each rebuild instead of recreated,
        /// so the click handlers wired in CreateCollection stay attached.
        /// </summary>
        private Collection<InventoryItemContext> items = new Collection<InventoryItemContext>();

        #region is~ Properties

        /// <summary>
        /// Bound flags for the view. The four category toggles route their setters through
        /// ContextUtility.OnToggleValueChanged with a selection handler. The other flags assign
        /// their value directly.
        /// </summary>
        private readonly Property<bool> isNewProperty = new Property<bool>();

        private readonly Property<bool> isAllProperty = new Property<bool>();

        private readonly Property<bool> isWeaponProperty = new Property<bool>();

        private readonly Property<bool> isNewWeaponProperty = new Property<bool>();

        private readonly Property<bool> isAccessoryProperty = new Property<bool>();

        private readonly Property<bool> isNewAccessoryProperty = new Property<bool>();

        private readonly Property<bool> isETCProperty = new Property<bool>();

        private readonly Property<bool> isNewETCProperty = new Property<bool>();

        private readonly Property<bool> isDismantleModeProperty = new Property<bool>();

        private readonly Property<bool> isSortModeProperty = new Property<bool>();

        private readonly Property<bool> isSelectAllModeProperty = new Property<bool>();

        private readonly Property<bool> isMaxGrade6Property = new Property<bool>();

        #endregion
        
        /// <summary>
        /// Slots are built empty here. They are filled only when OnSelected, OnInventoryChanged or
        /// a category handler calls UpdateCollection.
        /// </summary>
        public InventorySubTabContext()
        {
            this.playerData = MainGameManager.Instance.PlayerData;

            NotificationCenter.Instance.Observe(NotificationCenter.Subject.InventoryChanged, this.OnInventoryChanged);

            // True only when the configured build type is KoreaTalvotor; it is set once and never
            // changed afterwards.
            this.IsMaxGrade6 = Config.Instance.Build == Config.BuildType.KoreaTalvotor;

            this.CreateCollection();
        }

        #region Datum Properties

        public Collection<InventoryItemContext> Items
        {
            get
            {
                return this.items;
            }
        }

        #endregion
        
        #region is~ Property

        public bool IsNew
        {
            get
            {
                return this.isNewProperty.Value;
            }
            private set
            {
                this.isNewProperty.Value = value;
            }
        }

        /// <summary>
        /// Rather than assigning the property directly, the setter hands it and OnAllSelected to
        /// ContextUtility.OnToggleValueChanged, and the other category toggles follow the same
        /// pattern.
        /// </summary>
        public bool IsAll
        {
            get
            {
                return this.isAllProperty.Value;
            }
            private set
            {
                ContextUtility.OnToggleValueChanged(this.isAllProperty, value, this.OnAllSelected, null);
            }
        }

        public bool IsWeapon
        {
            get
            {
                return this.isWeaponProperty.Value;
            }
            private set
            {
                ContextUtility.OnToggleValueChanged(this.isWeaponProperty, value, this.OnWeaponSelected, null);
            }
        }

        public bool IsNewWeapon
        {
            get
            {
                return this.isNewWeaponProperty.Value;
            }
            private set
            {
                this.isNewWeaponProperty.Value = value;
            }
        }

        public bool IsAccessory
        {
            get
            {
                return this.isAccessoryProperty.Value;
            }
            private set
            {
                ContextUtility.OnToggleValueChanged(this.isAccessoryProperty, value, this.OnAccessorySelected, null);
            }
        }

        public bool IsNewAccessory
        {
            get
            {
                return this.isNewAccessoryProperty.Value;
            }
            private set
            {
                this.isNewAccessoryProperty.Value = value;
            }
        }

        public bool IsETC
        {
            get
            {
                return this.isETCProperty.Value;
            }
            private set
            {
                ContextUtility.OnToggleValueChanged(this.isETCProperty, value, this.OnEtcSelected, null);
            }
        }

        public bool IsNewETC
        {
            get
            {
                return this.isNewETCProperty.Value;
            }
            private set
            {
                this.isNewETCProperty.Value = value;
            }
        }

        public bool IsDismantleMode
        {
            get
            {
                return this.isDismantleModeProperty.Value;
            }
            private set
            {
                this.isDismantleModeProperty.Value = value;
            }
        }

        public bool IsSortMode
        {
            get
            {
                return this.isSortModeProperty.Value;
            }
            private set
            {
                this.isSortModeProperty.Value = value;
            }
        }

        public bool IsSelectAllMode
        {
            get
            {
                return this.isSelectAllModeProperty.Value;
            }
            private set
            {
                this.isSelectAllModeProperty.Value = value;
            }
        }

        public bool IsMaxGrade6
        {
            get
            {
                return this.isMaxGrade6Property.Value;
            }
            private set
            {
                this.isMaxGrade6Property.Value = value;
            }
        }

        #endregion

        /// <summary>
        /// The slot count comes from the CSV constant inventory_max_slot. A value of zero or less
        /// leaves Items empty, and every slot's Clicked event is wired to OnItemClicked.
        /// </summary>
        private void CreateCollection()
        {
            var newCount = CSVData.Instance.GetConstantValue<int>("inventory_max_slot", string.Empty);

            this.Items.Clear();
            for (var i = 0; i < newCount; ++i)
            {
                var context = new InventoryItemContext();
                context.Clicked += this.OnItemClicked;
                this.Items.Add(context);
            }
        }

        #region Update Collection

        /// <summary>
        /// Clears selections, then fills slots in two passes: briefs in the active category first,
        /// passed false to UpdateData, then the rest, passed true. Remaining slots below
        /// UsableInventorySlotCount become empty and the others are locked. Example: 100 slots, 40
        /// usable, 12 briefs with 5 weapons and Weapon active gives slots 0–4 weapons, 5–11 others,
        /// 12–39 empty and 40–99 locked.
        /// </summary>
        private void UpdateCollection()
        {
            this.ResetSelectedItems();

            var briefs = this.GetItemBriefList();
            var maxCount = this.playerData.UsableInventorySlotCount;
            var count = 0;

            foreach (var brief in briefs.Where(i => this.IsInCategory(i)))
            {
                // Once every slot in the pool holds a brief, the method logs and returns early, so
                // no empty or locked slots are written in that call.
                if (count > this.items.Count - 1)
                {
                    Debug.LogError("Inventory is full");
                    return;
                }

                var context = this.Items[count];
                context.UpdateData(brief, false);
                ++count;
            }

            foreach (var brief in briefs.Where(i => !this.IsInCategory(i)))
            {
                if (count > this.items.Count - 1)
                {
                    Debug.LogError("Inventory is full");
                    return;
                }

                var context = this.Items[count];
                context.UpdateData(brief, true);
                ++count;
            }

            for (var i = count; i < this.Items.Count; ++i)
            {
                var context = this.Items[i];
                if (i < maxCount)
                {
                    context.UpdateEmpty();
                }
                else
                {
                    context.UpdateLocked();
                }
            }
        }

        #endregion

        #region Update Functions

        /// <summary>
        /// Equipment gives one brief per item. Each consumable or material is split into one brief
        /// per count from StackableItemHelper.GetStackCounts. Each split copy keeps the source
        /// MetadataID and ID but carries its own count, so one large stack can fill several slots.
        /// </summary>
        private List<ItemBriefContext> GetItemBriefList()
        {
            var briefs = new List<ItemBriefContext>();

            var equipmentBriefs = this.playerData.GetAllEquipment().Select(
                e => new ItemBriefContext(e));
            briefs.AddRange(equipmentBriefs);

            foreach (var consumable in this.playerData.GetAllConsumables())
            {
                var counts = StackableItemHelper.GetStackCounts(consumable);
                foreach (var count in counts)
                {
                    var newConsumable = new ConsumableData(consumable.MetadataID, count, consumable.ID);
                    briefs.Add(new ItemBriefContext(newConsumable));
                }
            }

            foreach (var material in this.playerData.GetAllMaterials())
            {
                var counts = StackableItemHelper.GetStackCounts(material);
                foreach (var count in counts)
                {
                    var newMaterial = new MaterialData(material.MetadataID, count, material.ID);
                    briefs.Add(new ItemBriefContext(newMaterial));
                }
            }

            // Sorting happens here, before the category split in UpdateCollection. Each of the two
            // passes keeps this sorted order.
            return InventoryUtility.SortAtInventory(briefs, this.sortType).ToList();
        }

        /// <summary>
        /// Checks are ordered, so the first active toggle among Weapon, Accessory and ETC decides.
        /// When none of them is on, as with All, every brief counts as in category.
        /// </summary>
        private bool IsInCategory(ItemBriefContext brief)
        {
            if (this.IsWeapon)
            {
                return brief.Type == ItemBriefType.Weapon;
            }

            if (this.IsAccessory)
            {
                return brief.Type == ItemBriefType.Accessory;
            }

            if (this.IsETC)
            {
                return brief.Type == ItemBriefType.Consumable || brief.Type == ItemBriefType.Material;
            }

            return true;
        }

        private void ResetSelectedItems()
        {
            foreach (var item in this.Items)
            {
                var typedItem = item as InventoryItemContext;
                typedItem.IsSelected = false;
            }
        }

        /// <summary>
        /// This toggles each given slot rather than setting it, so applying the same set twice
        /// returns the slots to their earlier state.
        /// </summary>
        private void SetSelectedItems(IEnumerable<InventoryItemContext> items)
        {
            foreach (var item in items)
            {
                item.IsSelected = !item.IsSelected;
            }
        }

        #endregion

        #region Update Functions

        /// <summary>
        /// Shows a gem cost confirmation using the cost from InventoryService.GetExtendCost. Only
        /// on confirm does it call InventoryService.Extend, whose callback rebuilds the grid so the
        /// locked/empty split is recomputed from UsableInventorySlotCount.
        /// </summary>
        private void Extend()
        {
            var cost = InventoryService.GetExtendCost();

            var dataConfirmCost = new DialogDataConfirmCost(
                LanguageManager.Instance.ConvertStringInLanguage("increase_inventory_slot_title", string.Empty), 
                LanguageManager.Instance.ConvertStringInLanguage("increase_inventory_slot_desc", string.Empty), 
                COST_TYPE.GEM, 
                cost, 
                () => { InventoryService.Extend(() => this.UpdateCollection()); },
                null);
            DialogManager.Instance.PushFirst(dataConfirmCost);
        }
        
        /// <summary>
        /// Matches only slots that currently hold a brief of exactly the given grade, and then
        /// toggles them through SetSelectedItems. Slots filtered into the out-of-category pass are
        /// included too.
        /// </summary>
        private void SelectAllByGrade(int grade)
        {
            var targetItems =
                this.Items.Where(
                    i =>
                    {
                        return
                            i.HasBrief &&
                            i.Brief.Grade == grade;
                    });

            this.SetSelectedItems(targetItems);
        }

        /// <summary>
        /// Hands the briefs of the selected slots to the dismantle dialog. onSucceed is passed
        /// along with them for the dialog to use.
        /// </summary>
        private void Dismantle(System.Action onSucceed)
        {
            var data = new DialogDataDismantle(
                this.Items.Where(i => i.IsSelected).Select(i => i.Brief),
                onSucceed);
            DialogManager.Instance.PushFirst(data);
        }

        /// <summary>
        /// Reads the slot contexts, not player data, so it reflects what the last UpdateCollection
        /// loaded. ETC counts both materials and consumables.
        /// </summary>
        private void UpdateNew()
        {
            this.IsNewWeapon = this.Items.Any(
                i =>
                {
                    return
                        i.HasBrief &&
                        i.Brief.Type == ItemBriefType.Weapon &&
                        i.Brief.IsNew;
                });

            this.IsNewAccessory = this.Items.Any(
                i =>
                {
                    return
                        i.HasBrief &&
                        i.Brief.Type == ItemBriefType.Accessory &&
                        i.Brief.IsNew;
                });

            this.IsNewETC = this.Items.Any(
                i =>
                {
                    return
                        i.HasBrief &&
                        (i.Brief.Type == ItemBriefType.Material ||
                        i.Brief.Type == ItemBriefType.Consumable) &&
                        i.Brief.IsNew;
                });
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Entry point when the tab is shown. It switches to All, clears IsNew, rebuilds, and then
        /// opens a reward dialog if MainGameManager reports any auto-dismantle results, passing 5f
        /// and no effect.
        /// </summary>
        public void OnSelected()
        {
            this.IsAll = true;
            this.IsNew = false;
            this.UpdateCollection();

            var autoDismantleResultList = MainGameManager.Instance.GetAutoDismantleRewardSturct();
            if (autoDismantleResultList.Count > 0)
            {
                var data = new DialogDataReward("auto_dismantle", autoDismantleResultList.ToArray(), 5f, DialogDataReward.Effect.NONE);
                DialogManager.Instance.PushFirst(data);
            }
        }

        /// <summary>
        /// Runs on each InventoryChanged notification. UpdateNew must follow UpdateCollection,
        /// because it scans the freshly filled slots.
        /// </summary>
        private void OnInventoryChanged()
        {
            this.IsNew = true;
            this.UpdateCollection();
            this.UpdateNew();
        }

        private void OnAllSelected()
        {
            this.UpdateCollection();
        }

        /// <summary>
        /// Opening a category clears its own new marker before rebuilding; the accessory and ETC
        /// handlers below do the same for theirs.
        /// </summary>
        private void OnWeaponSelected()
        {
            this.IsNewWeapon = false;
            this.UpdateCollection();
        }

        private void OnAccessorySelected()
        {
            this.IsNewAccessory = false;
            this.UpdateCollection();
        }

        private void OnEtcSelected()
        {
            this.IsNewETC = false;
            this.UpdateCollection();
        }

        /// <summary>
        /// Locked slots start the extension flow. Empty unlocked slots do nothing. Filled slots are
        /// handled by mode and then marked old through InventoryService.SetOldTag in both modes.
        /// </summary>
        private void OnItemClicked(InventoryItemContext item)
        {
            if (item.IsLocked)
            {
                this.Extend();
            }
            else if (item.HasBrief)
            {
                if (this.IsDismantleMode)
                {
                    this.OnItemSelectedAtDisembbleMode(item);
                }
                else
                {
                    this.OnItemSelectedAtDefaultMode(item);
                }

                InventoryService.SetOldTag(item.Brief);
            }
        }

        private void OnItemSelectedAtDisembbleMode(InventoryItemContext item)
        {
            item.IsSelected = !item.IsSelected;
        }

        /// <summary>
        /// Weapons and accessories open the equipment dialog using only the id. Materials and
        /// consumables also pass the slot's count, which for split stacks is that slot's portion.
        /// </summary>
        private void OnItemSelectedAtDefaultMode(InventoryItemContext item)
        {
            if (item.Brief.Type == ItemBriefType.Weapon ||
                item.Brief.Type == ItemBriefType.Accessory)
            {
                var data = new DialogDataEquipmentInfo(item.Brief.Id);
                DialogManager.Instance.PushFirst(data);
            }
            else if (item.Brief.Type == ItemBriefType.Material)
            {
                var data = new DialogDataMaterialInfo(item.Brief.Id, item.Brief.Count);
                DialogManager.Instance.PushFirst(data);
            }
            else if (item.Brief.Type == ItemBriefType.Consumable)
            {
                var data = new DialogDataConsumableInfo(item.Brief.Id, item.Brief.Count);
                DialogManager.Instance.PushFirst(data);
            }
        }

        public void OnSortModeButtonClicked()
        {
            this.IsSortMode = !this.IsSortMode;
        }

        /// <summary>
        /// Sort mode is closed first, so the two panels are not open at the same time.
        /// </summary>
        public void OnDismantleModeButtonClicked()
        {
            if (this.IsSortMode)
            {
                this.IsSortMode = false;
            }
            
            this.IsDismantleMode = true;
        }

        /// <summary>
        /// Stores the type for later rebuilds as well, rebuilds right away, and closes the sort
        /// panel.
        /// </summary>
        public void OnSortButtonClicked(SortType type)
        {
            this.sortType = type;
            this.UpdateCollection();
            this.IsSortMode = false;
        }

        public void OnSelectAllMode()
        {
            this.IsSelectAllMode = !this.IsSelectAllMode;
        }

        /// <summary>
        /// The select-all panel closes before slots of the chosen grade are toggled.
        /// </summary>
        public void OnSelectAllButtonClicked(int grade)
        {
            this.IsSelectAllMode = false;
            this.SelectAllByGrade(grade);
        }

        /// <summary>
        /// Does nothing when no slot is selected. After a successful dismantle, the callback leaves
        /// both modes and clears all selections, the same steps as the cancel handler.
        /// </summary>
        public void OnDismantleButtonClicked()
        {
            if (!this.items.Any(i => i.IsSelected))
            {
                return;
            }

            this.Dismantle(
                () =>
                {
                    this.IsDismantleMode = false;
                    this.IsSelectAllMode = false;
                    this.ResetSelectedItems();
                });
        }

        public void OnCancelDismantleButtonClicked()
        {
            this.IsDismantleMode = false;
            this.IsSelectAllMode = false;
            this.ResetSelectedItems();
        }

        /// <summary>
        /// Only opens the auto-dismantle option dialog, and leaves this context's modes and
        /// selections as they are.
        /// </summary>
        public void OnAutoDismantleButtonClicked()
        {
            var data = new DialogDataEquipmentAutoDismantleOption();
            DialogManager.Instance.PushFirst(data);
        }
        #endregion
    }
}
