// Which shop's item list APIHelper.ShopItemList asks for.
public enum ShopType
{
	Cash,
	Honor,
}
