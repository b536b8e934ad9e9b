using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using Ignite.DataBind.Data;
using UnityEngine;

/// <summary>
/// The inventory's items as the item dialogs use them up: consuming a consumable, dismantling items.
///
/// Consume: consumables/{id} (one of it is used up)
///   reply: buff_remain_times {"buff id": seconds}  (optional) the game property buffs it started, each's remaining time now
///                                                  (as the sign-in's user_property.buff_remain_times)
///          rewards [reward, ...]                   (optional) what it gave, as MainGameManager.GetReward reads them
/// Dismantle: dismantle, body {"equipments": [id, ...], "materials": [{"id", "count"}], "consumables": [{"id", "count"}]}
///   reply: result {"materials": [{"id", "metadata_id", "count"}], "consumables": [{"id", "metadata_id", "count"}],
///                  "equipments": [equipment], "currency": [{"type", "count"}]}
///          what dismantling gave, by kind (each key optional): a material's or consumable's count is the amount gained;
///          a currency's type is its lower-cased name (gem, rune_stone, ancient_coin, honor_coin) and count the player's
///          balance after it (ItemBriefContext shows the gain, PlayerData.SetCurrencyWrapper sets the balance).
/// </summary>
public static class ItemService
{
	private const string EquipmentsKey = "equipments";
	private const string MaterialsKey = "materials";
	private const string ConsumablesKey = "consumables";
	private const string CurrencyKey = "currency";

