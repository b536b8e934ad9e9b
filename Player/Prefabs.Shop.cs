// The shop prefabs: the shop tab's rows (a cash shop row, a premium row, a special shop row) with their buy buttons
// wired to the row, and the package info dialog with its buy and close buttons.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static Player.Scenes;

namespace Player
{
	public static partial class Prefabs
	{
		/// <summary>The shop tab's row prefabs (its ShopItemPreFab, PremiumShopItemPrefab and SpecialShopItemPrefab).</summary>
		internal const string ShopItemPath = "prefabs/ui/ShopItemList";
		internal const string PremiumShopItemPath = "prefabs/ui/PremiumShopItemList";
		internal const string SpecialShopItemPath = "prefabs/ui/SpecialShopItemList";

		static partial void RegisterShop()
		{
			Engine.RegisterPrefab(ShopItemPath, ShopRow);
			Engine.RegisterPrefab(PremiumShopItemPath, ShopRow);
			Engine.RegisterPrefab(SpecialShopItemPath, SpecialShopRow);
			Engine.RegisterPrefab("prefabs/dialog/DialogPackageItemInfo", PackageItemInfo);
		}

		/// <summary>A cash shop row: its purchase button wired to the row.</summary>
		static void ShopRow(GameObject prefab)
		{
			var row = prefab.AddComponent<UIShopItemList>();
			UnityEventTools.AddPersistentListener(row.PurchaseButton.onClick, row.OnClickPurchaseButton);
		}

		/// <summary>A special shop row: its buy button wired to the row.</summary>
		static void SpecialShopRow(GameObject prefab)
		{
			var row = prefab.AddComponent<UISpecialShopItemList>();
			UnityEventTools.AddPersistentListener(row.BuyButton.onClick, row.BuyButtonCallback);
		}

		/// <summary>The package info dialog: the buy button (ConfirmButton) and a close button.</summary>
		static void PackageItemInfo(GameObject prefab)
		{
			var dialog = prefab.AddComponent<DialogControllerPackageItemInfo>();
			UnityEventTools.AddPersistentListener(dialog.ConfirmButton.onClick, dialog.OnClickBuyPackageItem);
			UnityEventTools.AddPersistentListener(Add<Button>(Child(prefab, "CloseButton")).onClick, dialog.OnClickCloseButton);
		}
	}
}
