using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Shop tables (the cash shop, the special shop, the honor shop), the reward table that they and the other tables
/// name, and the currencies.
/// </summary>
public partial class CSVData
{
	/// <summary>The rewards that the angel flying over a stage offers for watching an ad (reward table row "reward_" + the lower-cased name).</summary>
	public enum ANGEL_REWARD_TYPE
	{
		EQUIPMENT_GRADE_2_TO_5,
		ANCIENT_COIN_10,
		GEM_10,
	}

	/// <summary>A row of the cash shop table, keyed by the item's id.</summary>
	public class ShopItemData
	{
		/// <summary>What the item is paid with.</summary>
		public enum AD_TYPE
		{
			AD,
			AD_CPI,
			CASH,
			GEM,
		}

		public enum Type
		{
			ONE,
			PACKAGE,

			/// <summary>One step of a premium item: the items of a group have consecutive ids, the last one (Ismax) marks the top step.</summary>
			STEPPED,
			MONTHLY_SUBSCRIBE,
		}

		public enum FORM_TYPE
		{
			NONE,

			/// <summary>The name ends in a markup part ("Name <color=...>...</color>") that the purchase confirmation leaves out.</summary>
			ADVANCE,
		}

		public string Name;
		public string Description;
		public string BtnUpgradeText;
		public string ImageSrc;
		public string RewardName;
		public string ItemGroup;
		public Type ItemType;
		public AD_TYPE CostType;

		/// <summary>The price: in won for a CASH item, in gems for a GEM item.</summary>
		public double Cost;
		public int Priority;
		public bool Ismax;
		public FORM_TYPE FormType;
		public string GooglePlaystoreProductId;
		public string AppleAppstoreProductId;
		public string OnestoreProductId;

		/// <summary>The product id in the store that the build sells through.</summary>
		public string GetValidProductId()
		{
			switch (Singleton.MonoBehaviour<Config>.Instance.Store)
			{
				case Config.StoreType.One:
					return OnestoreProductId;
				case Config.StoreType.AppStore:
					return AppleAppstoreProductId;
				default:
					return GooglePlaystoreProductId;
			}
		}
	}

	/// <summary>A row of the special shop table, keyed by the item's id.</summary>
	public class SpecialShopItemData
	{
		public string Name;
		public string IconResource;
		public COST_TYPE CostIconType;
		public double CostValue;
		public RewardStruct.RewardType RewardType;

		/// <summary>How many it gives (the grade, for an equipment).</summary>
		public int RewardAmount;
	}

	/// <summary>A row of the honor shop table, keyed by the item's id; paid with honor coins.</summary>
	public class HonorShopItemData
	{
		public string Name;
		public string IconResource;
		public int Cost;
		public RewardStruct.RewardType Rewardtype;

		/// <summary>How many it gives (the grade, for an equipment).</summary>
		public int RewardAmount;
	}

	/// <summary>
	/// A row of the reward table, keyed by the reward's name: one entry per index. Type is a lower-cased COST_TYPE
	/// ("gem", "gold", ...) or the kind of item ("equipment", "hero", "material", "consumable", "lottery", ...);
	/// Name is what the entry gives (the currency, the material id, or the id of the item), TargetMetadataId the
	/// numeric id of a hero, equipment or consumable (0 otherwise).
	/// </summary>
	public class RewardData
	{
		public string[] Name;
		public string[] Type;
		public double[] Amount;
		public int[] TargetMetadataId;
	}

	/// <summary>A row of the money table: a currency that the player holds (the server sends it under its lower-cased name).</summary>
	public class MoenyData
	{
	}

	[Table("shop_item")]
	private Dictionary<int, ShopItemData> _shopItemDatas;

	[Table("special_shop_item")]
	private Dictionary<int, SpecialShopItemData> _specialShopItemDatas;

	[Table("honor_shop_item")]
	private Dictionary<int, HonorShopItemData> _honorShopItemDatas;

	[Table("reward")]
	private Dictionary<string, RewardData> _rewardDatas;

	[Table("money")]
	private Dictionary<COST_TYPE, MoenyData> _moneyDatas;

	public Dictionary<int, ShopItemData> ShopItemDatas
	{
		get { return _shopItemDatas; }
	}

	public Dictionary<COST_TYPE, MoenyData> MonenyDatas
	{
		get { return _moneyDatas; }
	}

	/// <summary>The cash shop item of the id, or null.</summary>
	public ShopItemData GetShopItem(int id)
	{
		ShopItemData data;
		return _shopItemDatas.TryGetValue(id, out data) ? data : null;
	}

	/// <summary>The cash shop item of the id with that id; the value is null when there is none.</summary>
	public KeyValuePair<int, ShopItemData> GetShopItemWithKey(int id)
	{
		return new KeyValuePair<int, ShopItemData>(id, GetShopItem(id));
	}

	/// <summary>The cash shop items of the group, with their ids.</summary>
	public List<KeyValuePair<int, ShopItemData>> GetShopItemsByGroup(string group)
	{
		return _shopItemDatas.Where(pair => pair.Value.ItemGroup == group).ToList();
	}

	/// <summary>The cash shop item sold as the OneStore product (sku), with its id; the value is null when there is none.</summary>
	public KeyValuePair<int, ShopItemData> GetOneStoreItem(string sku)
	{
		return _shopItemDatas.FirstOrDefault(pair => !string.IsNullOrEmpty(sku) && pair.Value.OnestoreProductId == sku);
	}

	/// <summary>What the package (cash shop item of the id) holds, or null.</summary>
	public RewardData GetPacakgeItemData(int id)
	{
		var item = GetShopItem(id);
		return item == null ? null : GetRewardData(item.RewardName);
	}

	/// <summary>The special shop item of the id, or null.</summary>
	public SpecialShopItemData GetSpecialShopItem(int id)
	{
		SpecialShopItemData data;
		return _specialShopItemDatas.TryGetValue(id, out data) ? data : null;
	}

	/// <summary>The honor shop item of the id, or null.</summary>
	public HonorShopItemData GetHonorShopItemData(int id)
	{
		HonorShopItemData data;
		return _honorShopItemDatas.TryGetValue(id, out data) ? data : null;
	}

	/// <summary>The reward of the name, or null.</summary>
	public RewardData GetRewardData(string name)
	{
		RewardData data;
		return name != null && _rewardDatas.TryGetValue(name, out data) ? data : null;
	}
}
