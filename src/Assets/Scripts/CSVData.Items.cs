using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Item tables: equipment (with its enchant and compose steps and its additional options), artifacts and their
/// options, consumables and materials.
/// </summary>
public partial class CSVData
{
	/// <summary>The equipment table's base: the kinds of equipment.</summary>
	public abstract class CSVEquipment
	{
		public enum EquipmentType
		{
			WEAPON,
			ACCESSORY,
		}
	}

	/// <summary>A row of the equipment table, keyed by the equipment's metadata id.</summary>
	public class EquipmentData : CSVEquipment
	{
		public string Name;
		public string IconResource;
		public EquipmentType Type;
		public int Grade;
		public bool IsSpecial;
		public AbilityDataBase.CLASS[] ClassRestrict;
		public AbilityEnums.ABILITY[] BasicAbilityType;
		public double BaseEnchantCost;
		public int AdditionalOptionCountMin;
		public int AdditionalOptionCountMax;

		/// <summary>The group of the equipment option table that its additional options are drawn from.</summary>
		public string AdditionalOptionName;

		// Each basic ability's value (percent) at enchant level 0, and what each enchant level adds to it.
		private double[] _basicAbilityValue;
		private double[] _abilityIncreasePerEnchant;

		/// <summary>The value (percent) of the index-th basic ability at the enchant level.</summary>
		public double GetAbilityValue(int index, int enchantLevel)
		{
			return _basicAbilityValue[index] + _abilityIncreasePerEnchant[index] * enchantLevel;
		}
	}

	/// <summary>A row that names the materials (metadata ids, and their amounts at the same index) that a step takes.</summary>
	public abstract class NeedMaterialsData
	{
		private string[] _needMaterialId;
		private int[] _needMaterialAmount;
		private Dictionary<string, int> _needMaterials;

		/// <summary>The materials (metadata id, amount) that the step takes.</summary>
		public Dictionary<string, int> NeedMaterials
		{
			get
			{
				if (_needMaterials == null)
				{
					_needMaterials = new Dictionary<string, int>();
					for (int i = 0; _needMaterialId != null && i < _needMaterialId.Length; i++)
						_needMaterials[_needMaterialId[i]] = _needMaterialAmount[i];
				}
				return _needMaterials;
			}
		}
	}

	/// <summary>A row of the equipment enchant table: an equipment of a grade at an enchant level; its materials are what enchanting from this level takes.</summary>
	public class EquipmentEnchantData : NeedMaterialsData
	{
		public int Grade;
		public int EnchantLevel;

		/// <summary>The chance (percent) that enchanting from this level succeeds.</summary>
		public int EnchantSuccessRate;

		/// <summary>The reward names that dismantling the equipment at this level gives.</summary>
		public string[] DismantleId;
	}

	/// <summary>A row of the equipment compose table, keyed by the grade of the two equipments composed; its materials are what composing takes.</summary>
	public class EquipmentComposeData : NeedMaterialsData
	{
		/// <summary>The compose scrolls that an advanced compose takes.</summary>
		public int NeedComposeScroll;
	}

	/// <summary>A row of the equipment option table: an additional option that an equipment may roll.</summary>
	public class AdditionalOptionData
	{
		public string GroupName;
		public AbilityEnums.ABILITY Type;
		public float ValueMin;
		public float ValueMax;
	}

	/// <summary>A row of the artifact table, keyed by the artifact's metadata id.</summary>
	public class ArtifactData
	{
		public string Name;
		public string Icon;

		/// <summary>The ancient coins that buying it costs; upgrading from level n costs Cost × UpgradeCostIncreaseRate^n.</summary>
		public double Cost;
		public double UpgradeCostIncreaseRate;
		public int MaxLevel;
	}

	/// <summary>A row of the artifact option table, keyed by the option's id.</summary>
	public class ArtifactOptionData
	{
		/// <summary>The artifact that has this option.</summary>
		public int ArtifactId;

		/// <summary>The name of an eArtifactOptionType.</summary>
		public string Type;

		// The value (percent) at level 1, and what each further level adds.
		private float _baseValue;
		private float _increaseValuePerLevel;

		/// <summary>The option's value (percent) at the artifact's level.</summary>
		public float GetOptionValueOfCurrentLevel(int level)
		{
			return _baseValue + _increaseValuePerLevel * (level - 1);
		}

		/// <summary>The option's value as shown (percent) at the artifact's level.</summary>
		public float GetOptionStringOfCurrentLevel(int level)
		{
			return GetOptionValueOfCurrentLevel(level);
		}

		public void CopyOption(out ArtifactOptionData option)
		{
			option = (ArtifactOptionData)MemberwiseClone();
		}
	}

