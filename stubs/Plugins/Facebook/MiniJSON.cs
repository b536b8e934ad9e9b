// Stand-in for the Facebook SDK's Facebook.MiniJSON namespace. src only imports it (`using Facebook.MiniJSON;` in
// UISpecialShopItemList) and calls nothing in it, so the namespace holds one empty class to exist.
namespace Facebook.MiniJSON
{
	public static class Json
	{
	}
}
