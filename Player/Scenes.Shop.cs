// The shop tab's part of the game scene: its grids are the contents its scroll view switches between (the premium grid
// shown first, its toggle on), each tab toggle is wired to the tab and the toggles are one tab bar, the special shop's
// head is a UI element (the tab takes its height), and its rows are the shop row prefabs.
using UnityEditor.Events;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void BuildShop(GameObject canvas)
		{
			var tab = canvas.transform.Find("ShopTab").GetComponent<UIComponentShopTab>();
			var scroll = tab.transform.Find("itemshopscroll").GetComponent<UnityEngine.UI.ScrollRect>();
			scroll.content = tab.PremiumShopGrid;
			foreach (var grid in new[] { tab.CashhopGrid, tab.ItemShopGrid, tab.RouletteShopGrid, tab.SpecialShopGrid }) grid.gameObject.SetActive(false);
			TabBar(tab.PremiumShopToggle, tab.GemShopToggle, tab.itemShopToggle, tab.RouletteShopToggle, tab.SpecialShopToggle);
			tab.PremiumShopToggle.isOn = true;
			tab.SpecialHeadController.SpecialShopHead.AddComponent<RectTransform>();
			UnityEventTools.AddPersistentListener(tab.PremiumShopToggle.onValueChanged, tab.OnPremiumshopActivated);
			UnityEventTools.AddPersistentListener(tab.GemShopToggle.onValueChanged, tab.OnGemShopActivated);
			UnityEventTools.AddPersistentListener(tab.itemShopToggle.onValueChanged, tab.OnItemTabActivated);
			UnityEventTools.AddPersistentListener(tab.RouletteShopToggle.onValueChanged, tab.OnRouletteTabActivated);
			UnityEventTools.AddPersistentListener(tab.SpecialShopToggle.onValueChanged, tab.OnSpecialTabActivated);
			Object.DestroyImmediate(tab.ShopItemPreFab.gameObject);
			Object.DestroyImmediate(tab.PremiumShopItemPrefab.gameObject);
			Object.DestroyImmediate(tab.SpecialShopItemPrefab.gameObject);
			tab.ShopItemPreFab = Resources.Load<GameObject>(Prefabs.ShopItemPath).GetComponent<UIShopItemList>();
			tab.PremiumShopItemPrefab = Resources.Load<GameObject>(Prefabs.PremiumShopItemPath).GetComponent<UIShopItemList>();
			tab.SpecialShopItemPrefab = Resources.Load<GameObject>(Prefabs.SpecialShopItemPath).GetComponent<UISpecialShopItemList>();
		}
	}
}
