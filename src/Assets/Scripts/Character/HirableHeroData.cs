using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// One of the player's heroes (the sign-in's hero list): hired, or so far only collected as its soul stones.
/// A change of it reaches the battle instance of it when one is spawned, and the screens (NotifyDataChanged, HeroProperty).
/// JSON: id, hero_metadata_id, enchant_level, soul_stone, is_hired. The equipment it wears is the inventory's equipment whose OwnerID is its id.
/// </summary>
public class HirableHeroData : HeroDataBase, INewTagItem
{
	private const AbilityEnums.FAC HeroTabFactors = AbilityEnums.FAC.ORI | AbilityEnums.FAC.ENC | AbilityEnums.FAC.EQU_S | AbilityEnums.FAC.EQU_P | AbilityEnums.FAC.ART_S | AbilityEnums.FAC.ART_P;
	private const AbilityEnums.FAC PartyTabFactors = HeroTabFactors | AbilityEnums.FAC.LVL;

	// The group soul stones of a hero whose race has none.
	private readonly CurrencyBase _noGroupStone = new CurrencyRegular();

	private HirableHeroData(int id, int tableId, int enchantLevel, bool isHired, double soulStone) : base(id, tableId, enchantLevel)
	{
		IsHired = isHired;
		HeroStone = new CurrencyRegular { value = soulStone };
		IsDead = new ObjectObs<bool>(false);
		BirthTime = new ObjectObs<int>(0);
	}

	/// <summary>Raised when the hero changed: enchant, promotion, evolution, hiring, equipment.</summary>
	public event Action<HirableHeroData> NotifyDataChanged;

	public bool IsHired { get; private set; }

	public bool IsNew { get; set; }

	/// <summary>Its level in the stage battle's party; 0 when it isn't in the party.</summary>
	public int CurrentLevel
	{
		get
		{
			PlayerData player = Player;
			if (player.NormalBattlePartyMemberIDList == null || player.NormalBattlePartyMemberLevelList == null)
				return 0;
			return player.GetLevelOfNormalBattlePartyMemberFromID(Id);
		}
	}

	/// <summary>Its own soul stones.</summary>
	public CurrencyBase HeroStone { get; private set; }

	/// <summary>The player's soul stones of the hero's race (PlayerData.CurrencyMap), which a promotion may use too.</summary>
	public CurrencyBase GroupStone
	{
		get
		{
			COST_TYPE type = GetGroupSoulStoneType();
			if (type == COST_TYPE.SOUL_STONE)
				return _noGroupStone;

			Dictionary<COST_TYPE, CurrencyBase> currencies = Player.CurrencyMap;
			if (!currencies.ContainsKey(type))
				currencies[type] = new CurrencyRegular();
			return currencies[type];
		}
	}

	public int? EquippedWeaponID { get; private set; }

	public int? EquippedAccessoryID { get; private set; }

	/// <summary>The weapon it wears, or null.</summary>
	public EquipmentData WeaponData
	{
		get { return GetEquipment(EquipmentData.TYPE.WEAPONRY); }
	}

	/// <summary>Whether its battle instance is dead.</summary>
	public ObjectObs<bool> IsDead { get; private set; }

	/// <summary>How many times the stage battle has spawned it; 0 until it first is.</summary>
	public ObjectObs<int> BirthTime { get; private set; }

	public static HirableHeroData CreateHirableData(JSONObject json)
	{
		HirableHeroData hero = new HirableHeroData(
			json.GetNumber("id").ToIntSafe(),
			json.GetNumber("hero_metadata_id").ToIntSafe(),
			json.GetNumber("enchant_level").ToIntSafe(),
			json.GetBoolean("is_hired"),
			json.ContainsKey("soul_stone") ? json.GetNumber("soul_stone") : 0);

		foreach (EquipmentData equipment in Player.Inventory.Values)
		{
			if (equipment.OwnerID != hero.Id || equipment.tableData == null)
				continue;

			if (equipment.tableData.Type == CSVData.EquipmentData.EquipmentType.WEAPON)
				hero.EquippedWeaponID = equipment.ID;
			else
				hero.EquippedAccessoryID = equipment.ID;
		}
		return hero;
	}

	/// <summary>A hero of the table id that the player doesn't have: not hired, no soul stones, no equipment.</summary>
	public static HirableHeroData CreateDummyHirableData(int tableId)
	{
		return new HirableHeroData(0, tableId, 0, false, 0);
	}

