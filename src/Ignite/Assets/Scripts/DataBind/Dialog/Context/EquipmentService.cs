using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using Ignite.DataBind.Data;
using UnityEngine;

/// <summary>
/// The player's equipment as the equipment dialogs change it: enchant, compose, advanced compose, reforge, option locks
/// and what a hero wears. The server decides the outcomes; the materials that a step takes (the enchant and compose
/// tables) are taken out of the inventory here, as the server takes them.
///
/// Requests and replies (an equipment is EquipmentData's JSON: id, metadata_id, enchant_level, hero_id, options[]):
///   Enchant                 equipments/{id}/enchant
///                           reply: enchant_level (the level after the try; a failed try leaves it as it was)
///   Compose                 equipments/compose, body {"main_equipment_id", "sub_equipment_id"}
///                           reply: equipment (the new equipment; the two composed are gone)
///   AdvancedCompose         equipments/compose/advanced, body {"main_equipment_id", "sub_equipment_id"}
///                           reply: advanced_compose_equipments {"equipments": [equipment, ...]} (the candidates to pick from;
///                           the sign-in's advanced_compose_equipments has this shape, used_compose_equipments_id is [main, sub])
///   RetryAdvancedCompose    equipments/compose/advanced/retry
///                           reply: advanced_compose_equipments (new candidates)
///   ApplyAdvancedCompose    equipments/compose/advanced?equipment_id={picked}
///                           reply: equipment (the picked equipment, now the player's; the two composed are gone)
///   CancelAdvancedCompose   equipments/compose/advanced/cancel, body {"main_equipment_id", "sub_equipment_id"}
///                           reply: nothing read (the two equipments stay)
///   Reforge                 equipments/reforge, body {"equipment_id"}
///                           reply: equipment (with its new options; locked ones unchanged), gem (the gems after paying)
///   ChangeOptionLock        equipments/option/on-off, body {"equipment_id", "option_id"}
///                           reply: is_lock (the option's lock now)
///   Change                  heroes/{hero}/equipments/{equipment}
///                           reply: nothing read (the hero wears it, the one it wore goes back to the inventory)
/// </summary>
public static class EquipmentService
{
	private const string MainEquipmentIdKey = "main_equipment_id";
	private const string SubEquipmentIdKey = "sub_equipment_id";
	private const string EquipmentKey = "equipment";
	private const string AdvancedComposeEquipmentsKey = "advanced_compose_equipments";
	private const string CandidatesKey = "equipments";

	/// <summary>Whether the equipment may be enchanted further: below its grade's highest enchant level.</summary>
	public static bool CanEnchant(EquipmentData equipment)
	{
		return equipment != null && equipment.tableData != null && equipment.EnchantLevel < equipment.EnchantLevelMaximumLimit;
	}

	/// <summary>Whether the equipment's grade composes (the compose table has it).</summary>
	public static bool CanCompose(EquipmentData equipment)
	{
		return equipment != null && equipment.tableData != null && equipment.ComposeTableData != null;
	}

	/// <summary>Whether a hero wears the equipment of the id.</summary>
	public static bool CheckEquipping(int equipmentId)
	{
		EquipmentData equipment;
		return Player.Inventory.TryGetValue(equipmentId, out equipment) && equipment.OwnerID.HasValue;
	}

