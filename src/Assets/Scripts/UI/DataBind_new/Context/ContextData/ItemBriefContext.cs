/*
 * Builds a data-bound summary of one item (equipment, material, consumable, currency or
 * reward-table entry) for UI views. Each constructor sends its input to an UpdateData overload.
 * Each overload, or CreateWithRewardTable, first calls UpdateCommonData to set the id, count,
 * grade frame and derived texts, then fills in the icon, name and description. The Property<T>
 * fields hold the values that bindings observe. The plain auto-properties (Id, Grade, Count,
 * Enchant, DismantleIds, Type, Order) keep the raw numbers, so changing them later does not
 * refresh bound views.
 */
namespace Ignite.DataBind.Data
{
    using Boomlagoon.JSON;
    using Slash.Unity.DataBind.Core.Data;
    using UnityEngine;
    using UnityEngine.UI;

    public class ItemBriefContext : Context
    {
        #region Value Fields
        /// <summary>
        /// Bound values live in Data Bind Property wrappers, and views read them through the public
        /// properties declared below.
        /// </summary>
        private readonly Property<Sprite> iconProperty = new Property<Sprite>();
        private readonly Property<Sprite> frameProperty = new Property<Sprite>();
        private readonly Property<string> nameProperty = new Property<string>();
        private readonly Property<string> countTextProperty = new Property<string>();
        private readonly Property<bool> isShowGradeProperty = new Property<bool>();
        private readonly Property<string> gradeTextProperty = new Property<string>();
        private readonly Property<string> enchantTextProperty = new Property<string>();
        private readonly Property<string> descriptionProperty = new Property<string>();
        private readonly Property<bool> isNewProperty = new Property<bool>();
        #endregion

        #region Data
        /// <summary>
        /// The public constructors and CreateWithRewardTable all start from this empty constructor,
        /// so every instance is filled by one of the update paths.
        /// </summary>
        private ItemBriefContext() : base()
        {
        }

        public ItemBriefContext(EquipmentData data) : this()
        {
            UpdateData(data);
        }

        public ItemBriefContext(MaterialData data) : this()
        {
            UpdateData(data);
        }

        public ItemBriefContext(ConsumableData data) : this()
        {
            UpdateData(data);
        }

        /// <summary>
        /// Category names are matched exactly and case-sensitively. Any other category, including
        /// null, is handled as a currency entry built from the object's "type" and "count" fields.
        /// </summary>
        public ItemBriefContext(string category, JSONObject obj) : this()
        {
            if (category == "materials")
            {
                UpdateData(new MaterialData(obj));
            }
            else if (category == "consumables")
            {
                UpdateData(new ConsumableData(obj));
            }
            else if (category == "equipments")
            {
                UpdateData(new EquipmentData(obj));
            }
            else
            {
                var type = obj.GetString("type");
                // The JSON number is cast to int, which drops any fraction. The count that gets
                // stored and shown is whatever GetCurrencyDelta returns for this type and raw
                // count, not the raw count itself.
                var count = Singleton.MonoBehaviour<MainGameManager>.Instance
                    .PlayerData.GetCurrencyDelta(type, (int)obj.GetNumber("count"));
                UpdateData(type, count);
            }
        }

        public ItemBriefContext(string type, int count) : this()
        {
            UpdateData(type, count);
        }
        #endregion

        #region Properties
        public Sprite Icon
        {
            get { return iconProperty.Value; }
            // Icon is the only bound value whose setter is visible to subclasses. The other
            // setters are private, except IsNew's.
            protected set { iconProperty.Value = value; }
        }

        public Sprite Frame
        {
            get { return frameProperty.Value; }
            private set { frameProperty.Value = value; }
        }

        public string Name
        {
            get { return nameProperty.Value; }
            private set { nameProperty.Value = value; }
        }

        public string CountText
        {
            get { return countTextProperty.Value; }
            private set { countTextProperty.Value = value; }
        }

        public bool IsShowGrade
        {
            get { return isShowGradeProperty.Value; }
            private set { isShowGradeProperty.Value = value; }
        }

        public string GradeText
        {
            get { return gradeTextProperty.Value; }
            private set { gradeTextProperty.Value = value; }
        }

        public string EnchantText
        {
            get { return enchantTextProperty.Value; }
            private set { enchantTextProperty.Value = value; }
        }

        public string Description
        {
            get { return descriptionProperty.Value; }
            private set { descriptionProperty.Value = value; }
        }

        public bool IsNew
        {
            get { return isNewProperty.Value; }
            // IsNew has a public setter, so outside code can change the new-marker after
            // construction and bound views follow the change.
            set { isNewProperty.Value = value; }
        }

        public int Id { get; private set; }

        public int Grade { get; private set; }

        public int Count { get; private set; }

        public int Enchant { get; private set; }

        public string[] DismantleIds { get; private set; }

        public ItemBriefType Type { get; private set; }