	/// <summary>Orders heroes the stronger first: the higher enchant level, then the higher grade (as PlayerData.GetBestHeroData), then the older hero.</summary>
	public static int Comparer(HirableHeroData a, HirableHeroData b)
	{
		int result = b.EnchantLevel.CompareTo(a.EnchantLevel);
		if (result == 0)
			result = b.Grade.CompareTo(a.Grade);
		if (result == 0)
			result = a.Id.CompareTo(b.Id);
		return result;
	}

	/// <summary>Its battle instance in the current battle, if it is spawned.</summary>
	public bool TryGetInstnace(out CharacterBase instance)
	{
		instance = null;
		if (!IsHired)
			return false;

		BattleManager battleManager = Singleton.MonoBehaviour<BattleManager>.Instance;
		if (battleManager != null)
			instance = battleManager.FindHeroInstanceByServerId(Id);
		return instance != null;
	}

	/// <summary>The race's group soul stone currency; SOUL_STONE for a race that has none.</summary>
	public COST_TYPE GetGroupSoulStoneType()
	{
		if (TableData.Profile == null)
			return COST_TYPE.SOUL_STONE;

		switch (TableData.Profile.Race)
		{
			case AbilityDataBase.RACE.HUMAN:
				return COST_TYPE.GROUP_SOUL_STONE_HUMAN;
			case AbilityDataBase.RACE.ELF:
				return COST_TYPE.GROUP_SOUL_STONE_ELF;
			case AbilityDataBase.RACE.ORC:
				return COST_TYPE.GROUP_SOUL_STONE_ORC;
			case AbilityDataBase.RACE.FURRY:
				return COST_TYPE.GROUP_SOUL_STONE_FURRY;
			default:
				return COST_TYPE.SOUL_STONE;
		}
	}

	/// <summary>Its stats as the hero tab shows them: table, enchant, equipment and artifacts, whatever its level.</summary>
	public AbilityStyleOneBased GetAbilityHeroTabStyle()
	{
		return CreateAbilityStage().GetAbilitySet(HeroTabFactors, new AbilityStyleOneBased(0));
	}

	/// <summary>Its stats as the party tab shows them: its battle instance's, when it is spawned; else with its level added to the hero tab's.</summary>
	public AbilityStyleOneBased GetAbilityPartyTabStyle()
	{
		CharacterBase instance;
		if (TryGetInstnace(out instance))
			return (AbilityStyleOneBased)instance.abilityController.GetAbilityData().Clone();

		return CreateAbilityStage().GetAbilitySet(PartyTabFactors, new AbilityStyleOneBased(0));
	}

	/// <summary>
	/// The rune stones that count enchants from its enchant level cost:
	/// the step from level n costs floor(HeroEnchantBasicCost × HeroEnchantIncreaseRate^n) of its table row.
	/// </summary>
	public double GetEnchantCost(int count)
	{
		double cost = 0;
		for (int i = 0; i < count; ++i)
		{
			cost += Math.Floor(TableData.HeroEnchantBasicCost * Math.Pow(TableData.HeroEnchantIncreaseRate, EnchantLevel + i));
		}
		return cost;
	}

	public void SetEnchantLevel(int enchantLevel)
	{
		EnchantLevel = enchantLevel;

		CharacterBase instance;
		if (TryGetInstnace(out instance))
			instance.UpdateEnchentLevel(this);

		Player.CheckHeroEnchant(enchantLevel);
		OnDataChanged();
	}

	/// <summary>The hero became the next grade's hero (metadata id); soulStone and groupStone are the stones left.</summary>
	public void Promote(int metadataId, double soulStone, double groupStone)
	{
		TableId = metadataId;
		LoadTableData();

		HeroStone.value = soulStone;
		COST_TYPE groupStoneType = GetGroupSoulStoneType();
		if (groupStoneType != COST_TYPE.SOUL_STONE)
			Player.SetPropertyCurrency(groupStoneType, groupStone);

		CharacterBase instance;
		if (TryGetInstnace(out instance))
			instance.Promote(this);

		Player.SetHeroGradeAchievement();
		OnDataChanged();
	}

