// Stand-in for the game's server: the rows of the game's data tables that the server needs (heroes, equipment,
// currencies, achievements, shops, rewards, artifacts, adventures, stages, quests, constants), read from the data
// folder's csvs/ as the client reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public sealed class Tables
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
		}

		public sealed class Equipment
		{
			public int Id;
			/// <summary>WEAPON or ACCESSORY.</summary>
			public string Type;
			public int Grade;
			/// <summary>The hero classes that may wear it; ALL for any.</summary>
			public List<string> ClassRestrict;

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

		/// <summary>One thing a reward gives: a currency (Type is its lower-cased COST_TYPE) or an item.</summary>
		public sealed class RewardEntry
		{
			public string Type;
			/// <summary>The currency, or the item's id (a material's string id).</summary>
			public string Name;
			public double Amount;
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
				});
			}

			var money = Read(folder, "money");
			foreach (var row in money.Rows) Currencies.Add(money.Get(row, "Type").ToLowerInvariant());

			var achievement = Read(folder, "achievement");
			foreach (var row in achievement.Rows)
			{
				var type = achievement.Get(row, "type").ToLowerInvariant();
				if (!AchievementTypes.Contains(type)) AchievementTypes.Add(type);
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
				});
			}

			var honor = Read(folder, "honor_shop_item");
			foreach (var row in honor.Rows) HonorShopItems.Add(honor.GetInt(row, "Id"));

			var special = Read(folder, "special_shop_item");
			foreach (var row in special.Rows) SpecialShopItems.Add(special.GetInt(row, "Id"));

			var reward = Read(folder, "reward");
			foreach (var row in reward.Rows)
			{
				var types = reward.GetList(row, "Type");
				var names = reward.GetList(row, "Name");
				var amounts = reward.GetList(row, "Amount");
				var entries = new List<RewardEntry>();
				for (int i = 0; i < types.Count; ++i)
				{
					entries.Add(new RewardEntry
					{
						Type = types[i].ToLowerInvariant(),
						Name = i < names.Count ? names[i] : null,
						Amount = i < amounts.Count ? double.Parse(amounts[i], System.Globalization.CultureInfo.InvariantCulture) : 0,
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

			var constant = Read(folder, "constant");
			foreach (var row in constant.Rows)
			{
				_constants[constant.Get(row, "Key") + "/" + constant.Get(row, "AdditionalKey")] = constant.Get(row, "Value");
			}
		}

		public List<Hero> Heroes { get; } = new List<Hero>();

		public List<Equipment> Equipments { get; } = new List<Equipment>();

		/// <summary>The currencies a player holds (money.csv): the lower-cased COST_TYPE names, the sign-in's keys.</summary>
		public List<string> Currencies { get; } = new List<string>();

		/// <summary>The achievement types (lower-cased), in the table's order: the keys of the achievements reply.</summary>
		public List<string> AchievementTypes { get; } = new List<string>();

		public List<ShopItem> ShopItems { get; } = new List<ShopItem>();

		public List<int> HonorShopItems { get; } = new List<int>();

		public List<int> SpecialShopItems { get; } = new List<int>();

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

		public int ConstantInt(string key)
		{
			string value;
			if (!_constants.TryGetValue(key + "/", out value)) throw new KeyNotFoundException("constant.csv has no " + key);
			return int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public double ConstantDouble(string key)
		{
			string value;
			if (!_constants.TryGetValue(key + "/", out value)) throw new KeyNotFoundException("constant.csv has no " + key);
			return double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		static Csv Read(string folder, string name)
		{
			return new Csv(Path.Combine(folder, name + ".csv"));
		}
	}
}