        public int Order { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Makes a currency-typed brief with id -1, no grade or enchant, and no icon. The name is
        /// the raw key, not localized. For example, key "box" with count 3 gives Description "box X
        /// 3" and CountText "3".
        /// </summary>
        public static ItemBriefContext CreateWithRewardTable(string rewardTableKey, int count)
        {
            var res = new ItemBriefContext();
            res.UpdateCommonData(-1, count, 0, 0, new string[0], ItemBriefType.Currency, 0, false);

            res.Name = rewardTableKey;
            res.Description = string.Format("{0} X {1}", rewardTableKey, count);

            return res;
        }
        #endregion

        #region Update Methods
        /// <summary>
        /// Shared first step of every update path. Grade picks the frame sprite: grade 3 loads
        /// "item_rank/item_rank3", and grade 0 or below falls back to the rank1 frame. Count 1
        /// gives an empty CountText while count 5 gives "5". Enchant 2 gives "+2" while enchant 0
        /// gives an empty string. Grade 0 hides the grade badge.
        /// </summary>
        private void UpdateCommonData(int id, int count, int grade, int enchant, string[] dismantleIds, ItemBriefType type, int order, bool isNew)
        {
            Id = id;
            Count = count;
            Grade = grade;
            if (grade > 0)
            {
                Frame = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("item_rank/item_rank{0}", grade));
            }
            else
            {
                Frame = Singleton.Normal<ResourceManager>.Instance.LoadSprite("item_rank/item_rank1");
            }
            Enchant = enchant;
            DismantleIds = dismantleIds;
            Type = type;

            // Counts of 1 or less, including 0 and negatives, show no number.
            CountText = Count > 1 ? Count.ToString() : string.Empty;
            IsShowGrade = Grade > 0;
            GradeText = Grade > 0 ? Grade.ToString() : string.Empty;
            EnchantText = Enchant > 0 ? "+" + Enchant.ToString() : string.Empty;

            Order = order;
            IsNew = isNew;
        }

        /// <summary>
        /// Equipment always counts as 1 and has order 0. Any equipment type other than WEAPON maps
        /// to Armor. Dismantle ids come from the enchant table data, not the base table.
        /// </summary>
        private void UpdateData(EquipmentData data)
        {
            var type = data.tableData.Type == CSVData.CSVEquipment.EquipmentType.WEAPON ?
                ItemBriefType.Weapon : ItemBriefType.Armor;
            UpdateCommonData(data.ID, 1, data.tableData.Grade,
                data.EnchantLevel, data.EnchantTableData.DismantleId, type, 0, data.IsNew);

            // Equipment gets an empty description, unlike materials and consumables.
            Icon = Singleton.Normal<ResourceManager>.Instance.LoadSprite(data.tableData.IconResource);
            Name = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(data.tableData.Name);
            Description = string.Empty;
        }

        private void UpdateData(MaterialData data)
        {
            // The new-marker comes from the player's owned copy with the same ID, not from the
            // data passed in. If the player owns none, the item is not new.
            var owned = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetMaterialDataById(data.ID);
            var isNew = owned == null ? false : owned.IsNew;
            // Materials carry no grade or enchant, so the default rank1 frame is used and no grade
            // text is shown.
            UpdateCommonData(data.ID, data.Count, 0, 0, data.TableData.DismantleId, ItemBriefType.Material, data.TableData.Order, isNew);

            Icon = Singleton.Normal<ResourceManager>.Instance.LoadSprite(data.TableData.IconResource);
            Name = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(data.TableData.Name);
            Description = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(data.TableData.Description);
        }

        private void UpdateData(ConsumableData data)
        {
            // Same lookup as for materials, against the player's consumables. A missing entry
            // means not new.
            var owned = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetConsumableDataById(data.ID);
            var isNew = owned == null ? false : owned.IsNew;
            UpdateCommonData(data.ID, data.Count, 0, 0, data.TableData.DismantleId, ItemBriefType.Consumable, data.TableData.Order, isNew);

            Icon = Singleton.Normal<ResourceManager>.Instance.LoadSprite(data.TableData.IconResource);
            Name = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(data.TableData.Name);
            Description = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(data.TableData.Description);
        }

        /// <summary>
        /// Currency path. The id is -1 and the type string is parsed case-insensitively into a
        /// RewardType name.
        /// </summary>
        private void UpdateData(string typeString, int count)
        {
            UpdateCommonData(-1, count, 0, 0, new string[0], ItemBriefType.Currency, 0, false);

            var type = RewardStruct.RewardType.NONE;
            try
            {
                // If parsing or icon loading throws, the exception is logged and type stays NONE.
                // The icon keeps its previous value, which is null on a new instance.
                type = (RewardStruct.RewardType)System.Enum.Parse(typeof(RewardStruct.RewardType), typeString, true);
                Icon = new RewardStruct(type,0,0).GetRewardIconSprite();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }

            Name = string.Empty;
            // The description uses the enum name rather than localized text, for example "NONE X
            // 5" when parsing failed and count is 5.
            Description = string.Format("{0} X {1}", type, count);
        }
        #endregion
    }
}
