/*
 * Shows one material requirement: an item brief for the material, the player's held count against
 * the required amount, and whether that count is enough.
 */
namespace Ignite.DataBind.Data
{
    using Slash.Unity.DataBind.Core.Data;

    public class MaterialItemContext : Context
    {
        #region Value Fields
        private readonly Property<ItemBriefContext> itemBriefProperty = new Property<ItemBriefContext>();
        private readonly Property<string> amountProperty = new Property<string>();
        private readonly Property<bool> isEnoughProperty = new Property<bool>();
        #endregion

        #region Constructors
        /// <summary>
        /// Amount defaults to 0, so without it any non-negative held count counts as enough.
        /// </summary>
        public MaterialItemContext(MaterialData materialData, int amount = 0) : base()
        {
            UpdateData(materialData, amount);
        }
        #endregion

        #region Properties
        public ItemBriefContext ItemBrief
        {
            get { return itemBriefProperty.Value; }
            private set { itemBriefProperty.Value = value; }
        }

        public string Amount
        {
            get { return amountProperty.Value; }
            private set { amountProperty.Value = value; }
        }

        public bool IsEnough
        {
            get { return isEnoughProperty.Value; }
            private set { isEnoughProperty.Value = value; }
        }
        #endregion

        #region Update Methods
        private void UpdateData(MaterialData materialData, int amount)
        {
            ItemBrief = new ItemBriefContext(materialData);
            // The held count is looked up by MetadataID, while the item brief uses the material's
            // ID.
            var playerAmount = Singleton.MonoBehaviour<MainGameManager>.Instance
                .PlayerData.GetMaterialCountByMetadataId(materialData.MetadataID);
            // For example, holding 3 against 5 required gives IsEnough false and Amount "3 / 5".
            // Holding exactly 5 counts as enough.
            IsEnough = playerAmount >= amount;

            Amount = string.Format("{0} / {1}", playerAmount, amount);
        }
        #endregion
    }
}
