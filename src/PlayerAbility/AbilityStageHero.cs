/*
 * Holds a hero's ability factors and combines them into one final ability value. GetAbilitySet
 * applies the factors picked by a flag mask in a fixed order: the base table value, then the level
 * and enchant multipliers, then flat sums (with debuffs subtracted), then products (with debuffs
 * divided), and finally the enemy artifact nerf and the enemy scaler. Static helpers build the
 * level and enchant multipliers from constant growth factors. They also build artifact sums and
 * products from the options held in ArtifactManager. Clone copies every factor into a new
 * instance.
 */
using System;
using UnityEngine;
public class AbilityStageHero : AbilityDataBase
{
	/// <summary>
	/// These multipliers start at one-based 1, so applying them with *= before they are filled
	/// leaves values unchanged.
	/// </summary>
	public AbilityStyleOneBased TableAbilityValue = new AbilityStyleOneBased(1);
	public AbilityStyleOneBased LevelProduct = new AbilityStyleOneBased(1);
	public AbilityStyleOneBased EnchantProduct = new AbilityStyleOneBased(1);

	/// <summary>
	/// Flat sums start at zero, so adding an unset sum changes nothing.
	/// </summary>
	public AbilityStyleOneBased WeaponrySum = new AbilityStyleOneBased(0);
	public AbilityStyleOneBased AccessorySum = new AbilityStyleOneBased(0);
	public AbilityStyleOneBased BuffSum = new AbilityStyleOneBased(0);
	public AbilityStyleOneBased DebuffSum = new AbilityStyleOneBased(0);
	public AbilityStyleOneBased TalentBuffSum = new AbilityStyleOneBased(0);
	public AbilityStyleOneBased TalentDebuffSum = new AbilityStyleOneBased(0);
	public AbilityStyleOneBased ArtifactSum = new AbilityStyleOneBased(0);

	/// <summary>
	/// Product factors start at zero; GetHeroArtifactAbilityProduct scales its result by 0.01, so
	/// an artifact product holds fractions such as 0.15 for an option total of 15.
	/// </summary>
	public AbilityStyleZeroBased WeaponryProduct = new AbilityStyleZeroBased(0);
	public AbilityStyleZeroBased AccessoryProduct = new AbilityStyleZeroBased(0);
	public AbilityStyleZeroBased BuffProduct = new AbilityStyleZeroBased(0);
	public AbilityStyleZeroBased DebuffProduct = new AbilityStyleZeroBased(0);
	public AbilityStyleZeroBased TalentBuffProduct = new AbilityStyleZeroBased(0);
	public AbilityStyleZeroBased TalentDebuffProduct = new AbilityStyleZeroBased(0);
	public AbilityStyleZeroBased ArtifactProduct = new AbilityStyleZeroBased(0);

	public AbilityStyleZeroBased EnemyArtifactNerfProduct = new AbilityStyleZeroBased(0);

	/// <summary>
	/// Unlike the other one-based multipliers, this one starts at 0 rather than 1.
	/// </summary>
	public AbilityStyleOneBased EnemyScaler = new AbilityStyleOneBased(0);

	// can be negative.
	public AbilityStyleOneBased EquipmentMainValue
	{
		get
		{
			// Weapon plus accessory flat sums, the same total that GetAbilitySet adds for EQU_S.
			return (AbilityStyleOneBased)WeaponrySum.Clone() + AccessorySum;
		}
	}

	// can't be negative
	public AbilityStyleZeroBased EquipmentOptionalValue
	{
		get
		{
			// Weapon plus accessory products, the same pair that GetAbilitySet combines for EQU_P.
			return (AbilityStyleZeroBased) WeaponryProduct.Clone() + AccessoryProduct;
		}
	}

	public AbilityStageHero()
	{
	}

	/// <summary>
	/// for re-make the instance programtically
	/// </summary>
	public AbilityStyleOneBased CreateAbility(AbilityEnums.PRESET wantedAbilitySet)
	{
		// Starts from zero, so the ORI step supplies the base values before level and enchant
		// multiply them.
		return GetAbilitySet(wantedAbilitySet.AbilityPresetToFlag(), new AbilityStyleOneBased(0));
	}

