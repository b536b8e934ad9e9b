// Inventory sort orders (InventoryUtility.SortAtInventory).
public enum SortType
{
	InventoryGradeDec,
	InventoryGradeAsc,
	InventoryEnchantDec,
}
