using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using Ignite.DataBind.Data;
using UnityEngine;

/// <summary>
/// The player's inventory: its slots, the items it holds and their "new" tags.
/// The inventory's slots hold the equipment that no hero wears, one a slot, and the consumables and materials in stacks
/// (StackableItemHelper), as the inventory tab shows them.
///
/// Extend: the reply of inventory/increase-max-slot?cost= (APIHelper.IncreaseInventorySlotCount):
///   inventory_slot  the usable slots now
///   gem             the player's gems after paying
/// </summary>
public static class InventoryService
{
	/// <summary>Whether the inventory has count empty slots; if not, onLack runs.</summary>
	public static bool CheckReqCapacity(int count, Action onLack = null)
	{
		bool isEnough = GetEmptySlotCount() >= count;
		if (!isEnough && onLack != null)
			onLack();

		return isEnough;
	}

	/// <summary>The gems that the next slot increase costs (the legacy inventory's price: a step per 6 slots).</summary>
	public static int GetExtendCost()
	{
		int usableSlotCount = Player.UsableInventorySlotCount;
		return ConstantValue.IncreaseUsableInventorySlotCost + ConstantValue.IncreaseUsableInventorySlotCost * (usableSlotCount / 6 - 2);
	}

	/// <summary>Buys more usable slots with gems (GetExtendCost); callback runs when the server has given them.</summary>
	public static void Extend(Action callback)
	{
		int cost = GetExtendCost();
		if (Player.Gem < cost)
		{
			Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataAlert(string.Empty, "shop_not_enough_gem".ToLocalized(), null));
			return;
		}

		APIHelper.IncreaseInventorySlotCount(cost, json =>
		{
			Player.SetUsableInventorySlotCount(json.GetNumber("inventory_slot").ToIntSafe());
			Player.SetGem(json.GetNumber("gem"));

			if (callback != null)
				callback();
		}, OnFailed);
	}

	/// <summary>The equipment (not worn) that may be composed with the equipment: of its grade and kind, a special one only with its like.</summary>
	public static IEnumerable<ItemBriefContext> GetComposeTargetEquipments(EquipmentData equipment)
	{
		List<EquipmentData> targets = Player.GetAllEquipment().FindAll(target =>
			target.ID != equipment.ID
			&& target.tableData != null
			&& target.tableData.Grade == equipment.tableData.Grade
			&& target.tableData.Type == equipment.tableData.Type
			&& (!equipment.tableData.IsSpecial || target.MetadataID == equipment.MetadataID));

		return InventoryUtility.SortAtInventory(targets.Select(target => new ItemBriefContext(target)), SortType.InventoryGradeDec).ToList();
	}

	/// <summary>Takes the items out of the inventory (equipment, and consumables and materials by their count).</summary>
	public static void RemoveItems(IEnumerable<ItemBriefContext> items)
	{
		PlayerData playerData = Player;

		foreach (ItemBriefContext item in items.ToList())
		{
			switch (item.Type)
			{
				case ItemBriefType.Weapon:
				case ItemBriefType.Accessory:
					playerData.RemoveEquipment(item.Id);
					break;
				case ItemBriefType.Material:
					playerData.RemoveMaterial(item.Id, item.Count);
					break;
				case ItemBriefType.Consumable:
					playerData.RemoveConsumable(item.Id, item.Count);
					break;
			}
		}

		Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.InventoryChanged);
	}

	/// <summary>The player has looked at the item: it is new no more.</summary>
	public static void SetOldTag(ItemBriefContext item)
	{
		PlayerData playerData = Player;

		switch (item.Type)
		{
			case ItemBriefType.Weapon:
			case ItemBriefType.Accessory:
			{
				EquipmentData equipment;
				if (playerData.Inventory.TryGetValue(item.Id, out equipment))
					equipment.SetOldTag();
				break;
			}
			case ItemBriefType.Material:
			{
				MaterialData material = playerData.GetMaterialDataById(item.Id);
				if (material != null)
					material.SetOldTag();
				break;
			}
			case ItemBriefType.Consumable:
			{
				ConsumableData consumable = playerData.GetConsumableDataById(item.Id);
				if (consumable != null)
					consumable.SetOldTag();
				break;
			}
		}

		item.IsNew = false;
	}

	private static PlayerData Player
	{
		get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
	}

	// the slots that the inventory's items fill: an equipment not worn each, a consumable or material a stack each
	private static int GetEmptySlotCount()
	{
		PlayerData playerData = Player;

		int usedSlotCount = playerData.GetAllEquipment().Count;
		foreach (ConsumableData consumable in playerData.GetAllConsumables())
		{
			usedSlotCount += consumable.GetStackCounts().Count();
		}
		foreach (MaterialData material in playerData.GetAllMaterials())
		{
			usedSlotCount += material.GetStackCounts().Count();
		}

		return playerData.UsableInventorySlotCount - usedSlotCount;
	}

	private static void OnFailed(JSONObject json)
	{
		Debug.LogWarning("InventoryService: the server refused: " + (json == null ? string.Empty : json.ToString()));
	}
}
