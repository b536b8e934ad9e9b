// Stand-in for the game's server: the rows of the game's data tables that the server needs (heroes, equipment,
// currencies, achievements, shops, rewards, artifacts, adventures, stages, quests, constants), read from the data
// folder's csvs/ as the client reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public sealed partial class Tables
	{
		public sealed class Hero
		{
			public int Id;
			public int Grade;
			public string Class;
			/// <summary>A hero a player may hire (basic_hero).</summary>
			public bool Basic;
			/// <summary>An evolved form (evolve).</summary>
			public bool Evolved;
			public string Category;
			public string Race;
			/// <summary>The evolved form's id (evolve_id); 0 for none.</summary>
			public int EvolveId;
			/// <summary>The rune stones of the first enchant and their factor a level (enchant_cost, enchant_rate), as the client reads them.</summary>
			public float EnchantCost;
			public float EnchantRate;
		}

		public sealed class Equipment
		{
			public int Id;
			/// <summary>WEAPON or ACCESSORY.</summary>
			public string Type;
			public int Grade;
			/// <summary>The hero classes that may wear it; ALL for any.</summary>
			public List<string> ClassRestrict;
			/// <summary>Composes only with its like.</summary>
			public bool IsSpecial;
			public int OptionCountMin;
			public int OptionCountMax;
			/// <summary>The equipment_option group its options are drawn from.</summary>
			public string OptionGroup;
			/// <summary>The rune stones a level of the legacy inventory's enchant costs.</summary>
			public int BaseEnchantCost;

			public bool Fits(string heroClass)
			{
				return ClassRestrict.Count == 0 || ClassRestrict.Any(c => c == "ALL" || string.Equals(c, heroClass, StringComparison.OrdinalIgnoreCase));
			}
		}

		public sealed class ShopItem
		{
			public int Id;
			public string Group;
			/// <summary>ONE, PACKAGE, STEPPED or MONTHLY_SUBSCRIBE.</summary>
			public string ItemType;
			public int Cost;
			/// <summary>The top step of a STEPPED group.</summary>
			public bool IsMax;
			/// <summary>AD, AD_CPI, CASH or GEM.</summary>
			public string CostType;
			/// <summary>The reward (reward.csv) it gives.</summary>
			public string RewardName;
			public string GoogleProductId;
		}

		/// <summary>A special shop item: its price in a currency (lower-cased COST_TYPE) and the reward it gives.</summary>
		public sealed class SpecialShopItem
		{
			public string CostType;
			public double CostValue;
			public string RewardName;
		}

		public sealed class Artifact
		{
			/// <summary>The ancient coins it costs to buy; upgrading from level n costs Cost x UpgradeCostIncreaseRate^n.</summary>
			public double Cost;
			public double UpgradeCostIncreaseRate;
			public int MaxLevel;
			/// <summary>Its option ids (artifact_option.csv).</summary>
			public List<int> Options = new List<int>();
		}

		public sealed class Talent
		{
			public int Id;
			/// <summary>The hero category it belongs to.</summary>
			public string CharacterGroup;
			/// <summary>The hero's enchant level that opens it.</summary>
			public int AvilableHeroLevel;
			public int MaxLevel;
			public string OpenCostType;
			public double OpenCostAmount;
			/// <summary>A level-up's cost: PlainCost × PlainCostRate^level in CostType, and at each fifth level (a hurdle)
			/// HurdleCost × HurdleCostRate^(level / 5) in CostTypePerLv5.</summary>
			public string CostType;
			public double PlainCost;
			public double PlainCostRate;
			public string CostTypePerLv5;
			public double HurdleCost;
			public double HurdleCostRate;
		}

		public sealed class GuildArtifact
		{
			public int MaxLevel;
			/// <summary>The guild level that opens it; below 0 while it isn't released.</summary>
			public int OpenLevel;
			public double Cost;
			public double CostIncreaseRate;

			/// <summary>The guild points that bring it to the level (CSVData.GuildArtifactData.GetCost).</summary>
			public double GetCost(int level)
			{
				return Math.Floor(Cost * Math.Pow(CostIncreaseRate, Math.Max(level - 1, 0)));
			}
		}

		/// <summary>One thing a reward gives: a currency (Type is its lower-cased COST_TYPE) or an item.</summary>
		public sealed class RewardEntry
		{
			public string Type;
			/// <summary>What it gives: the currency, or the material's, equipment's or consumable's metadata id.</summary>
			public string Name;
			public double Amount;
			/// <summary>The item's metadata id (hero, equipment, consumable); 0 for a currency.</summary>
			public int TargetId;
		}

		public sealed class Adventure
		{
			/// <summary>Minutes.</summary>
			public int RunDuration;
			/// <summary>The most heroes sent.</summary>
			public int DispatchNumber;
			/// <summary>The reward (reward.csv) of a success.</summary>
			public string MainRewardName;
		}

		/// <summary>A daily dungeon quest (dungeon_achievement.csv): "step" (floors cleared today) or "enter" (entries today) reaching Value.</summary>
		public sealed class DungeonQuest
		{
			public int Id;
			public string Type;
			public int Value;
			public string RewardName;
		}

		/// <summary>An achievement (Type lower-cased, Value to reach) or a mission (Cycle, Type, Level, Value its goal),
		/// and the reward it gives.</summary>
		public sealed class Goal
		{
			public int Id;
			public string Cycle;
			public string Type;
			public int Level;
			public int Value;
			public string Reward;
		}

		public sealed class League
		{
			public int Id;
			public int PartySize;
			/// <summary>What an evolved hero's stats are multiplied by; 0 keeps evolved heroes out.</summary>
			public double EvolutionDivision;
			/// <summary>By grade: what a hero's stats are divided by; 0 (or no entry) keeps the grade out.</summary>
			public List<double> GradeDivision;

			/// <summary>The hero may fight in the league (as the client's CSVData.LeagueData.IsRestricted checks it).</summary>
			public bool Allows(Hero hero)
			{
				if (hero == null || hero.Grade < 0 || hero.Grade >= GradeDivision.Count || GradeDivision[hero.Grade] <= 0) return false;
				return !hero.Evolved || EvolutionDivision > 0;
			}
		}

		public sealed class HonorShopItem
		{
			public int Id;
			public double Cost;
			public string RewardName;
		}

		public Tables(string dataFolder)
		{
			var folder = Path.Combine(dataFolder, "csvs");

			var character = Read(folder, "character");
			foreach (var row in character.Rows)
			{
				Heroes.Add(new Hero
				{
					Id = character.GetInt(row, "id"),
					Grade = character.GetInt(row, "grade"),
					Class = character.Get(row, "class"),
					Basic = character.GetBool(row, "basic_hero"),
					Evolved = character.GetBool(row, "evolve"),
					Category = character.Get(row, "category"),
					Race = character.Get(row, "race"),
					EvolveId = character.Get(row, "evolve_id").Length > 0 ? character.GetInt(row, "evolve_id") : 0,
					EnchantCost = Float(character.Get(row, "enchant_cost")),
					EnchantRate = Float(character.Get(row, "enchant_rate")),
				});
			}

			var equipment = Read(folder, "equipment");
			foreach (var row in equipment.Rows)
			{
				Equipments.Add(new Equipment
				{
					Id = equipment.GetInt(row, "Id"),
					Type = equipment.Get(row, "Type"),
					Grade = equipment.GetInt(row, "Grade"),
					ClassRestrict = equipment.GetList(row, "ClassRestrict"),
					IsSpecial = equipment.GetBool(row, "IsSpecial"),
					OptionCountMin = equipment.GetInt(row, "AdditionalOptionCountMin"),
					OptionCountMax = equipment.GetInt(row, "AdditionalOptionCountMax"),
					OptionGroup = equipment.Get(row, "AdditionalOptionName"),
					BaseEnchantCost = equipment.GetInt(row, "BaseEnchantCost"),
				});
			}

			var talent = Read(folder, "talent");
			foreach (var row in talent.Rows)
			{
				Talents.Add(new Talent
				{
					Id = talent.GetInt(row, "Id"),
					CharacterGroup = talent.Get(row, "CharacterGroup"),
					AvilableHeroLevel = talent.GetInt(row, "AvilableHeroLevel"),
					MaxLevel = talent.GetInt(row, "MaxLevel"),
					OpenCostType = talent.Get(row, "OpenCostType"),
					OpenCostAmount = talent.GetDouble(row, "OpenCostAmount"),
					CostType = talent.Get(row, "CostType"),
					PlainCost = talent.GetDouble(row, "PlainCost"),
					PlainCostRate = talent.GetDouble(row, "PlainCostRate"),
					CostTypePerLv5 = talent.Get(row, "CostTypePerLv5"),
					HurdleCost = talent.GetDouble(row, "HurdleCost"),
					HurdleCostRate = talent.GetDouble(row, "HurdleCostRate"),
				});
			}

			var money = Read(folder, "money");
			foreach (var row in money.Rows) Currencies.Add(money.Get(row, "Type").ToLowerInvariant());

			var achievement = Read(folder, "achievement");
			foreach (var row in achievement.Rows)
			{
				var type = achievement.Get(row, "type").ToLowerInvariant();
				if (!AchievementTypes.Contains(type)) AchievementTypes.Add(type);
				Achievements.Add(new Goal { Id = achievement.GetInt(row, "id"), Type = type, Value = achievement.GetInt(row, "value"), Reward = achievement.Get(row, "reward_name") });
			}

			var mission = Read(folder, "mission");
			foreach (var row in mission.Rows)
			{
				Missions.Add(new Goal
				{
					Id = mission.GetInt(row, "id"), Cycle = mission.Get(row, "cycle"), Type = mission.Get(row, "type"), Level = mission.GetInt(row, "lv"),
					Value = mission.GetInt(row, "goal"), Reward = mission.Get(row, "reward_name"),
				});
			}

			var shop = Read(folder, "shop_item");
			foreach (var row in shop.Rows)
			{
				ShopItems.Add(new ShopItem
				{
					Id = shop.GetInt(row, "Id"),
					Group = shop.Get(row, "ItemGroup"),
					ItemType = shop.Get(row, "ItemType"),
					Cost = shop.GetInt(row, "Cost"),
					IsMax = shop.GetBool(row, "Ismax"),
					CostType = shop.Get(row, "CostType"),
					RewardName = shop.Get(row, "RewardName"),
					GoogleProductId = shop.Get(row, "GooglePlaystoreProductId"),
				});
			}

			var honor = Read(folder, "honor_shop_item");
			foreach (var row in honor.Rows) HonorShopItems.Add(honor.GetInt(row, "Id"));

			var special = Read(folder, "special_shop_item");
			foreach (var row in special.Rows) SpecialShopItems.Add(special.GetInt(row, "Id"));
			foreach (var row in special.Rows)
			{
				SpecialShopRows[special.GetInt(row, "Id")] = new SpecialShopItem
				{
					CostType = special.Get(row, "CostIconType").ToLowerInvariant(),
					CostValue = special.GetDouble(row, "CostValue"),
					RewardName = special.Get(row, "RewardName"),
				};
			}

			var reward = Read(folder, "reward");
			foreach (var row in reward.Rows)
			{
				var types = reward.GetList(row, "Type");
				var names = reward.GetList(row, "Name");
				var amounts = reward.GetList(row, "Amount");
				var targets = reward.GetList(row, "TargetMetadataId");
				var entries = new List<RewardEntry>();
				for (int i = 0; i < types.Count; ++i)
				{
					entries.Add(new RewardEntry
					{
						Type = types[i].ToLowerInvariant(),
						Name = i < names.Count ? names[i] : "",
						Amount = i < amounts.Count ? double.Parse(amounts[i], System.Globalization.CultureInfo.InvariantCulture) : 0,
						TargetId = i < targets.Count ? int.Parse(targets[i], System.Globalization.CultureInfo.InvariantCulture) : 0,
					});
				}
				Rewards[reward.Get(row, "Key")] = entries;
			}

			var coupon = Read(folder, "coupon");
			foreach (var row in coupon.Rows) Coupons[coupon.Get(row, "Code")] = coupon.Get(row, "RewardName");

			var artifact = Read(folder, "artifact");
			foreach (var row in artifact.Rows) Artifacts.Add(artifact.GetInt(row, "Id"));
			foreach (var row in artifact.Rows)
			{
				ArtifactRows[artifact.GetInt(row, "Id")] = new Artifact
				{
					Cost = artifact.GetDouble(row, "Cost"),
					UpgradeCostIncreaseRate = artifact.GetDouble(row, "UpgradeCostIncreaseRate"),
					MaxLevel = artifact.GetInt(row, "MaxLevel"),
				};
			}
			var artifactOption = Read(folder, "artifact_option");
			foreach (var row in artifactOption.Rows) ArtifactRows[artifactOption.GetInt(row, "ArtifactId")].Options.Add(artifactOption.GetInt(row, "Id"));

			var adventure = Read(folder, "adventure");
			foreach (var row in adventure.Rows) Adventures.Add(adventure.GetInt(row, "id"));
			foreach (var row in adventure.Rows)
			{
				AdventureRows[adventure.GetInt(row, "id")] = new Adventure
				{
					RunDuration = adventure.GetInt(row, "run_duration"),
					DispatchNumber = adventure.GetInt(row, "dispatch_number"),
					MainRewardName = adventure.Get(row, "main_reward_name"),
				};
			}

			var stage = Read(folder, "stage");
			foreach (var row in stage.Rows)
			{
				var world = stage.GetInt(row, "World");
				int count;
				_stageRows[world] = _stageRows.TryGetValue(world, out count) ? count + 1 : 1;
			}

			var quest = Read(folder, "quest");
			foreach (var row in quest.Rows) _questOpenCosts[quest.GetInt(row, "id")] = quest.GetDouble(row, "facility_open_cost");
			foreach (var row in quest.Rows) QuestAutoGemCosts[quest.GetInt(row, "id")] = quest.GetDouble(row, "automation_cost_gem");

			var world1 = Read(folder, "world");
			foreach (var row in world1.Rows)
			{
				_worldQuests[world1.GetInt(row, "Id")] = world1.GetList(row, "AppearQuest").Select(int.Parse).ToList();
			}

			var dungeonQuest = Read(folder, "dungeon_achievement");
			foreach (var row in dungeonQuest.Rows)
			{
				DungeonQuests.Add(new DungeonQuest
				{
					Id = dungeonQuest.GetInt(row, "id"),
					Type = dungeonQuest.Get(row, "type"),
					Value = dungeonQuest.GetInt(row, "value"),
					RewardName = dungeonQuest.Get(row, "reward_name"),
				});
			}

			var league = Read(folder, "league");
			foreach (var row in league.Rows)
			{
				var evolution = league.GetList(row, "hero_evolution_division");
				Leagues.Add(new League
				{
					Id = league.GetInt(row, "id"),
					PartySize = league.GetInt(row, "num_of_party_member"),
					EvolutionDivision = evolution.Count > 0 ? double.Parse(evolution[0], System.Globalization.CultureInfo.InvariantCulture) : 0,
					GradeDivision = league.GetList(row, "hero_grade_division").Select(d => double.Parse(d, System.Globalization.CultureInfo.InvariantCulture)).ToList(),
				});
			}

			foreach (var row in honor.Rows)
			{
				HonorShop.Add(new HonorShopItem { Id = honor.GetInt(row, "Id"), Cost = honor.GetDouble(row, "Cost"), RewardName = honor.Get(row, "RewardName") });
			}

			var forbidden = Read(folder, "forbidden_word");
			foreach (var row in forbidden.Rows) ForbiddenWords.Add(forbidden.Get(row, "word"));

			var constant = Read(folder, "constant");
			foreach (var row in constant.Rows)
			{
				_constants[constant.Get(row, "Key") + "/" + constant.Get(row, "AdditionalKey")] = constant.Get(row, "Value");
			}

			ReadItems(folder);

			var guildArtifact = Read(folder, "guild_artifact");
			foreach (var row in guildArtifact.Rows)
			{
				GuildArtifacts[guildArtifact.GetInt(row, "id")] = new GuildArtifact
				{
					MaxLevel = guildArtifact.GetInt(row, "max_level"),
					OpenLevel = guildArtifact.GetInt(row, "open_level"),
					Cost = guildArtifact.GetDouble(row, "cost"),
					CostIncreaseRate = guildArtifact.GetDouble(row, "cost_increase_rate"),
				};
			}

			var guildExp = Read(folder, "guild_exp");
			foreach (var row in guildExp.Rows) GuildLevelExps[guildExp.GetInt(row, "level")] = guildExp.GetDouble(row, "accrue_exp");

			var recommender = Read(folder, "recommender_reward");
			foreach (var row in recommender.Rows) RecommenderRewards[recommender.GetInt(row, "recommended_count")] = recommender.Get(row, "reward_name");
		}

		// each area's own tables, in its own file (Tables.Items.cs, ...)
		partial void ReadItems(string folder);

		public List<Hero> Heroes { get; } = new List<Hero>();

		public List<Equipment> Equipments { get; } = new List<Equipment>();

		public List<Talent> Talents { get; } = new List<Talent>();

		/// <summary>The currencies a player holds (money.csv): the lower-cased COST_TYPE names, the sign-in's keys.</summary>
		public List<string> Currencies { get; } = new List<string>();

		/// <summary>The achievement types (lower-cased), in the table's order: the keys of the achievements reply.</summary>
		public List<string> AchievementTypes { get; } = new List<string>();

		public List<Goal> Achievements { get; } = new List<Goal>();

		public List<Goal> Missions { get; } = new List<Goal>();

		public List<ShopItem> ShopItems { get; } = new List<ShopItem>();

		public List<int> HonorShopItems { get; } = new List<int>();

		public List<int> SpecialShopItems { get; } = new List<int>();

		/// <summary>The special shop items by id.</summary>
		public Dictionary<int, SpecialShopItem> SpecialShopRows { get; } = new Dictionary<int, SpecialShopItem>();

		public Dictionary<string, List<RewardEntry>> Rewards { get; } = new Dictionary<string, List<RewardEntry>>();

		/// <summary>The coupons (coupon.csv): the reward (reward.csv) of each code.</summary>
		public Dictionary<string, string> Coupons { get; } = new Dictionary<string, string>();

		public List<int> Artifacts { get; } = new List<int>();

		/// <summary>The artifact table's rows by metadata id.</summary>
		public Dictionary<int, Artifact> ArtifactRows { get; } = new Dictionary<int, Artifact>();

		public List<int> Adventures { get; } = new List<int>();

		/// <summary>The adventures by id.</summary>
		public Dictionary<int, Adventure> AdventureRows { get; } = new Dictionary<int, Adventure>();

		public List<DungeonQuest> DungeonQuests { get; } = new List<DungeonQuest>();

		/// <summary>Quest id -> the gems that automate it.</summary>
		public Dictionary<int, double> QuestAutoGemCosts { get; } = new Dictionary<int, double>();

		public List<League> Leagues { get; } = new List<League>();

		/// <summary>The honor shop's items with their price and reward (honor_shop_item.csv).</summary>
		public List<HonorShopItem> HonorShop { get; } = new List<HonorShopItem>();


		public Dictionary<int, GuildArtifact> GuildArtifacts { get; } = new Dictionary<int, GuildArtifact>();

		/// <summary>Guild level -> the exp a guild has gathered on reaching it (guild_exp.csv).</summary>
		public Dictionary<int, double> GuildLevelExps { get; } = new Dictionary<int, double>();

		/// <summary>Players recommended -> the reward (reward.csv) the code's owner gets on reaching them (recommender_reward.csv).</summary>
		public Dictionary<int, string> RecommenderRewards { get; } = new Dictionary<int, string>();

		/// <summary>The words a name may not hold (forbidden_word.csv), case aside.</summary>
		public List<string> ForbiddenWords { get; } = new List<string>();

		readonly Dictionary<int, int> _stageRows = new Dictionary<int, int>();
		readonly Dictionary<int, double> _questOpenCosts = new Dictionary<int, double>();
		readonly Dictionary<int, List<int>> _worldQuests = new Dictionary<int, List<int>>();
		readonly Dictionary<string, string> _constants = new Dictionary<string, string>();

		public Hero GetHero(int id)
		{
			return Heroes.FirstOrDefault(h => h.Id == id);
		}

		/// <summary>The stages of the world: each stage.csv row of the world holds five.</summary>
		public int StageCount(int world)
		{
			int rows;
			return _stageRows.TryGetValue(world, out rows) ? rows * 5 : 0;
		}

		/// <summary>The gold that opens the first quest of the world.</summary>
		public double FirstQuestOpenCost(int world)
		{
			List<int> quests;
			double cost;
			if (!_worldQuests.TryGetValue(world, out quests) || quests.Count == 0) return 0;
			return _questOpenCosts.TryGetValue(quests.Min(), out cost) ? cost : 0;
		}

		/// <summary>The quests of the world (world.csv AppearQuest), sorted.</summary>
		public List<int> WorldQuests(int world)
		{
			List<int> quests;
			return _worldQuests.TryGetValue(world, out quests) ? quests.OrderBy(q => q).ToList() : new List<int>();
		}

		public int ConstantInt(string key)
		{
			return int.Parse(Constant(key), System.Globalization.CultureInfo.InvariantCulture);
		}

		public double ConstantDouble(string key)
		{
			return double.Parse(Constant(key), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>A number as the client's parsers read it: a float, 0 where the cell is empty.</summary>
		static float Float(string cell)
		{
			return cell.Length == 0 ? 0 : float.Parse(cell, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>A constant that lists values.</summary>
		public List<string> ConstantList(string key)
		{
			return Constant(key).Split(',').Select(v => v.Trim()).ToList();
		}

		public string Constant(string key)
		{
			string value;
			if (!_constants.TryGetValue(key + "/", out value)) throw new KeyNotFoundException("constant.csv has no " + key);
			return value;
		}

		static Csv Read(string folder, string name)
		{
			return new Csv(Path.Combine(folder, name + ".csv"));
		}
	}
}