	/// <summary>
	/// The order matters because sums land before products and products scale everything added so
	/// far. For example, base ATK 100 with level 1.1 gives 110, and a weapon sum of 20 then gives
	/// 130; adding the weapon first would give 132.
	/// </summary>
	public AbilityStyleOneBased GetAbilitySet(AbilityEnums.FAC factorFlag, AbilityStyleOneBased resInstance)
	{
		if (EnumUtility.IsMatch(AbilityEnums.FAC.ORI, factorFlag)) { resInstance += TableAbilityValue; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.LVL, factorFlag)) { resInstance *= LevelProduct; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.ENC, factorFlag)) { resInstance *= EnchantProduct; }

		// Weapon and accessory sums enter together as one step.
		if (EnumUtility.IsMatch(AbilityEnums.FAC.EQU_S, factorFlag)) { resInstance = resInstance + WeaponrySum + AccessorySum; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.ART_S, factorFlag)) { resInstance += ArtifactSum; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.BUFF_S, factorFlag)) { resInstance += BuffSum; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.NERF_S, factorFlag)) { resInstance -= DebuffSum; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.TBUF_S, factorFlag)) { resInstance += TalentBuffSum; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.TNER_S, factorFlag)) { resInstance -= TalentDebuffSum; }

		// Weapon and accessory products are first added to each other and then applied as a single
		// multiplication.
		if (EnumUtility.IsMatch(AbilityEnums.FAC.EQU_P, factorFlag)) { resInstance *= new AbilityStyleZeroBased(0) + WeaponryProduct + AccessoryProduct; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.ART_P, factorFlag)) { resInstance *= ArtifactProduct; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.BUFF_P, factorFlag)) { resInstance *= BuffProduct; }
		// Debuff products divide the value, while buff products multiply it.
		if (EnumUtility.IsMatch(AbilityEnums.FAC.NERF_P, factorFlag)) { resInstance /= DebuffProduct; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.TBUF_P, factorFlag)) { resInstance *= TalentBuffProduct; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.TNER_P, factorFlag)) { resInstance /= TalentDebuffProduct; }

		// The enemy-only factors come last, so they scale the fully buffed and debuffed value.
		if (EnumUtility.IsMatch(AbilityEnums.FAC.EART, factorFlag))
		{
			resInstance *= EnemyArtifactNerfProduct;
		}

		if (EnumUtility.IsMatch(AbilityEnums.FAC.ESCL, factorFlag))
		{
			resInstance *= EnemyScaler;
		}

		return resInstance;
	}

	/// <summary>
	/// 디버깅용으로 각각의 애트리뷰트의 합/곱/적분 값을 가져옵니다.
	/// </summary>
	public AbilityStyleOneBased GetDebugAbility(AbilityEnums.FAC factorFlag)
	{
		// Only the first matching flag in this order is reported, so a mask with several flags
		// yields one factor, and a mask that matches none yields null. ART_S is checked before
		// EQU_S here, the reverse of GetAbilitySet. Some branches return the stored instance
		// itself and others return a newly combined value.
		if (EnumUtility.IsMatch(AbilityEnums.FAC.ORI, factorFlag)) { return TableAbilityValue; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.LVL, factorFlag)) { return LevelProduct; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.ENC, factorFlag)) { return EnchantProduct; }

		if (EnumUtility.IsMatch(AbilityEnums.FAC.ART_S, factorFlag)) { return new AbilityStyleOneBased(0) + ArtifactSum; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.EQU_S, factorFlag)) { return new AbilityStyleOneBased(0) + WeaponrySum + AccessorySum; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.BUFF_S, factorFlag)) { return BuffSum; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.NERF_S, factorFlag)) { return DebuffSum; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.TBUF_S, factorFlag)) { return TalentBuffSum; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.TNER_S, factorFlag)) { return TalentDebuffSum; }

		// Zero-based products are added onto a one-based zero so that every branch returns the
		// same type.
		if (EnumUtility.IsMatch(AbilityEnums.FAC.EQU_P, factorFlag)) { return new AbilityStyleOneBased(0) + (new AbilityStyleZeroBased(0) + WeaponryProduct + AccessoryProduct); }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.ART_P, factorFlag)) { return new AbilityStyleOneBased(0) + ArtifactProduct; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.BUFF_P, factorFlag)) { return new AbilityStyleOneBased(0) + BuffProduct; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.NERF_P, factorFlag)) { return new AbilityStyleOneBased(0) + DebuffProduct; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.TBUF_P, factorFlag)) { return new AbilityStyleOneBased(0) + TalentBuffProduct; }
		if (EnumUtility.IsMatch(AbilityEnums.FAC.TNER_P, factorFlag)) { return new AbilityStyleOneBased(0) + TalentDebuffProduct; }

		if (EnumUtility.IsMatch(AbilityEnums.FAC.EART, factorFlag)) return new AbilityStyleOneBased(0) + EnemyArtifactNerfProduct;
		if (EnumUtility.IsMatch(AbilityEnums.FAC.ESCL, factorFlag)) return EnemyScaler;

		return null;
	}

	/// <summary>
	/// Desc and Profile are cloned along with every factor.
	/// </summary>
	public AbilityStageHero Clone()
	{
		return new AbilityStageHero
		{
			Desc = Desc.Clone(),
			Profile = Profile.Clone(),

			TableAbilityValue = (AbilityStyleOneBased)TableAbilityValue.Clone(),
			LevelProduct = (AbilityStyleOneBased)LevelProduct.Clone(),
			EnchantProduct = (AbilityStyleOneBased)EnchantProduct.Clone(),

			WeaponrySum = (AbilityStyleOneBased)WeaponrySum.Clone(),
			AccessorySum = (AbilityStyleOneBased)AccessorySum.Clone(),
			BuffSum = (AbilityStyleOneBased)BuffSum.Clone(),
			DebuffSum = (AbilityStyleOneBased)DebuffSum.Clone(),
			TalentBuffSum = (AbilityStyleOneBased)TalentBuffSum.Clone(),
			TalentDebuffSum = (AbilityStyleOneBased)TalentDebuffSum.Clone(),
			ArtifactSum = (AbilityStyleOneBased)ArtifactSum.Clone(),

			WeaponryProduct = (AbilityStyleZeroBased)WeaponryProduct.Clone(),
			AccessoryProduct = (AbilityStyleZeroBased)AccessoryProduct.Clone(),
			ArtifactProduct = (AbilityStyleZeroBased)ArtifactProduct.Clone(),
			BuffProduct = (AbilityStyleZeroBased)BuffProduct.Clone(),
			DebuffProduct = (AbilityStyleZeroBased)DebuffProduct.Clone(),
			TalentBuffProduct = (AbilityStyleZeroBased)TalentBuffProduct.Clone(),
			TalentDebuffProduct = (AbilityStyleZeroBased)TalentDebuffProduct.Clone(),

			EnemyArtifactNerfProduct = (AbilityStyleZeroBased)EnemyArtifactNerfProduct.Clone(),
			EnemyScaler = (AbilityStyleOneBased)EnemyScaler.Clone()
		};
	}

	/// <summary>
	/// Entries 1 and 2 become levelUpFactor raised to the level, and the rest stay 1; with a factor
	/// of 1.05 and level 10 that is about 1.629, and level 0 gives 1.
	/// </summary>
	public static AbilityStyleOneBased GetLevelMultiValue(int targetLevel)
	{
		var multiValues = new AbilityStyleOneBased(1);
		multiValues.vals[1] = Math.Pow(ConstantValue.levelUpFactor, targetLevel);
		multiValues.vals[2] = Math.Pow(ConstantValue.levelUpFactor, targetLevel);
		return multiValues;
	}

	/// <summary>
	/// Same shape as the level multiplier, using the enchant growth factor.
	/// </summary>
	public static AbilityStyleOneBased GetEnchantMultiplyValue(int targetEnchantment)
	{
		var multiValues = new AbilityStyleOneBased(1);
		multiValues.vals[1] = Math.Pow(ConstantValue.CharacterEnchantIncreaseFactor, targetEnchantment);
		multiValues.vals[2] = Math.Pow(ConstantValue.CharacterEnchantIncreaseFactor, targetEnchantment);

		return multiValues;
	}

	public static AbilityStyleOneBased GetHeroArtifactAbilitySum(CharacterProfile Profile)
	{
		var sumOfValue = new AbilityStyleOneBased(0);
		var isConnected = Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap;

		// Only critical damage receives a flat artifact sum, taken from the critical_dmg option.
		sumOfValue[AbilityEnums.ABILITY.CRITDMG] += isConnected[eArtifactOptionType.critical_dmg];

		return sumOfValue;
	}


	// Artifact 관련 Produdct값 계산
	public static AbilityStyleZeroBased GetHeroArtifactAbilityProduct(CharacterProfile Profile)
	{
		var productOfValue = new AbilityStyleZeroBased(0);

		// A missing MainGameManager is logged but does not stop the calculation.
		if (Singleton.MonoBehaviour<MainGameManager>.Instance == null)
		{
			Debug.LogError("MainGameMananger must be initalize first");
		}

		var isConnected = Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap;

		// General HP, attack and attack-speed options apply to every hero; at most one race bonus
		// and one area bonus are then added to HP and attack.
		productOfValue[AbilityEnums.ABILITY.HP] += isConnected[eArtifactOptionType.hp];
		productOfValue[AbilityEnums.ABILITY.ATK] += isConnected[eArtifactOptionType.atk];
		productOfValue[AbilityEnums.ABILITY.ATKSPD] += isConnected[eArtifactOptionType.atk_spd];

		// 종족, 지역 별 
		if (Profile.Race == RACE.HUMAN)
		{
			productOfValue[AbilityEnums.ABILITY.HP] += isConnected[eArtifactOptionType.hp_human];
			productOfValue[AbilityEnums.ABILITY.ATK] += isConnected[eArtifactOptionType.atk_human];
		}
		else if (Profile.Race == RACE.ELF)
		{
			productOfValue[AbilityEnums.ABILITY.HP] += isConnected[eArtifactOptionType.hp_elf];
			productOfValue[AbilityEnums.ABILITY.ATK] += isConnected[eArtifactOptionType.atk_elf];
		}
		else if (Profile.Race == RACE.ORC)
		{
			productOfValue[AbilityEnums.ABILITY.HP] += isConnected[eArtifactOptionType.hp_orc];
			productOfValue[AbilityEnums.ABILITY.ATK] += isConnected[eArtifactOptionType.atk_orc];
		}
		else if (Profile.Race == RACE.FURRY)
		{
			productOfValue[AbilityEnums.ABILITY.HP] += isConnected[eArtifactOptionType.hp_furry];
			productOfValue[AbilityEnums.ABILITY.ATK] += isConnected[eArtifactOptionType.atk_furry];
		}

		if (Profile.Area == AREA.BASTIA)
		{
			productOfValue[AbilityEnums.ABILITY.HP] += isConnected[eArtifactOptionType.hp_bastia];
			productOfValue[AbilityEnums.ABILITY.ATK] += isConnected[eArtifactOptionType.atk_bastia];
		}
		else if (Profile.Area == AREA.GRUNDAL)
		{
			productOfValue[AbilityEnums.ABILITY.HP] += isConnected[eArtifactOptionType.hp_grundal];
			productOfValue[AbilityEnums.ABILITY.ATK] += isConnected[eArtifactOptionType.atk_grundal];
		}
		else if (Profile.Area == AREA.HELLAS)
		{
			productOfValue[AbilityEnums.ABILITY.HP] += isConnected[eArtifactOptionType.hp_hellas];
			productOfValue[AbilityEnums.ABILITY.ATK] += isConnected[eArtifactOptionType.atk_hellas];
		}
		else if (Profile.Area == AREA.ZIN)
		{
			productOfValue[AbilityEnums.ABILITY.HP] += isConnected[eArtifactOptionType.hp_zin];
			productOfValue[AbilityEnums.ABILITY.ATK] += isConnected[eArtifactOptionType.atk_zin];
		}

		// Option totals are percentages turned into fractions: a total of 15 becomes 0.15.
		return productOfValue * 0.01;
	}
}