	/// <summary>Tries to enchant the equipment once; callback gets whether it reached the next level.</summary>
	public static void Enchant(int equipmentId, Action<bool> callback)
	{
		APIHelper.Enchant(equipmentId, json =>
		{
			PlayerData playerData = Player;
			EquipmentData equipment;
			if (!playerData.Inventory.TryGetValue(equipmentId, out equipment))
			{
				Debug.LogWarning("EquipmentService.Enchant: no equipment " + equipmentId);
				return;
			}

			// The materials are read before EnchantDataUpdate, from the equipment as it was when
			// the try was made. Reading them after the update could take another level's
			// materials.
			CSVData.EquipmentEnchantData enchantData = equipment.EnchantTableData;
			List<ItemBriefContext> materials = enchantData == null ? new List<ItemBriefContext>() : GetMaterials(enchantData.NeedMaterials);

			int previousLevel = equipment.EnchantLevel;
			int enchantLevel = json.GetNumber("enchant_level").ToIntSafe();
			// A level that stays the same counts as a failure. The materials are removed either
			// way.
			bool success = enchantLevel > previousLevel;

			equipment.EnchantDataUpdate(enchantLevel);
			if (success)
				playerData.EnchantEquipment();

			InventoryService.RemoveItems(materials);
			// A worn equipment changes its hero's stats, so HeroProperty listeners refresh only in
			// that case.
			if (equipment.OwnerID.HasValue)
				Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.HeroProperty);

			if (callback != null)
				callback(success);
		}, OnFailed);
	}

	/// <summary>Composes the two equipments into a new one; callback gets the new one.</summary>
	public static void Compose(int mainId, int subId, Action<ItemBriefContext> callback)
	{
		APIHelper.Compose(CreateComposeBody(mainId, subId), json =>
		{
			PlayerData playerData = Player;
			// This must run before the main equipment is removed: after removal the lookup finds
			// nothing and no materials would be taken.
			List<ItemBriefContext> materials = GetComposeMaterials(mainId);

			playerData.RemoveEquipment(mainId);
			playerData.RemoveEquipment(subId);
			InventoryService.RemoveItems(materials);

			// If the reply lacks the equipment, composed is null and the callback gets null.
			EquipmentData composed = AddEquipment(json.GetObject(EquipmentKey));
			playerData.ComposeEquipment();

			if (callback != null)
				callback(composed == null ? null : new ItemBriefContext(composed));
		}, OnFailed);
	}

	/// <summary>
	/// Starts an advanced compose of the two equipments, paying its compose scrolls: callback gets the two ids and the
	/// candidates to pick from. The two equipments stay until a candidate is applied or the compose is cancelled.
	/// </summary>
	public static void AdvancedCompose(int mainId, int subId, Action<int, int, IEnumerable<EquipmentItemContext>> callback)
	{
		APIHelper.AdvancedCompose(CreateComposeBody(mainId, subId), json =>
		{
			// The scroll amount is read from the main equipment, which stays in the inventory
			// until apply or cancel.
			InventoryService.RemoveItems(GetComposeScrolls(GetNeedComposeScrollAmount(mainId)));

			IEnumerable<EquipmentItemContext> candidates = GetAdvancedComposeResultEquipments(json.GetObject(AdvancedComposeEquipmentsKey));
			if (callback != null)
				callback(mainId, subId, candidates);
		}, OnFailed);
	}

	/// <summary>Draws new candidates of the pending advanced compose, paying its compose scrolls again.</summary>
	public static void RetryAdvancedCompose(int mainId, Action<IEnumerable<EquipmentItemContext>> callback)
	{
		APIHelper.RetryAdvancedCompose(json =>
		{
			// If the main equipment is no longer held, the amount is 0 and no scrolls are removed.
			InventoryService.RemoveItems(GetComposeScrolls(GetNeedComposeScrollAmount(mainId)));

			IEnumerable<EquipmentItemContext> candidates = GetAdvancedComposeResultEquipments(json.GetObject(AdvancedComposeEquipmentsKey));
			if (callback != null)
				callback(candidates);
		}, OnFailed);
	}

	/// <summary>Ends the pending advanced compose with the picked candidate, which replaces the two equipments.</summary>
	public static void ApplyAdvancedCompose(int mainId, int subId, int pickedId, Action callback)
	{
		// Only the picked id goes to the server; mainId and subId are used here only to update the
		// local inventory.
		APIHelper.ApplyAdvancedCompose(pickedId, json =>
		{
			PlayerData playerData = Player;

			playerData.RemoveEquipment(mainId);
			playerData.RemoveEquipment(subId);
			AddEquipment(json.GetObject(EquipmentKey));
			playerData.ComposeEquipment();

			if (callback != null)
				callback();
		}, OnFailed);
	}

	/// <summary>Gives up the pending advanced compose: the two equipments stay as they are.</summary>
	public static void CancelAdvancedCompose(int mainId, int subId, Action callback)
	{
		APIHelper.CancelAdvancedCompose(CreateComposeBody(mainId, subId), json =>
		{
			// Nothing of the reply is read, and the scrolls already removed are not given back
			// here.
			if (callback != null)
				callback();
		}, OnFailed);
	}

	/// <summary>The candidates of an advanced compose: {"equipments": [equipment, ...]}.</summary>
	public static IEnumerable<EquipmentItemContext> GetAdvancedComposeResultEquipments(JSONObject data)
	{
		List<EquipmentItemContext> candidates = new List<EquipmentItemContext>();

		JSONArray equipments = data == null ? null : data.GetArray(CandidatesKey);
		if (equipments == null)
			return candidates;

		for (int i = 0; i < equipments.Length; ++i)
		{
			// The candidates are only shown; none enters the inventory until one is applied.
			candidates.Add(new EquipmentItemContext(new EquipmentData(equipments[i].Obj), EquipmentItemContext.StatsPrintType.Info));
		}

		return candidates;
	}

	/// <summary>The compose scrolls that an advanced compose (or its retry) of the main equipment takes.</summary>
	public static int GetNeedComposeScrollAmount(int mainId)
	{
		EquipmentData main;
		if (!Player.Inventory.TryGetValue(mainId, out main) || main.tableData == null || main.ComposeTableData == null)
			return 0;

		return main.ComposeTableData.NeedComposeScroll;
	}

	/// <summary>The materials (of the player's own, by their amounts) that composing takes.</summary>
	public static IEnumerable<ItemBriefContext> GetEnchantMaterials(CSVData.EquipmentComposeData composeData)
	{
		return composeData == null ? new List<ItemBriefContext>() : GetMaterials(composeData.NeedMaterials);
	}

	/// <summary>Puts the equipment on the hero, in its weapon or accessory slot.</summary>
	public static void Change(int heroId, int equipmentId, bool isWeapon, Action callback)
	{
		APIHelper.HeroEquipmentPutOn(heroId, equipmentId, json =>
		{
			HirableHeroData hero = Player.GetHirableCharacterDataByID(heroId);
			if (hero != null)
			{
				if (isWeapon)
					hero.SetEquipWeaponId(equipmentId);
				else
					hero.SetEquipAccessoryId(equipmentId);
			}

			// Inventory listeners are told even when the hero isn't found locally.
			Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.InventoryChanged);

			if (callback != null)
				callback();
		}, OnFailed);
	}

	/// <summary>Rolls the equipment's unlocked options anew, for gems.</summary>
	public static void Reforge(EquipmentData equipment, Action callback)
	{
		APIHelper.ReforgeEquipment(equipment.ID, json =>
		{
			PlayerData playerData = Player;

			JSONObject reforgedJson = json.GetObject(EquipmentKey);
			if (reforgedJson != null)
				ApplyReforgedOptions(equipment.ID, new EquipmentData(reforgedJson));

			if (json.ContainsKey("gem"))
				playerData.SetGem(json.GetNumber("gem"));

			if (callback != null)
				callback();
		}, OnFailed);
	}

	/// <summary>Locks or unlocks the option (a locked option keeps its value when the equipment is reforged).</summary>
	public static void ChangeOptionLock(EquipmentData equipment, AdditionalOptionData option, Action callback)
	{
		APIHelper.ChangeLockEquipmentOption(equipment.ID, option.MetadataID, json =>
		{
			option.IsLock = json.GetBoolean("is_lock");

			if (callback != null)
				callback();
		}, OnFailed);
	}

	private static PlayerData Player
	{
		get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
	}

	private static JSONObject CreateComposeBody(int mainId, int subId)
	{
		JSONObject body = new JSONObject();
		// The ids go in as JSON numbers, which are doubles.
		body.Add(MainEquipmentIdKey, (double)mainId);
		body.Add(SubEquipmentIdKey, (double)subId);
		return body;
	}

	// the player's materials of the metadata ids, each by the amount asked
	private static List<ItemBriefContext> GetMaterials(Dictionary<string, int> needMaterials)
	{
		PlayerData playerData = Player;
		List<ItemBriefContext> materials = new List<ItemBriefContext>();

		if (needMaterials == null)
			return materials;

		foreach (KeyValuePair<string, int> need in needMaterials)
		{
			// Each context pairs the metadata id and amount with the player's own material id for
			// that metadata.
			materials.Add(new ItemBriefContext(new MaterialData(need.Key, need.Value, playerData.GetMaterialIdByMetadataId(need.Key))));
		}

		return materials;
	}

	private static List<ItemBriefContext> GetComposeMaterials(int mainId)
	{
		EquipmentData main;
		if (!Player.Inventory.TryGetValue(mainId, out main) || main.tableData == null)
			return new List<ItemBriefContext>();

		return GetEnchantMaterials(main.ComposeTableData).ToList();
	}

	private static List<ItemBriefContext> GetComposeScrolls(int amount)
	{
		Dictionary<string, int> scrolls = new Dictionary<string, int>();
		// A zero or negative amount leaves the dictionary empty, so nothing is removed.
		if (amount > 0)
			scrolls[MaterialData.SCROLL_ID] = amount;

		return GetMaterials(scrolls);
	}

	// adds the equipment of the reply to the inventory (new, InventoryChanged) and gives it
	private static EquipmentData AddEquipment(JSONObject equipmentJson)
	{
		if (equipmentJson == null)
		{
			Debug.LogWarning("EquipmentService: a reply without its equipment");
			return null;
		}

		PlayerData playerData = Player;
		playerData.AddEquipment(equipmentJson);

		EquipmentData equipment;
		// The entry is looked up by the reply's id; the result is null if none was added under
		// that id.
		playerData.Inventory.TryGetValue(equipmentJson.GetNumber("id").ToIntSafe(), out equipment);
		return equipment;
	}

	// The reforged options go into the equipment the player holds (the dialogs keep it and its option list); when
	// their count changed, the reforged equipment takes its place. A hero wearing it takes up the new options.
	private static void ApplyReforgedOptions(int equipmentId, EquipmentData reforged)
	{
		PlayerData playerData = Player;

		EquipmentData equipment;
		if (!playerData.Inventory.TryGetValue(equipmentId, out equipment))
			return;

		// With the same option count, the option entries are copied into the held array, so the
		// dialogs' references to the equipment and its option list stay current. A null held list
		// or a changed count takes the replacement path instead.
		if (equipment.AdditionalOptions != null && reforged.AdditionalOptions.Length == equipment.AdditionalOptions.Length)
		{
			for (int i = 0; i < reforged.AdditionalOptions.Length; ++i)
			{
				equipment.AdditionalOptions[i] = reforged.AdditionalOptions[i];
			}
		}
		else
		{
			// The replacement keeps the held equipment's new flag and owner.
			reforged.IsNew = equipment.IsNew;
			reforged.OwnerID = equipment.OwnerID;
			playerData.Inventory[equipmentId] = reforged;
			equipment = reforged;
		}

		if (!equipment.OwnerID.HasValue || equipment.tableData == null)
			return;

		HirableHeroData owner = playerData.GetHirableCharacterDataByID(equipment.OwnerID.Value);
		if (owner == null)
			return;

		// Setting the same id again on the weapon or accessory slot, chosen by the table type,
		// makes the wearing hero take up the new options.
		if (equipment.tableData.Type == CSVData.EquipmentData.EquipmentType.WEAPON)
			owner.SetEquipWeaponId(equipment.ID);
		else
			owner.SetEquipAccessoryId(equipment.ID);
	}

	private static void OnFailed(JSONObject json)
	{
		// Only a warning is logged. No callback of the request is called on failure, so callers
		// waiting on one get nothing.
		Debug.LogWarning("EquipmentService: the server refused: " + (json == null ? string.Empty : json.ToString()));
	}
}
