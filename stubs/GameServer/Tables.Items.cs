// Stand-in for the game's server: the item tables (equipment options, enchant steps, compose rules, materials and
// consumables), read from the data folder's csvs/ as the client reads them.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
	public sealed partial class Tables
	{
		public sealed class EquipmentOption
		{
			public int Id;
			public string Group;
			public double ValueMin;
			public double ValueMax;
		}

		/// <summary>An equipment_enchant row: enchanting an equipment of the grade from the level.</summary>
		public sealed class EnchantStep
		{
			public int Grade;
			public int Level;
			/// <summary>Percent.</summary>
			public double SuccessRate;
			public Dictionary<string, int> Materials;
			/// <summary>The rewards (reward.csv) of dismantling an equipment of the grade at this level.</summary>
			public List<string> DismantleIds;
		}

		/// <summary>An equipment_compose row: composing two equipments of the grade.</summary>
		public sealed class ComposeRule
		{
			public int Grade;
			public Dictionary<string, int> Materials;
			/// <summary>The compose scrolls an advanced compose takes.</summary>
			public int Scrolls;
		}

		public List<EquipmentOption> EquipmentOptions { get; } = new List<EquipmentOption>();

		public List<EnchantStep> EnchantSteps { get; } = new List<EnchantStep>();

		public Dictionary<int, ComposeRule> ComposeRules { get; } = new Dictionary<int, ComposeRule>();

		/// <summary>The dismantle rewards of each material (by its id) and consumable (by its numeric id, as text).</summary>
		public Dictionary<string, List<string>> MaterialDismantleIds { get; } = new Dictionary<string, List<string>>();
		public Dictionary<string, List<string>> ConsumableDismantleIds { get; } = new Dictionary<string, List<string>>();

		public Equipment GetEquipment(int id)
		{
			return Equipments.First(e => e.Id == id);
		}

		public EnchantStep GetEnchantStep(int grade, int level)
		{
			return EnchantSteps.FirstOrDefault(e => e.Grade == grade && e.Level == level);
		}

		/// <summary>The highest enchant level of the grade (its last row).</summary>
		public int MaxEnchantLevel(int grade)
		{
			return EnchantSteps.Where(e => e.Grade == grade).Select(e => e.Level).DefaultIfEmpty(0).Max();
		}

		partial void ReadItems(string folder)
		{
			var option = Read(folder, "equipment_option");
			foreach (var row in option.Rows)
			{
				EquipmentOptions.Add(new EquipmentOption
				{
					Id = option.GetInt(row, "Id"),
					Group = option.Get(row, "GroupName"),
					ValueMin = option.GetDouble(row, "ValueMin"),
					ValueMax = option.GetDouble(row, "ValueMax"),
				});
			}

			var enchant = Read(folder, "equipment_enchant");
			foreach (var row in enchant.Rows)
			{
				EnchantSteps.Add(new EnchantStep
				{
					Grade = enchant.GetInt(row, "Grade"),
					Level = enchant.GetInt(row, "EnchantLevel"),
					SuccessRate = enchant.GetDouble(row, "EnchantSuccessRate"),
					Materials = Amounts(enchant.GetList(row, "NeedMaterialId"), enchant.GetList(row, "NeedMaterialAmount")),
					DismantleIds = enchant.GetList(row, "DismantleId"),
				});
			}

			var compose = Read(folder, "equipment_compose");
			foreach (var row in compose.Rows)
			{
				var rule = new ComposeRule
				{
					Grade = compose.GetInt(row, "Grade"),
					Materials = Amounts(compose.GetList(row, "NeedMaterialId"), compose.GetList(row, "NeedMaterialAmount")),
					Scrolls = compose.GetInt(row, "NeedComposeScroll"),
				};
				ComposeRules[rule.Grade] = rule;
			}

			var material = Read(folder, "material");
			foreach (var row in material.Rows) MaterialDismantleIds[material.Get(row, "Id")] = material.GetList(row, "DismantleId");
			var consumable = Read(folder, "consumable");
			foreach (var row in consumable.Rows) ConsumableDismantleIds[consumable.Get(row, "Id")] = consumable.GetList(row, "DismantleId");
		}

		static Dictionary<string, int> Amounts(List<string> ids, List<string> amounts)
		{
			var result = new Dictionary<string, int>();
			for (int i = 0; i < ids.Count; ++i)
				result[ids[i]] = i < amounts.Count ? int.Parse(amounts[i], CultureInfo.InvariantCulture) : 0;
			return result;
		}
	}
}
