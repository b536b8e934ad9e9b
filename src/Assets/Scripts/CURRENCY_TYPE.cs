// Real-money currencies a shop item is paid in.
// Callers compare them with a shop item's CostType (CSVData.ShopItemData.AD_TYPE), so each is that cost type:
// an item paid in Korean won (KRW) is a CASH item.
public static class CURRENCY_TYPE
{
	/// <summary>
	/// Adding a currency means mapping it onto an existing AD_TYPE value.
	/// </summary>
	public const CSVData.ShopItemData.AD_TYPE KRW = CSVData.ShopItemData.AD_TYPE.CASH;
}
