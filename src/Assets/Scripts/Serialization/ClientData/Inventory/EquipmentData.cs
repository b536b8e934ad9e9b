using System;
using Boomlagoon.JSON;

/// <summary>
/// A piece of equipment: one of the player's inventory, a reward, or one a league opponent wears.
/// JSON: id, metadata_id (equipment table), enchant_level, hero_id (the hero wearing it; absent or 0 when none does), options[] (AdditionalOptionData).
/// </summary>
public class EquipmentData : INewTagItem
{
	/// <summary>The hero's equipment slots.</summary>
	public enum TYPE
	{
		WEAPONRY,
		ACCESSORY,
	}

	public EquipmentData(JSONObject json)
	{
		ID = json.GetNumber("id").ToIntSafe();
		MetadataID = json.GetNumber("metadata_id").ToIntSafe();
		EnchantLevel = json.GetNumber("enchant_level").ToIntSafe();

		int ownerId = json.GetNumber("hero_id").ToIntSafe();
		OwnerID = ownerId > 0 ? ownerId : (int?)null;

		JSONArray options = json.GetArray("options");
		AdditionalOptions = new AdditionalOptionData[options == null ? 0 : options.Length];
		for (int i = 0; i < AdditionalOptions.Length; ++i)
		{
			AdditionalOptions[i] = new AdditionalOptionData(options[i].Obj);
		}

		tableData = Singleton.Normal<CSVData>.Instance.GetEquipmentDataById(MetadataID);
	}

	public int ID { get; private set; }

	/// <summary>Its id in the equipment table.</summary>
	public int MetadataID { get; private set; }

	/// <summary>The id of the hero wearing it; null while it lies in the inventory.</summary>
	public int? OwnerID { get; set; }

	public int EnchantLevel { get; private set; }

	public bool IsNew { get; set; }

	public CSVData.EquipmentData tableData { get; private set; }

	public AdditionalOptionData[] AdditionalOptions { get; private set; }

	/// <summary>The enchant table's step for its grade at its enchant level: the chance and materials of the next enchant, and what dismantling it gives.</summary>
	public CSVData.EquipmentEnchantData EnchantTableData
	{
		get { return Singleton.Normal<CSVData>.Instance.GetEquipmentEnchantData(tableData.Grade, EnchantLevel); }
	}

	/// <summary>What composing it with another equipment of its grade takes.</summary>
	public CSVData.EquipmentComposeData ComposeTableData
	{
		get { return Singleton.Normal<CSVData>.Instance.GetEquipmentComposeData(tableData.Grade); }
	}

	/// <summary>The highest enchant level its grade reaches.</summary>
	public int EnchantLevelMaximumLimit
	{
		get { return Singleton.Normal<CSVData>.Instance.GetEquipmentEnchantMaxLevel(tableData.Grade); }
	}

	/// <summary>The equipment of the type (the table's WEAPON or ACCESSORY) that a hero of the class can wear, out of the equipment given.</summary>
	public static EquipmentData[] GetEquipmentSuitablity(CSVData.EquipmentData.EquipmentType type, AbilityDataBase.CLASS heroClass, string category, EquipmentData[] equipments)
	{
		if (equipments == null)
			return new EquipmentData[0];

		return Array.FindAll(equipments, equipment =>
			equipment.tableData != null
			&& equipment.tableData.Type == type
			&& (equipment.tableData.ClassRestrict == null || equipment.tableData.ClassRestrict.Length == 0
				|| Array.Exists(equipment.tableData.ClassRestrict, restrict => (restrict & heroClass) != 0)));
	}

	/// <summary>The value (percent) of its idx-th basic ability at its enchant level.</summary>
	public double GetTotalValue(int idx)
	{
		return GetTotalValue(idx, EnchantLevel);
	}

	/// <summary>The value (percent) of its idx-th basic ability at the enchant level.</summary>
	public double GetTotalValue(int idx, int enchantLevel)
	{
		return tableData.GetAbilityValue(idx, enchantLevel);
	}

	/// <summary>It was enchanted to the level: the hero wearing it, if spawned, takes up its new values.</summary>
	public void EnchantDataUpdate(int enchantLevel)
	{
		EnchantLevel = enchantLevel;

		if (!OwnerID.HasValue)
			return;

		HirableHeroData owner = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(OwnerID.Value);
		CharacterBase instance;
		if (owner != null && owner.TryGetInstnace(out instance))
			instance.OnEquipmentAbilityChanged(owner, owner.EquippedWeaponID == ID ? TYPE.WEAPONRY : TYPE.ACCESSORY);
	}
}
