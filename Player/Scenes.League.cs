// The game scene's league tab, as the scene file holds it: the templates of its lists (the league rows, the honor
// shop's items) and the honor shop's panel are hidden until the tab's code shows them; an honor shop item's buy button
// is wired to the item.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void BuildLeague(GameObject canvas)
		{
			var tab = canvas.GetComponentInChildren<UIComponentLeagueTab>(true);
			tab.leaguePrefab.gameObject.SetActive(false);
			var item = tab.HonorShop.HonorShopItemListPrefab;
			UnityEditor.Events.UnityEventTools.AddPersistentListener(item.ShopItemBuyButton.onClick, item.OnClickBuyButton);
			item.gameObject.SetActive(false);
			tab.HonorShop.gameObject.SetActive(false);
		}
	}
}
