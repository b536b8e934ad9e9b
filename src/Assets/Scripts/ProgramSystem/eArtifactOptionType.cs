// Artifact option kinds. The names are the option Type strings of the artifact table (parsed with EnumUtility.Parse).
// ArtifactManager keeps a sum for every value from quest_gold (0) up to 40.
public enum eArtifactOptionType
{
	// quests
	quest_gold = 0,
	quest_level_up,
	quest_time,
	quest_open,

	// every hero
	hp,
	atk,
	atk_spd,
	critical_dmg,

	// heroes of a race
	hp_human,
	atk_human,
	hp_elf,
	atk_elf,
	hp_orc,
	atk_orc,
	hp_furry,
	atk_furry,

	// heroes of an area
	hp_bastia,
	atk_bastia,
	hp_grundal,
	atk_grundal,
	hp_hellas,
	atk_hellas,
	hp_zin,
	atk_zin,

	// gold from kills
	boss_gold,
	minion_gold,

	// enemies weakened
	stage_minion_hp,
	stage_minion_atk,
	stage_boss_hp,
	stage_boss_atk,
	dungeon_minion_hp,
	dungeon_minion_atk,
	dungeon_boss_atk,
}