	/// <summary>The hero became its evolved hero (metadata id).</summary>
	public void Evolve(int metadataId)
	{
		TableId = metadataId;
		LoadTableData();

		CharacterBase instance;
		if (TryGetInstnace(out instance))
			instance.Evolve(this);

		OnDataChanged();
	}

	public void SetHire()
	{
		IsHired = true;

		Player.AchieveHiredHeroCount();
		Player.SetHeroGradeAchievement();
		OnDataChanged();
	}

	/// <summary>It wears the inventory's weapon of the id now (and the one it wore goes back to the inventory).</summary>
	public void SetEquipWeaponId(int equipmentId)
	{
		EquippedWeaponID = Equip(EquippedWeaponID, equipmentId);
		OnEquipmentChanged(EquipmentData.TYPE.WEAPONRY);
	}

	/// <summary>It wears the inventory's accessory of the id now (and the one it wore goes back to the inventory).</summary>
	public void SetEquipAccessoryId(int equipmentId)
	{
		EquippedAccessoryID = Equip(EquippedAccessoryID, equipmentId);
		OnEquipmentChanged(EquipmentData.TYPE.ACCESSORY);
	}

	/// <summary>Reads its character table row again and tells the screens.</summary>
	public void UpdateCharacterTableData()
	{
		LoadTableData();
		OnDataChanged();
	}

	/// <summary>Its talents changed: its battle instance takes them up, and the screens are told.</summary>
	public void SetTalent()
	{
		CharacterBase instance;
		if (TryGetInstnace(out instance))
			instance.SetTalent();
		OnDataChanged();
	}

	public override EquipmentData GetEquipment(EquipmentData.TYPE type)
	{
		int? equipmentId = type == EquipmentData.TYPE.WEAPONRY ? EquippedWeaponID : EquippedAccessoryID;
		EquipmentData equipment;
		if (equipmentId.HasValue && Player.Inventory.TryGetValue(equipmentId.Value, out equipment))
			return equipment;
		return null;
	}

	private static PlayerData Player
	{
		get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
	}

	private AbilityStageHero CreateAbilityStage()
	{
		AbilityStageHero stage = new AbilityStageHero();
		if (TableData.TableAbilityValue != null)
			stage.TableAbilityValue = (AbilityStyleOneBased)TableData.TableAbilityValue.Clone();
		stage.LevelProduct = AbilityStageHero.GetLevelMultiValue(CurrentLevel);
		stage.EnchantProduct = AbilityStageHero.GetEnchantMultiplyValue(EnchantLevel);
		stage.WeaponrySum = GetEquipmentMainAbility(EquipmentData.TYPE.WEAPONRY);
		stage.AccessorySum = GetEquipmentMainAbility(EquipmentData.TYPE.ACCESSORY);
		stage.WeaponryProduct = GetEquipmentOptionAbility(EquipmentData.TYPE.WEAPONRY);
		stage.AccessoryProduct = GetEquipmentOptionAbility(EquipmentData.TYPE.ACCESSORY);
		if (TableData.Profile != null)
		{
			stage.ArtifactSum = AbilityStageHero.GetHeroArtifactAbilitySum(TableData.Profile);
			stage.ArtifactProduct = AbilityStageHero.GetHeroArtifactAbilityProduct(TableData.Profile);
		}
		return stage;
	}

	// Marks the equipment of the new id as worn by this hero, and the one it wore (if another) as worn by no one.
	private int Equip(int? oldEquipmentId, int newEquipmentId)
	{
		Dictionary<int, EquipmentData> inventory = Player.Inventory;
		EquipmentData equipment;
		if (oldEquipmentId.HasValue && oldEquipmentId.Value != newEquipmentId
			&& inventory.TryGetValue(oldEquipmentId.Value, out equipment) && equipment.OwnerID == Id)
		{
			equipment.OwnerID = null;
		}
		if (inventory.TryGetValue(newEquipmentId, out equipment))
			equipment.OwnerID = Id;
		return newEquipmentId;
	}

	private void OnEquipmentChanged(EquipmentData.TYPE type)
	{
		CharacterBase instance;
		if (TryGetInstnace(out instance))
			instance.OnEquipmentAbilityChanged(this, type);

		OnDataChanged();
	}

	private void OnDataChanged()
	{
		if (NotifyDataChanged != null)
			NotifyDataChanged(this);
		Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.HeroProperty);
	}
}
