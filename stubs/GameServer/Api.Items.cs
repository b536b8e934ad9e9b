// Stand-in for the game's server: the inventory's calls (EquipmentService, InventoryService, ItemService and the legacy
// inventory, as APIHelper builds them). An equipment in a reply is as the sign-in's updated_equipments carries it.
//
//   GET  inventory/increase-max-slot?cost=      -> inventory_slot, gem           InventorySlotStep more slots, for gems
//   POST dismantle {equipments, materials, consumables}
//                                               -> result {materials, consumables, equipments, currency}
//   POST equipments/{id}/enchant                -> enchant_level                 takes the enchant step's materials
//   GET  equipments/{id}/enchant?count=         -> enchant_level, rune_stone     the legacy inventory's enchant
//   POST equipments/compose {main_equipment_id, sub_equipment_id}       -> equipment
//   POST equipments/compose/advanced {main_equipment_id, sub_equipment_id}
//                                               -> advanced_compose_equipments {equipments}   candidates, for scrolls
//   POST equipments/compose/advanced/retry      -> advanced_compose_equipments  new candidates, for scrolls
//   GET  equipments/compose/advanced?equipment_id=                      -> equipment  the picked candidate
//   POST equipments/compose/advanced/cancel {main_equipment_id, sub_equipment_id}
//   POST consumables/{id}                       -> buff_remain_times{}, rewards[] one used up: its reward
//   GET  equipments/auto-dismantle              -> result {get_route, grade}
//   POST equipments/auto-dismantle {get_route, grade}
//   POST equipments/reforge {equipment_id}      -> equipment, gem                unlocked options drawn anew
//   POST equipments/option/on-off {equipment_id, option_id}             -> is_lock
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class AdvancedComposeState
	{
		public int MainId { get; set; }
		public int SubId { get; set; }
		public List<EquipmentState> Candidates { get; set; } = new List<EquipmentState>();
	}

	public sealed partial class PlayerState
	{
		/// <summary>The advanced compose waiting for a candidate to be picked; null when none waits.</summary>
		public AdvancedComposeState AdvancedCompose { get; set; }
		/// <summary>The routes (battle, lottery, mail) and grades of the equipment drops dismantled at once.</summary>
		public List<string> AutoDismantleRoutes { get; set; } = new List<string>();
		public List<int> AutoDismantleGrades { get; set; } = new List<int>();
	}

	public sealed partial class Api
	{
		// the inventory's slots grow by a step of 6 for the client's price (InventoryService.GetExtendCost): the base
		// price (ConstantValue.IncreaseUsableInventorySlotCost) once for each step past the first two
		const int InventorySlotStep = 6;
		const int InventorySlotIncreaseBaseCost = 50;
		const string ComposeScroll = "compose_scroll";
		const int AdvancedComposeCandidates = 3;
		static readonly string[] AutoDismantleRouteNames = { "battle", "lottery", "mail" };

		// a new player's items beside the starting hero's: equipment (metadata ids), materials and consumables
		static readonly int[] StartingEquipments = { 1001, 1001, 1001, 1001, 1002, 2002 };
		static readonly Dictionary<string, int> StartingMaterials = new Dictionary<string, int> { { "enchant_stone", 20 }, { ComposeScroll, 5 } };
		static readonly Dictionary<string, int> StartingConsumables = new Dictionary<string, int> { { "3", 2 } };

		partial void AddItemHandlers()
		{
			_handlers.Add("GET inventory/increase-max-slot", IncreaseInventorySlot);
			_handlers.Add("POST dismantle", Dismantle);
			_handlers.Add("POST equipments/{}/enchant", Enchant);
			_handlers.Add("GET equipments/{}/enchant", LegacyEnchant);
			_handlers.Add("POST equipments/compose", Compose);
			_handlers.Add("POST equipments/compose/advanced", AdvancedCompose);
			_handlers.Add("POST equipments/compose/advanced/retry", RetryAdvancedCompose);
			_handlers.Add("GET equipments/compose/advanced", ApplyAdvancedCompose);
			_handlers.Add("POST equipments/compose/advanced/cancel", CancelAdvancedCompose);
			_handlers.Add("POST consumables/{}", Consume);
			_handlers.Add("GET equipments/auto-dismantle", GetAutoDismantle);
			_handlers.Add("POST equipments/auto-dismantle", SetAutoDismantle);
			_handlers.Add("POST equipments/reforge", Reforge);
			_handlers.Add("POST equipments/option/on-off", ChangeOptionLock);
		}

		partial void AddStartingItems(PlayerState player)
		{
			foreach (var metadataId in StartingEquipments) player.Equipments.Add(NewEquipment(metadataId));
			foreach (var material in StartingMaterials) AddStack(player.Materials, material.Key, material.Value);
			foreach (var consumable in StartingConsumables) AddStack(player.Consumables, consumable.Key, consumable.Value);
		}

		/// <summary>The sign-in's pending advanced compose: its candidates and [main, sub].</summary>
		partial void AddSignInItems(PlayerState player, JsonObject reply)
		{
			if (player.AdvancedCompose == null) return;
			reply["advanced_compose_equipments"] = CandidatesJson(player.AdvancedCompose);
			reply["used_compose_equipments_id"] = new JsonArray(player.AdvancedCompose.MainId, player.AdvancedCompose.SubId);
		}

		/// <summary>GET inventory/increase-max-slot?cost=N: InventorySlotStep more usable slots, up to inventory_max_slot.</summary>
		JsonObject IncreaseInventorySlot(PlayerState player, Server.Request request)
		{
			var cost = InventorySlotIncreaseBaseCost * (player.InventorySlot / InventorySlotStep - 1);
			if (QueryInt(request, "cost") != cost) throw new ApiError(InvalidRequest, "the slots cost " + cost);
			if (player.InventorySlot + InventorySlotStep > _tables.ConstantInt("inventory_max_slot")) throw new ApiError(NotMeetingTheRequirements, "the inventory has its most slots");
			Charge(player, "gem", cost);
			player.InventorySlot += InventorySlotStep;
			return new JsonObject { ["inventory_slot"] = player.InventorySlot, ["gem"] = player.GetCurrency("gem") };
		}

		/// <summary>
		/// POST dismantle {"equipments": [id], "materials": [{id, count}], "consumables": [{id, count}]}: the items go, and
		/// their dismantle rewards come in (an equipment's from its grade's and level's enchant row, a stack's from its
		/// table row, for each one dismantled). result: the materials and consumables gained ({id, metadata_id, count}),
		/// the equipments gained, the currencies gained ({type, count: the balance after}).
		/// </summary>
		JsonObject Dismantle(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			var rewards = new List<string>();
			var equipments = GetIntList(body, "equipments").Distinct().Select(id => OwnEquipment(player, id)).ToList();
			foreach (var equipment in equipments)
			{
				if (equipment.HeroId != 0) throw new ApiError(InvalidRequest, "a hero wears equipment " + equipment.Id);
				rewards.AddRange(_tables.GetEnchantStep(_tables.GetEquipment(equipment.MetadataId).Grade, equipment.EnchantLevel).DismantleIds);
			}
			var materials = StackCounts(body, "materials", player.Materials);
			var consumables = StackCounts(body, "consumables", player.Consumables);
			foreach (var taken in materials)
				for (int i = 0; i < taken.Value; ++i) rewards.AddRange(_tables.MaterialDismantleIds[taken.Key.MetadataId]);
			foreach (var taken in consumables)
				for (int i = 0; i < taken.Value; ++i) rewards.AddRange(_tables.ConsumableDismantleIds[taken.Key.MetadataId]);

			foreach (var equipment in equipments) player.Equipments.Remove(equipment);
			foreach (var taken in materials.Concat(consumables)) taken.Key.Count -= taken.Value;

			var gained = new Dictionary<string, JsonArray>
			{
				["materials"] = new JsonArray(), ["consumables"] = new JsonArray(), ["equipments"] = new JsonArray(), ["currency"] = new JsonArray(),
			};
			var currencies = new HashSet<string>();
			var stacks = new Dictionary<ItemStackState, int>();
			foreach (var entry in rewards.SelectMany(name => _tables.Rewards[name]))
			{
				switch (entry.Type)
				{
					case "material":
					case "consumable":
						var stack = AddStack(entry.Type == "material" ? player.Materials : player.Consumables, entry.Name, (int)entry.Amount);
						int before;
						stacks.TryGetValue(stack, out before);
						stacks[stack] = before + (int)entry.Amount;
						break;
					case "equipment":
						var equipment = NewEquipment(int.Parse(entry.Name));
						player.Equipments.Add(equipment);
						gained["equipments"].Add(EquipmentJson(equipment));
						break;
					default:
						Give(player, new List<Tables.RewardEntry> { entry });
						currencies.Add(entry.Type);
						break;
				}
			}
			foreach (var stack in stacks)
			{
				var consumable = player.Consumables.Contains(stack.Key);
				gained[consumable ? "consumables" : "materials"].Add(StackJson(stack.Key, consumable, stack.Value));
			}
			foreach (var currency in currencies) gained["currency"].Add(new JsonObject { ["type"] = currency, ["count"] = player.GetCurrency(currency) });

			var result = new JsonObject();
			foreach (var kind in gained) result[kind.Key] = kind.Value;
			return new JsonObject { ["result"] = result };
		}

		/// <summary>POST equipments/{id}/enchant: takes the enchant step's materials and tries once, at its success rate.</summary>
		JsonObject Enchant(PlayerState player, Server.Request request)
		{
			var equipment = OwnEquipment(player, ArgInt(request, 0));
			var grade = _tables.GetEquipment(equipment.MetadataId).Grade;
			if (equipment.EnchantLevel >= _tables.MaxEnchantLevel(grade)) throw new ApiError(NotMeetingTheRequirements, "the equipment is at its highest enchant level");
			var step = _tables.GetEnchantStep(grade, equipment.EnchantLevel);
			TakeMaterials(player, step.Materials);
			if (_random.NextDouble() * 100 < step.SuccessRate) equipment.EnchantLevel++;
			return new JsonObject { ["enchant_level"] = equipment.EnchantLevel };
		}

		/// <summary>GET equipments/{id}/enchant?count=N: the legacy inventory's enchant, N levels for rune stones (the
		/// equipment's BaseEnchantCost a level).</summary>
		JsonObject LegacyEnchant(PlayerState player, Server.Request request)
		{
			var equipment = OwnEquipment(player, ArgInt(request, 0));
			var count = QueryInt(request, "count");
			var table = _tables.GetEquipment(equipment.MetadataId);
			if (count < 1 || equipment.EnchantLevel + count > _tables.MaxEnchantLevel(table.Grade)) throw new ApiError(NotMeetingTheRequirements, "past the highest enchant level");
			Charge(player, "rune_stone", (double)table.BaseEnchantCost * count);
			equipment.EnchantLevel += count;
			return new JsonObject { ["enchant_level"] = equipment.EnchantLevel, ["rune_stone"] = player.GetCurrency("rune_stone") };
		}

		/// <summary>POST equipments/compose {main_equipment_id, sub_equipment_id}: the two go, for the compose materials,
		/// and an equipment of the next grade and the same kind comes.</summary>
		JsonObject Compose(PlayerState player, Server.Request request)
		{
			EquipmentState main, sub;
			var rule = ComposeRuleOf(player, Body(request), out main, out sub);
			TakeMaterials(player, rule.Materials);
			var composed = NewEquipment(Draw(ComposeResults(main), 1)[0]);
			player.Equipments.Remove(main);
			player.Equipments.Remove(sub);
			player.Equipments.Add(composed);
			return new JsonObject { ["equipment"] = EquipmentJson(composed) };
		}

		/// <summary>POST equipments/compose/advanced {main_equipment_id, sub_equipment_id}: for the compose scrolls,
		/// candidates of the next grade to pick one from; the two stay until one is applied.</summary>
		JsonObject AdvancedCompose(PlayerState player, Server.Request request)
		{
			if (player.AdvancedCompose != null) throw new ApiError(InvalidRequest, "an advanced compose waits");
			EquipmentState main, sub;
			var rule = ComposeRuleOf(player, Body(request), out main, out sub);
			TakeMaterials(player, new Dictionary<string, int> { { ComposeScroll, rule.Scrolls } });
			player.AdvancedCompose = new AdvancedComposeState { MainId = main.Id, SubId = sub.Id, Candidates = DrawCandidates(main) };
			return new JsonObject { ["advanced_compose_equipments"] = CandidatesJson(player.AdvancedCompose) };
		}

		/// <summary>POST equipments/compose/advanced/retry: new candidates for the scrolls again.</summary>
		JsonObject RetryAdvancedCompose(PlayerState player, Server.Request request)
		{
			var pending = PendingCompose(player);
			var main = OwnEquipment(player, pending.MainId);
			TakeMaterials(player, new Dictionary<string, int> { { ComposeScroll, _tables.ComposeRules[_tables.GetEquipment(main.MetadataId).Grade].Scrolls } });
			pending.Candidates = DrawCandidates(main);
			return new JsonObject { ["advanced_compose_equipments"] = CandidatesJson(pending) };
		}

		/// <summary>GET equipments/compose/advanced?equipment_id=: the picked candidate replaces the two, for the compose materials.</summary>
		JsonObject ApplyAdvancedCompose(PlayerState player, Server.Request request)
		{
			var pending = PendingCompose(player);
			var picked = pending.Candidates.FirstOrDefault(c => c.Id == QueryInt(request, "equipment_id"));
			if (picked == null) throw new ApiError(InvalidRequest, "no such candidate");
			var main = OwnEquipment(player, pending.MainId);
			TakeMaterials(player, _tables.ComposeRules[_tables.GetEquipment(main.MetadataId).Grade].Materials);
			player.Equipments.Remove(main);
			player.Equipments.Remove(OwnEquipment(player, pending.SubId));
			player.Equipments.Add(picked);
			player.AdvancedCompose = null;
			return new JsonObject { ["equipment"] = EquipmentJson(picked) };
		}

		/// <summary>POST equipments/compose/advanced/cancel {main_equipment_id, sub_equipment_id}: the two stay; the scrolls are spent.</summary>
		JsonObject CancelAdvancedCompose(PlayerState player, Server.Request request)
		{
			var pending = PendingCompose(player);
			var body = Body(request);
			if ((int)GetNumber(body, "main_equipment_id") != pending.MainId || (int)GetNumber(body, "sub_equipment_id") != pending.SubId)
				throw new ApiError(InvalidRequest, "not the waiting compose");
			player.AdvancedCompose = null;
			return new JsonObject();
		}

		/// <summary>POST consumables/{id}: one of the stack is used up for its reward (reward.csv reward_consumable_{metadata id}).</summary>
		JsonObject Consume(PlayerState player, Server.Request request)
		{
			var stack = player.Consumables.FirstOrDefault(c => c.Id == ArgInt(request, 0) && c.Count > 0);
			if (stack == null) throw new ApiError(InvalidRequest, "no such consumable");
			var reward = "reward_consumable_" + stack.MetadataId;
			if (!_tables.Rewards.ContainsKey(reward)) throw new ApiError(InvalidRequest, "consumable " + stack.MetadataId + " gives nothing when used");
			stack.Count--;
			return new JsonObject { ["buff_remain_times"] = new JsonObject(), ["rewards"] = new JsonArray(Give(player, reward).ToArray()) };
		}

		JsonObject GetAutoDismantle(PlayerState player, Server.Request request)
		{
			return new JsonObject
			{
				["result"] = new JsonObject
				{
					["get_route"] = new JsonArray(player.AutoDismantleRoutes.Select(r => (JsonNode)r).ToArray()),
					["grade"] = new JsonArray(player.AutoDismantleGrades.Select(g => (JsonNode)g).ToArray()),
				},
			};
		}

		JsonObject SetAutoDismantle(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			var routes = GetList(body, "get_route", n => n.GetValue<string>()).Distinct().ToList();
			var grades = GetIntList(body, "grade").Distinct().ToList();
			if (routes.Any(r => !AutoDismantleRouteNames.Contains(r))) throw new ApiError(InvalidRequest, "an unknown route");
			if (grades.Any(g => !_tables.Equipments.Any(e => e.Grade == g))) throw new ApiError(InvalidRequest, "an unknown grade");
			player.AutoDismantleRoutes = routes;
			player.AutoDismantleGrades = grades;
			return new JsonObject();
		}

		/// <summary>POST equipments/reforge {equipment_id}: for equipment_reforge_cost gems, each unlocked option is drawn
		/// anew from the equipment's option group (no option twice); locked ones stay.</summary>
		JsonObject Reforge(PlayerState player, Server.Request request)
		{
			var equipment = OwnEquipment(player, (int)GetNumber(Body(request), "equipment_id"));
			if (equipment.Options.Count == 0) throw new ApiError(InvalidRequest, "the equipment has no options");
			Charge(player, "gem", _tables.ConstantInt("equipment_reforge_cost"));
			var group = _tables.GetEquipment(equipment.MetadataId).OptionGroup;
			for (int i = 0; i < equipment.Options.Count; ++i)
			{
				if (equipment.Options[i].IsLock) continue;
				var others = equipment.Options.Where((o, j) => j != i).Select(o => o.MetadataId).ToList();
				equipment.Options[i] = DrawOption(group, others);
			}
			return new JsonObject { ["equipment"] = EquipmentJson(equipment), ["gem"] = player.GetCurrency("gem") };
		}

		/// <summary>POST equipments/option/on-off {equipment_id, option_id}: the option's lock turns over.</summary>
		JsonObject ChangeOptionLock(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			var equipment = OwnEquipment(player, (int)GetNumber(body, "equipment_id"));
			var option = equipment.Options.FirstOrDefault(o => o.MetadataId == (int)GetNumber(body, "option_id"));
			if (option == null) throw new ApiError(InvalidRequest, "the equipment has no such option");
			option.IsLock = !option.IsLock;
			return new JsonObject { ["is_lock"] = option.IsLock };
		}

		/// <summary>Gives a reward entry of an item (reward.csv types material, consumable, equipment; Name its metadata id)
		/// as MainGameManager.GetReward reads it; null for an entry of another type. An equipment that comes by a route
		/// and of a grade the player's auto-dismantle options name is dismantled at once: its dismantle rewards instead.</summary>
		JsonNode GiveItem(PlayerState player, Tables.RewardEntry entry, string route)
		{
			switch (entry.Type)
			{
				case "material":
				case "consumable":
					var stack = AddStack(entry.Type == "material" ? player.Materials : player.Consumables, entry.Name, (int)entry.Amount);
					return new JsonObject
					{
						["type"] = entry.Type + "s", ["id"] = entry.Name, ["amount"] = entry.Amount,
						["item"] = StackJson(stack, entry.Type == "consumable", (int)entry.Amount),
					};
				case "equipment":
					var metadataId = int.Parse(entry.Name);
					var grade = _tables.GetEquipment(metadataId).Grade;
					var reward = new JsonObject { ["type"] = "equipments", ["id"] = metadataId, ["amount"] = 1 };
					if (player.AutoDismantleRoutes.Contains(route) && player.AutoDismantleGrades.Contains(grade))
					{
						var dismantled = _tables.GetEnchantStep(grade, 0).DismantleIds.SelectMany(name => Give(player, name));
						reward["auto_dismantle"] = new JsonObject { ["rewards"] = new JsonArray(dismantled.ToArray()) };
						return reward;
					}
					var equipment = NewEquipment(metadataId);
					player.Equipments.Add(equipment);
					reward["item"] = EquipmentJson(equipment);
					return reward;
			}
			return null;
		}

		#region Item helpers

		static EquipmentState OwnEquipment(PlayerState player, int id)
		{
			var equipment = player.Equipments.FirstOrDefault(e => e.Id == id);
			if (equipment == null) throw new ApiError(InvalidRequest, "the player has no equipment " + id);
			return equipment;
		}

		/// <summary>A new equipment of the table's row, with its count of options drawn from its option group.</summary>
		EquipmentState NewEquipment(int metadataId)
		{
			var table = _tables.GetEquipment(metadataId);
			var equipment = new EquipmentState { Id = _players.NextId(), MetadataId = metadataId };
			var count = _random.Next(table.OptionCountMin, table.OptionCountMax + 1);
			for (int i = 0; i < count; ++i) equipment.Options.Add(DrawOption(table.OptionGroup, equipment.Options.Select(o => o.MetadataId).ToList()));
			return equipment;
		}

		/// <summary>An option of the group that isn't one of the taken, its value drawn between the row's bounds.</summary>
		EquipmentOptionState DrawOption(string group, List<int> taken)
		{
			var options = _tables.EquipmentOptions.Where(o => o.Group == group && !taken.Contains(o.Id)).ToList();
			var option = options[_random.Next(options.Count)];
			var value = Math.Round(option.ValueMin + _random.NextDouble() * (option.ValueMax - option.ValueMin), 1);
			return new EquipmentOptionState { MetadataId = option.Id, Value = value };
		}

		/// <summary>The stack of the metadata id with count more (a new stack when the player has none).</summary>
		ItemStackState AddStack(List<ItemStackState> stacks, string metadataId, int count)
		{
			var stack = stacks.FirstOrDefault(s => s.MetadataId == metadataId);
			if (stack == null) stacks.Add(stack = new ItemStackState { Id = _players.NextId(), MetadataId = metadataId });
			stack.Count += count;
			return stack;
		}

		static JsonObject StackJson(ItemStackState stack, bool consumable, int count)
		{
			return new JsonObject
			{
				["id"] = stack.Id, ["metadata_id"] = consumable ? (JsonNode)int.Parse(stack.MetadataId) : stack.MetadataId, ["count"] = count,
			};
		}

		/// <summary>The stacks a body's list names ({id, count}) with the counts taken; refused where a stack holds fewer.</summary>
		static Dictionary<ItemStackState, int> StackCounts(JsonObject body, string key, List<ItemStackState> stacks)
		{
			var counts = new Dictionary<ItemStackState, int>();
			if (!body.ContainsKey(key)) return counts;
			foreach (var pair in GetList(body, key, n => n.AsObject()))
			{
				var stack = stacks.FirstOrDefault(s => s.Id == (int)GetNumber(pair, "id"));
				var count = (int)GetNumber(pair, "count");
				int before = 0;
				if (stack != null) counts.TryGetValue(stack, out before);
				if (stack == null || count < 1 || stack.Count < before + count) throw new ApiError(InvalidRequest, "the player doesn't hold these " + key);
				counts[stack] = before + count;
			}
			return counts;
		}

		/// <summary>Takes the materials (metadata id -> amount); refused when the player holds fewer.</summary>
		static void TakeMaterials(PlayerState player, Dictionary<string, int> materials)
		{
			foreach (var need in materials)
				if (player.Materials.Where(m => m.MetadataId == need.Key).Sum(m => m.Count) < need.Value)
					throw new ApiError(NotMeetingTheRequirements, "not enough " + need.Key);
			foreach (var need in materials) player.Materials.First(m => m.MetadataId == need.Key).Count -= need.Value;
		}

		/// <summary>The compose rule of a body's two equipments: the player's, worn by no hero, of one grade and kind (a
		/// special one with its like only), of a grade that composes.</summary>
		Tables.ComposeRule ComposeRuleOf(PlayerState player, JsonObject body, out EquipmentState main, out EquipmentState sub)
		{
			main = OwnEquipment(player, (int)GetNumber(body, "main_equipment_id"));
			sub = OwnEquipment(player, (int)GetNumber(body, "sub_equipment_id"));
			var a = _tables.GetEquipment(main.MetadataId);
			var b = _tables.GetEquipment(sub.MetadataId);
			if (main == sub || main.HeroId != 0 || sub.HeroId != 0) throw new ApiError(InvalidRequest, "two equipments no hero wears");
			if (a.Grade != b.Grade || a.Type != b.Type || (a.IsSpecial && main.MetadataId != sub.MetadataId)) throw new ApiError(InvalidRequest, "these don't compose");
			Tables.ComposeRule rule;
			if (!_tables.ComposeRules.TryGetValue(a.Grade, out rule) || ComposeResults(main).Count == 0) throw new ApiError(InvalidRequest, "grade " + a.Grade + " doesn't compose");
			return rule;
		}

		/// <summary>What composing the equipment may give: the equipments of the next grade and its kind, not special.</summary>
		List<int> ComposeResults(EquipmentState main)
		{
			var table = _tables.GetEquipment(main.MetadataId);
			return _tables.Equipments.Where(e => e.Grade == table.Grade + 1 && e.Type == table.Type && !e.IsSpecial).Select(e => e.Id).ToList();
		}

		List<EquipmentState> DrawCandidates(EquipmentState main)
		{
			var results = ComposeResults(main);
			return Enumerable.Range(0, AdvancedComposeCandidates).Select(_ => NewEquipment(results[_random.Next(results.Count)])).ToList();
		}

		static AdvancedComposeState PendingCompose(PlayerState player)
		{
			if (player.AdvancedCompose == null) throw new ApiError(InvalidRequest, "no advanced compose waits");
			return player.AdvancedCompose;
		}

		static JsonObject CandidatesJson(AdvancedComposeState pending)
		{
			return new JsonObject { ["equipments"] = new JsonArray(pending.Candidates.Select(EquipmentJson).ToArray()) };
		}

		#endregion
	}
}
