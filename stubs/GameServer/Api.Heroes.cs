// Stand-in for the game's server: the hero calls (the paths APIHelper builds), each on the player's stored heroes.
//
//   GET  heroes/{id}/hire             -> hero_id, soul_stone, equipment{weapon, accessory}   soul stones charged
//   GET  heroes/{id}/enchant?count=N  -> rune_stone, current_hero_enchant_level              rune stones charged
//   GET  heroes/{id}/promote          -> hero_id, hero_metadata_id, soul_stone, group_soul_stone_<race>
//   GET  heroes/{id}/evolve           -> hero_id, hero_metadata_id, gem                      evolve_gem_price charged
//   POST heroes/{id}/equipments/{eq}  {}                                                      the hero wears it
//   GET  talent/{id}/update?id=T      -> id, level, is_selected, cost_type, cost_amount       a talent opened or chosen
//   GET  talent/{id}/enchant?id=T     -> id, level, is_selected, cost_type, cost_amount       a talent's level up
//   GET  revival?stage=&power_revival=&reward_rune=&necklace_of_memories=
//                                     -> rune_stone, gem, stage, accrue_stage                 the rebirth: back to stage 1
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Api
	{
		// the soul stones a hire and a promotion take: the client's ConstantValue.HeroHireBaseCost and
		// requiredSoulstoneForHeroPromotion (by grade - 1)
		const int HeroHireBaseCost = 10;
		// choosing a talent opened before: the client's ConstantValue.ChangeTalentCostType and ChangeTalentCostValue
		const string ChangeTalentCostType = "GEM";
		const int ChangeTalentCostValue = 100;
		// the rebirth's rule, as the client's ConstantValue holds it: the stage it needs, and its rune-stone reward
		// RunestoneAdditive^(stage / 50) × baseRunestoneRewardForRebirth × runeStoneIncreasementFactor^stage
		const int RebirthRequiredMinimumStage = 30;
		const double BaseRunestoneRewardForRebirth = 10.0;
		const double RunestoneAdditive = 2.0;
		const double RuneStoneIncreasementFactor = 1.02;
		// the gem prices of the rebirths that pay twice and three times (power_revival 1 and 2)
		static readonly string[] PowerRevivalCosts = { null, "power_revival_gem_cost", "enchanted_plus_200rebirth_cost" };
		static readonly int[] PromotionSoulStones = { 10, 20, 50, 100, 200, 400 };

		partial void AddHeroHandlers()
		{
			_handlers.Add("GET heroes/{}/hire", HeroHire);
			_handlers.Add("GET heroes/{}/enchant", HeroEnchant);
			_handlers.Add("GET heroes/{}/promote", HeroPromote);
			_handlers.Add("GET heroes/{}/evolve", HeroEvolve);
			_handlers.Add("POST heroes/{}/equipments/{}", HeroEquipmentPutOn);
			_handlers.Add("GET talent/{}/update", UpdateTalent);
			_handlers.Add("GET talent/{}/enchant", EnchantTalent);
			_handlers.Add("GET revival", Revival);
		}

		/// <summary>The player's hero of the path's id, with its table row.</summary>
		HeroState PlayerHero(PlayerState player, Server.Request request, out Tables.Hero table)
		{
			var id = ArgInt(request, 0);
			var hero = player.Heroes.FirstOrDefault(h => h.Id == id);
			table = hero == null ? null : _tables.GetHero(hero.MetadataId);
			if (table == null) throw new ApiError(InvalidRequest, "the player has no hero " + id);
			return hero;
		}

		static void ChargeSoulStones(HeroState hero, double amount)
		{
			if (hero.SoulStone < amount) throw new ApiError(NotMeetingTheRequirements, "not enough soul stones");
			hero.SoulStone -= amount;
		}

		/// <summary>GET heroes/{id}/hire: the hero's soul stones pay HeroHireBaseCost and the promotions up to its grade;
		/// it is hired and wears the first weapon and accessory of the lowest grade that it may wear.</summary>
		JsonObject HeroHire(PlayerState player, Server.Request request)
		{
			Tables.Hero table;
			var hero = PlayerHero(player, request, out table);
			if (hero.IsHired) throw new ApiError(InvalidRequest, "the hero is hired already");
			ChargeSoulStones(hero, HeroHireBaseCost + PromotionSoulStones.Take(table.Grade - 1).Sum());
			hero.IsHired = true;

			var equipment = new JsonObject();
			foreach (var type in new[] { "WEAPON", "ACCESSORY" })
			{
				var row = _tables.Equipments.Where(e => e.Type == type && e.Fits(table.Class)).OrderBy(e => e.Grade).ThenBy(e => e.Id).FirstOrDefault();
				if (row == null) continue;
				var worn = new EquipmentState { Id = _players.NextId(), MetadataId = row.Id, HeroId = hero.Id };
				player.Equipments.Add(worn);
				equipment[type == "WEAPON" ? "weapon" : "accessory"] = EquipmentJson(worn);
			}
			return new JsonObject { ["hero_id"] = hero.Id, ["soul_stone"] = hero.SoulStone, ["equipment"] = equipment };
		}

		/// <summary>GET heroes/{id}/enchant?count=N: N enchant levels, the step from level n paying
		/// floor(enchant_cost × enchant_rate^n) rune stones.</summary>
		JsonObject HeroEnchant(PlayerState player, Server.Request request)
		{
			Tables.Hero table;
			var hero = PlayerHero(player, request, out table);
			var count = QueryInt(request, "count");
			if (!hero.IsHired || count < 1) throw new ApiError(InvalidRequest, "no enchant of this hero");
			double cost = 0;
			for (int i = 0; i < count; ++i) cost += Math.Floor(table.EnchantCost * Math.Pow(table.EnchantRate, hero.EnchantLevel + i));
			Charge(player, "rune_stone", cost);
			hero.EnchantLevel += count;
			return new JsonObject { ["rune_stone"] = player.GetCurrency("rune_stone"), ["current_hero_enchant_level"] = hero.EnchantLevel };
		}

		/// <summary>GET heroes/{id}/promote: the hero becomes its category's hero of the next grade, paying the grade's
		/// soul stones from its own and, where they fall short, from its race's group soul stones.</summary>
		JsonObject HeroPromote(PlayerState player, Server.Request request)
		{
			Tables.Hero table;
			var hero = PlayerHero(player, request, out table);
			var next = _tables.Heroes.FirstOrDefault(h => h.Category == table.Category && h.Grade == table.Grade + 1 && !h.Evolved);
			if (!hero.IsHired || table.Evolved || next == null) throw new ApiError(InvalidRequest, "the hero has no next grade");
			var group = "group_soul_stone_" + table.Race.ToLowerInvariant();
			var required = PromotionSoulStones[table.Grade - 1];
			var fromGroup = Math.Max(0, required - hero.SoulStone);
			if (fromGroup > player.GetCurrency(group)) throw new ApiError(NotMeetingTheRequirements, "not enough soul stones");
			Charge(player, group, fromGroup);
			hero.SoulStone -= required - fromGroup;
			hero.MetadataId = next.Id;
			return new JsonObject
			{
				["hero_id"] = hero.Id, ["hero_metadata_id"] = hero.MetadataId, ["soul_stone"] = hero.SoulStone, [group] = player.GetCurrency(group),
			};
		}

		/// <summary>GET heroes/{id}/evolve: the hero becomes its evolved form (evolve_id) for evolve_gem_price gems.</summary>
		JsonObject HeroEvolve(PlayerState player, Server.Request request)
		{
			Tables.Hero table;
			var hero = PlayerHero(player, request, out table);
			if (!hero.IsHired || table.EvolveId == 0) throw new ApiError(InvalidRequest, "the hero has no evolved form");
			Charge(player, "gem", _tables.ConstantInt("evolve_gem_price"));
			hero.MetadataId = table.EvolveId;
			return new JsonObject { ["hero_id"] = hero.Id, ["hero_metadata_id"] = hero.MetadataId, ["gem"] = player.GetCurrency("gem") };
		}
	
		/// <summary>POST heroes/{id}/equipments/{equipment id}: the hero wears the equipment, if it may; the piece of that
		/// type it wore goes back to the inventory.</summary>
		JsonObject HeroEquipmentPutOn(PlayerState player, Server.Request request)
		{
			Tables.Hero table;
			var hero = PlayerHero(player, request, out table);
			var id = ArgInt(request, 1);
			var equipment = player.Equipments.FirstOrDefault(e => e.Id == id);
			var row = equipment == null ? null : _tables.Equipments.FirstOrDefault(e => e.Id == equipment.MetadataId);
			if (row == null || !hero.IsHired || !row.Fits(table.Class)) throw new ApiError(InvalidRequest, "the hero can't wear " + id);
			foreach (var worn in player.Equipments.Where(e => e.HeroId == hero.Id && _tables.Equipments.Any(t => t.Id == e.MetadataId && t.Type == row.Type)))
				worn.HeroId = 0;
			equipment.HeroId = hero.Id;
			return new JsonObject();
		}
	
		/// <summary>The talent of the query's id that the hero of the path may have: its category's, opened by its enchant level.</summary>
		Tables.Talent HeroTalent(PlayerState player, Server.Request request, out HeroState hero)
		{
			Tables.Hero table;
			hero = PlayerHero(player, request, out table);
			var id = QueryInt(request, "id");
			var talent = _tables.Talents.FirstOrDefault(t => t.Id == id);
			if (talent == null || !hero.IsHired || talent.CharacterGroup != table.Category) throw new ApiError(InvalidRequest, "the hero has no talent " + id);
			if (hero.EnchantLevel < talent.AvilableHeroLevel) throw new ApiError(NotMeetingTheRequirements, "the hero's enchant level doesn't open the talent");
			return talent;
		}

		/// <summary>A talent's reply: the talent and the balance of the currency paid.</summary>
		static JsonObject TalentJson(PlayerState player, TalentState talent, string costType)
		{
			return new JsonObject
			{
				["id"] = talent.Id, ["level"] = talent.Level, ["is_selected"] = talent.IsSelected,
				["cost_type"] = costType, ["cost_amount"] = player.GetCurrency(costType.ToLowerInvariant()),
			};
		}

		/// <summary>GET talent/{hero id}/update?id=T: the talent is the chosen one of its enchant level's talents (of the
		/// hero's category); opened at level 1 for its open cost, or, opened before, chosen again for the change cost.</summary>
		JsonObject UpdateTalent(PlayerState player, Server.Request request)
		{
			HeroState hero;
			var table = HeroTalent(player, request, out hero);
			var talent = player.Talents.FirstOrDefault(t => t.Id == table.Id);
			var costType = talent == null ? table.OpenCostType : ChangeTalentCostType;
			Charge(player, costType.ToLowerInvariant(), talent == null ? table.OpenCostAmount : ChangeTalentCostValue);
			if (talent == null) player.Talents.Add(talent = new TalentState { Id = table.Id, Level = 1 });
			foreach (var other in player.Talents)
				other.IsSelected = other == talent || other.IsSelected && !_tables.Talents.Any(t => t.Id == other.Id
					&& t.CharacterGroup == table.CharacterGroup && t.AvilableHeroLevel == table.AvilableHeroLevel);
			return TalentJson(player, talent, costType);
		}

		/// <summary>GET talent/{hero id}/enchant?id=T: the opened talent's next level, at its level's cost.</summary>
		JsonObject EnchantTalent(PlayerState player, Server.Request request)
		{
			HeroState hero;
			var table = HeroTalent(player, request, out hero);
			var talent = player.Talents.FirstOrDefault(t => t.Id == table.Id);
			if (talent == null || talent.Level >= table.MaxLevel) throw new ApiError(InvalidRequest, "no level up of the talent");
			var hurdle = talent.Level % 5 == 0;
			var costType = hurdle ? table.CostTypePerLv5 : table.CostType;
			Charge(player, costType.ToLowerInvariant(), Math.Ceiling(hurdle
				? table.HurdleCost * Math.Pow(table.HurdleCostRate, talent.Level / 5) : table.PlainCost * Math.Pow(table.PlainCostRate, talent.Level)));
			talent.Level++;
			return TalentJson(player, talent, costType);
		}
	
		/// <summary>
		/// GET revival?stage=S&amp;power_revival=P&amp;reward_rune=R&amp;necklace_of_memories=: the rebirth at stage S (at least
		/// RebirthRequiredMinimumStage, and no further than the player reached): R rune stones, at most the stage's reward
		/// × (P + 1), paid for P's gems; the player starts again at stage 1, its party at level 1, with one rebirth more.
		/// </summary>
		JsonObject Revival(PlayerState player, Server.Request request)
		{
			var stage = QueryInt(request, "stage");
			var power = QueryInt(request, "power_revival");
			double reward;
			string text;
			if (!request.Query.TryGetValue("reward_rune", out text) || !double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out reward) || reward < 0)
				throw new ApiError(InvalidRequest, "no reward_rune");
			if (power < 0 || power >= PowerRevivalCosts.Length) throw new ApiError(InvalidRequest, "no power_revival " + power);
			if (stage < RebirthRequiredMinimumStage || stage > Math.Max(player.Stage, player.HighestStage + 1))
				throw new ApiError(NotMeetingTheRequirements, "no rebirth at stage " + stage);
			var stageReward = Math.Floor(Math.Pow(RunestoneAdditive, stage / 50) * BaseRunestoneRewardForRebirth * Math.Pow(RuneStoneIncreasementFactor, stage));
			if (reward > stageReward * (power + 1)) throw new ApiError(InvalidRequest, "reward_rune is more than the stage gives");

			if (power > 0) Charge(player, "gem", _tables.ConstantInt(PowerRevivalCosts[power]));
			player.Currencies["rune_stone"] = player.GetCurrency("rune_stone") + reward;
			player.Stage = 1;
			player.HeroLevelStage = player.HeroLevelStage.Select(_ => 1).ToList();
			player.AccrueRebirth++;
			return new JsonObject
			{
				["rune_stone"] = player.GetCurrency("rune_stone"), ["gem"] = player.GetCurrency("gem"), ["stage"] = player.Stage, ["accrue_stage"] = player.AccrueStage,
			};
		}
	}
}
