using System;
using System.Collections.Generic;

/// <summary>
/// A hero: one of the player's (HirableHeroData) or a league opponent's (LeagueHeroData), with its enchant level and its equipment.
/// </summary>
public abstract class HeroDataBase : CharacterDataBase
{
	private const AbilityEnums.FAC LeagueAbilityFactors = AbilityEnums.FAC.ORI | AbilityEnums.FAC.ENC | AbilityEnums.FAC.EQU_S | AbilityEnums.FAC.EQU_P;

	protected HeroDataBase(int id, int tableId, int enchantLevel) : base(tableId)
	{
		Id = id;
		EnchantLevel = enchantLevel;
		TotalDamageInjures = new ObjectObs<double>(0);
	}

	/// <summary>The hero's id on the server (hero_id).</summary>
	public int Id { get; private set; }

	public int EnchantLevel { get; protected set; }

	public int Grade
	{
		get { return TableData.Grade; }
	}

	/// <summary>The damage it has dealt in the current battle (the damage meters reset it when a battle starts).</summary>
	public ObjectObs<double> TotalDamageInjures { get; private set; }

	/// <summary>The equipment it wears in the slot, or null.</summary>
	public abstract EquipmentData GetEquipment(EquipmentData.TYPE type);

	/// <summary>What the basic abilities of the equipment in the slot add to the hero's stats.</summary>
	public AbilityStyleOneBased GetEquipmentMainAbility(EquipmentData.TYPE type)
	{
		AbilityStyleOneBased ability = new AbilityStyleOneBased(0);
		EquipmentData equipment = GetEquipment(type);
		if (equipment == null || equipment.tableData == null || equipment.tableData.BasicAbilityType == null)
			return ability;

		AbilityEnums.ABILITY[] abilityTypes = equipment.tableData.BasicAbilityType;
		for (int i = 0; i < abilityTypes.Length; ++i)
		{
			ability[abilityTypes[i]] += equipment.GetTotalValue(i);
		}
		return ability;
	}

	/// <summary>The ratios (option percent / 100) by which the additional options of the equipment in the slot raise the hero's stats.</summary>
	public AbilityStyleZeroBased GetEquipmentOptionAbility(EquipmentData.TYPE type)
	{
		AbilityStyleZeroBased ability = new AbilityStyleZeroBased(0);
		EquipmentData equipment = GetEquipment(type);
		if (equipment == null || equipment.AdditionalOptions == null)
			return ability;

		for (int i = 0; i < equipment.AdditionalOptions.Length; ++i)
		{
			AdditionalOptionData option = equipment.AdditionalOptions[i];
			ability[option.Type] += option.Value * 0.01;
		}
		return ability;
	}

	/// <summary>
	/// The combat power of a party in the league: for each hero, the geometric mean of its HP and attack as the league makes them
	/// (the league's grade and evolution divisions, enchant and equipment multipliers; buffs left out), summed.
	/// A hero the league keeps out counts nothing.
	/// </summary>
	public static double GetCombatPower<T>(List<T> heroes, int leagueId) where T : HeroDataBase
	{
		CSVData.LeagueData table;
		if (heroes == null || !Singleton.Normal<CSVData>.Instance.LeagueDatas.TryGetValue(leagueId, out table))
			return 0;

		double combatPower = 0;
		for (int i = 0; i < heroes.Count; ++i)
		{
			if (heroes[i] == null)
				continue;

			AbilityStyleOneBased ability = heroes[i].GetLeagueAbility(table);
			if (ability == null)
				continue;

			combatPower += Math.Sqrt(Math.Max(0, ability[AbilityEnums.ABILITY.HP]) * Math.Max(0, ability[AbilityEnums.ABILITY.ATK]));
		}
		return combatPower;
	}

	// Its stats in a battle of the league, before buffs: the factors AbilityController applies for LEAGUE_PARTY and LEAGUE_ENEMY.
	private AbilityStyleOneBased GetLeagueAbility(CSVData.LeagueData table)
	{
		if (TableData.TableAbilityValue == null || TableData.Grade < 0 || TableData.Grade >= table.HeroGradeDivision.Length || table.HeroGradeDivision[TableData.Grade] <= 0)
			return null;

		double multiplier = 1;
		if (TableData.Evolve)
		{
			if (table.HeroEvolutionDivision.Length == 0)
				return null;
			multiplier = table.HeroEvolutionDivision[0];
		}
		multiplier /= table.HeroGradeDivision[TableData.Grade];

		AbilityStageHero stage = new AbilityStageHero();
		stage.TableAbilityValue = ((AbilityStyleOneBased)TableData.TableAbilityValue.Clone()).MulHpAtk(multiplier);
		stage.EnchantProduct = AbilityStageHero.GetEnchantMultiplyValue(MathExt.ToIntSafe(EnchantLevel * table.HeroEnchantMultiplier));
		stage.WeaponrySum = GetEquipmentMainAbility(EquipmentData.TYPE.WEAPONRY).MulHpAtk(table.EquipEnchantMultiplier);
		stage.AccessorySum = GetEquipmentMainAbility(EquipmentData.TYPE.ACCESSORY).MulHpAtk(table.EquipEnchantMultiplier);
		stage.WeaponryProduct = GetEquipmentOptionAbility(EquipmentData.TYPE.WEAPONRY).MulHpAtk(table.EquipEnchantMultiplier);
		stage.AccessoryProduct = GetEquipmentOptionAbility(EquipmentData.TYPE.ACCESSORY).MulHpAtk(table.EquipEnchantMultiplier);
		return stage.GetAbilitySet(LeagueAbilityFactors, new AbilityStyleOneBased(0));
	}
}
