using System;

public static class AbilityEnums
{
	// Character stats. The value is the index into AbilityStyleBase.vals.
	public enum ABILITY
	{
		NONE = 0,
		HP = 1,
		ATK = 2,
		/// <summary>
		/// Values from here on follow on from ATK = 2 (ATKSPD = 3 … COOLDOWN = 12), so inserting or
		/// moving a member shifts every later index into vals.
		/// </summary>
		ATKSPD,
		MOVSPD,
		P_DEF,
		M_DEF,
		CRITCHANCE,
		CRITDMG,
		EVADE,
		ATKRNG,
		SKILL_DMG,
		COOLDOWN,
	}

	// Which set of factors makes up a character's stats (AbilityEntity.AbilityPresetToFlag).
	public enum PRESET
	{
		ENEMY_STAGE_NORAML,
		ENEMY_STAGE_BOSS,
		ENEMY_DUNGEON_NORAML,
		ENEMY_DUNGEON_BOSS,
		LEAGUE_ENEMY,
		LEAGUE_PARTY,
		LV_ENCHANT_EQUIP,
		HERO_IN_STAGE,
		HERO_IN_DUNGEON,
		INTRO_CHARACTER,
		OUTDATED,
	}

	// Stat factors, in the order they are applied (AbilityStageHero.GetAbilitySet).
	// _S: summed, _P: multiplied. LAST closes the list.
	[Flags]
	public enum FAC
	{
		NONE = 0,
		ORI = 1 << 0,
		LVL = 1 << 1,
		ENC = 1 << 2,
		EQU_S = 1 << 3,
		EQU_P = 1 << 4,
		ART_S = 1 << 5,
		ART_P = 1 << 6,
		BUFF_S = 1 << 7,
		NERF_S = 1 << 8,
		BUFF_P = 1 << 9,
		NERF_P = 1 << 10,
		TBUF_S = 1 << 11,
		TNER_S = 1 << 12,
		TBUF_P = 1 << 13,
		TNER_P = 1 << 14,
		EART = 1 << 15,
		ESCL = 1 << 16,
		/// <summary>
		/// Each factor is one bit, so LAST - 1 has every factor's bit set (0x1FFFF).
		/// </summary>
		LAST = 1 << 17,
	}

	// Units of a stat value (AbilityDataBase names it Unit); no value is used yet.
	public enum UNIT
	{
	}
}
