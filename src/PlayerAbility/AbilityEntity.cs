/// <summary>
/// Maps each ability preset to the FAC flags that GetAbilitySet applies. Enemy stage and dungeon
/// presets take base values, buff and nerf sums and products, the enemy artifact nerf and the enemy
/// scaler. League presets add enchant, equipment and talent factors but no level. LV_ENCHANT_EQUIP
/// covers only base, level, enchant and equipment. HERO_IN_STAGE is the fullest set, and
/// HERO_IN_DUNGEON is the same set without level. INTRO_CHARACTER takes base plus buff and nerf
/// factors. Any other preset logs an error and returns NONE.
/// </summary>
public static class AbilityDataExtension
{
	public static AbilityEnums.FAC AbilityPresetToFlag(this AbilityEnums.PRESET wantedAbilitySet)
	{
		switch (wantedAbilitySet)
		{
			case AbilityEnums.PRESET.ENEMY_STAGE_NORAML:
			case AbilityEnums.PRESET.ENEMY_STAGE_BOSS:
			case AbilityEnums.PRESET.ENEMY_DUNGEON_NORAML:
			case AbilityEnums.PRESET.ENEMY_DUNGEON_BOSS:
				return AbilityEnums.FAC.ORI | AbilityEnums.FAC.BUFF_S | AbilityEnums.FAC.NERF_S | AbilityEnums.FAC.BUFF_P | AbilityEnums.FAC.NERF_P | AbilityEnums.FAC.EART | AbilityEnums.FAC.ESCL;
			case AbilityEnums.PRESET.LEAGUE_ENEMY:
			case AbilityEnums.PRESET.LEAGUE_PARTY:
				return AbilityEnums.FAC.ORI | AbilityEnums.FAC.ENC | AbilityEnums.FAC.EQU_S | AbilityEnums.FAC.EQU_P | AbilityEnums.FAC.BUFF_S | AbilityEnums.FAC.NERF_S | AbilityEnums.FAC.TBUF_S | AbilityEnums.FAC.TNER_S | AbilityEnums.FAC.BUFF_P | AbilityEnums.FAC.NERF_P | AbilityEnums.FAC.TBUF_P | AbilityEnums.FAC.TNER_P;
			case AbilityEnums.PRESET.LV_ENCHANT_EQUIP:
				return AbilityEnums.FAC.ORI | AbilityEnums.FAC.LVL | AbilityEnums.FAC.ENC | AbilityEnums.FAC.EQU_S | AbilityEnums.FAC.EQU_P;
			case AbilityEnums.PRESET.HERO_IN_STAGE:
				return AbilityEnums.FAC.ORI | AbilityEnums.FAC.LVL | AbilityEnums.FAC.ENC | AbilityEnums.FAC.EQU_S | AbilityEnums.FAC.EQU_P | AbilityEnums.FAC.ART_S | AbilityEnums.FAC.BUFF_S | AbilityEnums.FAC.NERF_S | AbilityEnums.FAC.TBUF_S | AbilityEnums.FAC.TNER_S
					| AbilityEnums.FAC.ART_P | AbilityEnums.FAC.BUFF_P | AbilityEnums.FAC.NERF_P | AbilityEnums.FAC.TBUF_P | AbilityEnums.FAC.TNER_P;
			case AbilityEnums.PRESET.HERO_IN_DUNGEON:
						return AbilityEnums.FAC.ORI | AbilityEnums.FAC.ENC | AbilityEnums.FAC.EQU_S | AbilityEnums.FAC.EQU_P| AbilityEnums.FAC.ART_S | AbilityEnums.FAC.BUFF_S | AbilityEnums.FAC.NERF_S | AbilityEnums.FAC.TBUF_S | AbilityEnums.FAC.TNER_S
							| AbilityEnums.FAC.ART_P | AbilityEnums.FAC.BUFF_P | AbilityEnums.FAC.NERF_P | AbilityEnums.FAC.TBUF_P | AbilityEnums.FAC.TNER_P;
			case AbilityEnums.PRESET.INTRO_CHARACTER:
				return AbilityEnums.FAC.ORI | AbilityEnums.FAC.BUFF_S | AbilityEnums.FAC.NERF_S | AbilityEnums.FAC.BUFF_P | AbilityEnums.FAC.NERF_P;

			default:
				UnityEngine.Debug.LogError("No Ability Preset Exists" + wantedAbilitySet);
				return AbilityEnums.FAC.NONE;
		}
	}
}