	/// <summary>Uses up one of the consumable; callback gets what it gave (empty when it only started buffs).</summary>
	public static void Consume(int consumableId, Action<RewardStruct[]> callback)
	{
		APIHelper.Consume(consumableId, json =>
		{
			PlayerData playerData = Player;
			playerData.RemoveConsumable(consumableId, 1);

			JSONObject buffRemainTimes = json.GetObject("buff_remain_times");
			if (buffRemainTimes != null)
			{
				foreach (KeyValuePair<string, JSONValue> buff in buffRemainTimes)
				{
					int buffId;
					if (int.TryParse(buff.Key, out buffId) && Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas.ContainsKey(buffId))
						playerData.AddNormalItemBuff(buffId, buff.Value.Number);
				}
				playerData.ApplyNormalItemBuff();
			}

			List<RewardStruct> rewards = json.ContainsKey("rewards")
				? Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(json)
				: new List<RewardStruct>();

			Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.InventoryChanged);

			if (callback != null)
				callback(rewards.ToArray());
		}, OnFailed);
	}

	/// <summary>Dismantles the items (equipment, stacks of consumables and materials); callback gets what it gave.</summary>
	public static void Dismantle(IEnumerable<ItemBriefContext> items, Action<IEnumerable<ItemBriefContext>> callback)
	{
		// the items may be a query over the inventory's slots, which the inventory's change refills
		List<ItemBriefContext> targets = items.Where(item => item != null).ToList();

		List<int> equipmentIds = new List<int>();
		Dictionary<int, int> materialCounts = new Dictionary<int, int>();
		Dictionary<int, int> consumableCounts = new Dictionary<int, int>();
		foreach (ItemBriefContext item in targets)
		{
			switch (item.Type)
			{
				case ItemBriefType.Weapon:
				case ItemBriefType.Accessory:
					if (!equipmentIds.Contains(item.Id))
						equipmentIds.Add(item.Id);
					break;
				case ItemBriefType.Material:
					AddCount(materialCounts, item.Id, item.Count);
					break;
				case ItemBriefType.Consumable:
					AddCount(consumableCounts, item.Id, item.Count);
					break;
			}
		}

		JSONObject body = new JSONObject();
		JSONArray equipments = new JSONArray();
		foreach (int id in equipmentIds)
		{
			equipments.Add((double)id);
		}
		body.Add(EquipmentsKey, equipments);
		body.Add(MaterialsKey, CreateCountArray(materialCounts));
		body.Add(ConsumablesKey, CreateCountArray(consumableCounts));

		APIHelper.Dismantle(body, json =>
		{
			PlayerData playerData = Player;

			foreach (int id in equipmentIds)
			{
				playerData.RemoveEquipment(id);
			}
			foreach (KeyValuePair<int, int> material in materialCounts)
			{
				playerData.RemoveMaterial(material.Key, material.Value);
			}
			foreach (KeyValuePair<int, int> consumable in consumableCounts)
			{
				playerData.RemoveConsumable(consumable.Key, consumable.Value);
			}

			List<ItemBriefContext> rewards = new List<ItemBriefContext>();
			JSONObject result = json.GetObject("result");
			if (result != null)
			{
				foreach (KeyValuePair<string, JSONValue> kind in result)
				{
					if (kind.Value.Array == null)
						continue;

					foreach (JSONValue reward in kind.Value.Array)
					{
						// the brief first: a currency's shows what it adds to the balance not yet set
						rewards.Add(new ItemBriefContext(kind.Key, reward.Obj));
						AddReward(playerData, kind.Key, reward.Obj);
					}
				}
			}

			Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.InventoryChanged);

			if (callback != null)
				callback(rewards);
		}, OnFailed);
	}

	/// <summary>The kinds of reward that dismantling the items may give (from their DismantleIds in the reward table), once each.</summary>
	public static IEnumerable<ItemBriefContext> GetKindsOfDismantleReward(IEnumerable<ItemBriefContext> items)
	{
		List<ItemBriefContext> kinds = new List<ItemBriefContext>();
		HashSet<string> seen = new HashSet<string>();
		CSVData csvData = Singleton.Normal<CSVData>.Instance;

		foreach (ItemBriefContext item in items.Where(item => item != null && item.DismantleIds != null).ToList())
		{
			foreach (string dismantleId in item.DismantleIds)
			{
				CSVData.RewardData rewardData = csvData.GetRewardData(dismantleId);
				if (rewardData == null || rewardData.Type == null)
					continue;

				for (int i = 0; i < rewardData.Type.Length; ++i)
				{
					string type = rewardData.Type[i];
					string name = rewardData.Name != null && i < rewardData.Name.Length ? rewardData.Name[i] : string.Empty;
					if (!seen.Add(type + "/" + name))
						continue;

					ItemBriefContext kind = CreateRewardKind(type, name);
					if (kind != null)
						kinds.Add(kind);
				}
			}
		}

		return kinds;
	}

	private static PlayerData Player
	{
		get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
	}

	private static void AddCount(Dictionary<int, int> counts, int id, int count)
	{
		int current;
		counts.TryGetValue(id, out current);
		counts[id] = current + count;
	}

	private static JSONArray CreateCountArray(Dictionary<int, int> counts)
	{
		JSONArray array = new JSONArray();
		foreach (KeyValuePair<int, int> count in counts)
		{
			JSONObject entry = new JSONObject();
			entry.Add("id", (double)count.Key);
			entry.Add("count", (double)count.Value);
			array.Add(entry);
		}
		return array;
	}

	private static void AddReward(PlayerData playerData, string kind, JSONObject reward)
	{
		switch (kind)
		{
			case MaterialsKey:
				playerData.AddMaterial(reward);
				break;
			case ConsumablesKey:
				playerData.AddConsumable(reward);
				break;
			case EquipmentsKey:
				playerData.AddEquipment(reward);
				break;
			default:
				playerData.SetCurrencyWrapper(reward);
				break;
		}
	}

	// a reward table entry's kind (its type and name) as an item brief without an amount
	private static ItemBriefContext CreateRewardKind(string type, string name)
	{
		switch (type)
		{
			case "material":
				return Singleton.Normal<CSVData>.Instance.GetMaterialDataByID(name) == null ? null : new ItemBriefContext(new MaterialData(name));
			case "consumable":
			{
				int metadataId;
				if (!int.TryParse(name, out metadataId) || Singleton.Normal<CSVData>.Instance.GetConsumableDataByID(metadataId) == null)
					return null;
				return new ItemBriefContext(new ConsumableData(metadataId));
			}
			case "equipment":
			{
				int metadataId;
				if (!int.TryParse(name, out metadataId) || Singleton.Normal<CSVData>.Instance.GetEquipmentDataById(metadataId) == null)
					return null;
				JSONObject equipment = new JSONObject();
				equipment.Add("id", -1d);
				equipment.Add("metadata_id", (double)metadataId);
				return new ItemBriefContext(new EquipmentData(equipment));
			}
			default:
			{
				// a currency: gem, gold, rune_stone, ancient_coin, honor_coin, dungeon_ticket, league_ticket
				switch (EnumUtility.ParseSafe(type, RewardStruct.RewardType.NONE))
				{
					case RewardStruct.RewardType.GEM:
					case RewardStruct.RewardType.GOLD:
					case RewardStruct.RewardType.RUNE_STONE:
					case RewardStruct.RewardType.ANCIENT_COIN:
					case RewardStruct.RewardType.HONOR_COIN:
					case RewardStruct.RewardType.DUNGEON_TICKET:
					case RewardStruct.RewardType.LEAGUE_TICKET:
						return new ItemBriefContext(type, 0);
					default:
						return null;
				}
			}
		}
	}

	private static void OnFailed(JSONObject json)
	{
		Debug.LogWarning("ItemService: the server refused: " + (json == null ? string.Empty : json.ToString()));
	}
}