	/// <summary>A row of the consumable table, keyed by the consumable's metadata id.</summary>
	public class ConsumableData
	{
		public string Name;
		public string Description;
		public string IconResource;
		public int Order;

		/// <summary>The most of it that one inventory stack holds.</summary>
		public int AmountLimit;

		/// <summary>The reward names that dismantling it gives.</summary>
		public string[] DismantleId;
	}

	/// <summary>A row of the material table, keyed by the material's metadata id.</summary>
	public class MaterialData
	{
		public string Name;
		public string Description;
		public string IconResource;
		public int Order;

		/// <summary>The most of it that one inventory stack holds.</summary>
		public int AmountLimit;

		/// <summary>The reward names that dismantling it gives.</summary>
		public string[] DismantleId;
	}

	[Table("equipment")]
	private Dictionary<int, EquipmentData> _equipmentDatas;

	[Table("equipment_enchant")]
	private List<EquipmentEnchantData> _equipmentEnchantDatas;

	[Table("equipment_compose")]
	private Dictionary<int, EquipmentComposeData> _equipmentComposeDatas;

	[Table("equipment_option")]
	private Dictionary<int, AdditionalOptionData> _equipmentOptionDatas;

	[Table("artifact")]
	private Dictionary<int, ArtifactData> _artifactDatas;

	[Table("artifact_option")]
	private Dictionary<int, ArtifactOptionData> _artifactOptionDatas;

	[Table("consumable")]
	private Dictionary<int, ConsumableData> _consumableDatas;

	[Table("material")]
	private Dictionary<string, MaterialData> _materialDatas;

	/// <summary>The equipment of the metadata id, or null.</summary>
	public EquipmentData GetEquipmentDataById(int id)
	{
		EquipmentData data;
		return _equipmentDatas.TryGetValue(id, out data) ? data : null;
	}

	/// <summary>The enchant step of an equipment of the grade at the enchant level, or null.</summary>
	public EquipmentEnchantData GetEquipmentEnchantData(int grade, int enchantLevel)
	{
		return _equipmentEnchantDatas.FirstOrDefault(data => data.Grade == grade && data.EnchantLevel == enchantLevel);
	}

	/// <summary>The highest enchant level that an equipment of the grade reaches.</summary>
	public int GetEquipmentEnchantMaxLevel(int grade)
	{
		return _equipmentEnchantDatas.Where(data => data.Grade == grade).Select(data => data.EnchantLevel).DefaultIfEmpty(0).Max();
	}

	/// <summary>What composing two equipments of the grade takes, or null when that grade doesn't compose.</summary>
	public EquipmentComposeData GetEquipmentComposeData(int grade)
	{
		EquipmentComposeData data;
		return _equipmentComposeDatas.TryGetValue(grade, out data) ? data : null;
	}

	/// <summary>The equipment option of the metadata id, or null.</summary>
	public AdditionalOptionData GetEquipmentOptionType(int id)
	{
		AdditionalOptionData data;
		return _equipmentOptionDatas.TryGetValue(id, out data) ? data : null;
	}

	/// <summary>The options of the group, with their metadata ids.</summary>
	public List<KeyValuePair<int, AdditionalOptionData>> GetEquipmentOptionByGroupName(string groupName)
	{
		return _equipmentOptionDatas.Where(pair => pair.Value.GroupName == groupName).ToList();
	}

	/// <summary>The artifact of the metadata id with that id; the value is null when there is none.</summary>
	public KeyValuePair<int, ArtifactData> GetArtifactData(int id)
	{
		ArtifactData data;
		_artifactDatas.TryGetValue(id, out data);
		return new KeyValuePair<int, ArtifactData>(id, data);
	}

	public int GetAllArtifactCount()
	{
		return _artifactDatas.Count;
	}

	/// <summary>The options of the artifact of the metadata id.</summary>
	public ArtifactOptionData[] GetArtifactOptionDatas(int artifactId)
	{
		return _artifactOptionDatas.Values.Where(option => option.ArtifactId == artifactId).ToArray();
	}

	/// <summary>The artifact option of the id, or null.</summary>
	public ArtifactOptionData GetArtifactOptionData(int optionId)
	{
		ArtifactOptionData data;
		return _artifactOptionDatas.TryGetValue(optionId, out data) ? data : null;
	}

	/// <summary>The consumable of the metadata id, or null.</summary>
	public ConsumableData GetConsumableDataByID(int id)
	{
		ConsumableData data;
		return _consumableDatas.TryGetValue(id, out data) ? data : null;
	}

	/// <summary>The material of the metadata id, or null.</summary>
	public MaterialData GetMaterialDataByID(string id)
	{
		MaterialData data;
		return id != null && _materialDatas.TryGetValue(id, out data) ? data : null;
	}
}
