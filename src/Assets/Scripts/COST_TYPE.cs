// Kinds of currency. The lower-cased name is the server's JSON key (user_property["gem"], "group_soul_stone_elf", ...).
// 1000000 - 1000030 is the soul stone range (see CostTypeExtension.ToIcon).
public enum COST_TYPE
{
	GEM = 0,
	GOLD,
	RUNE_STONE,
	ANCIENT_COIN,
	HONOR_COIN,
	DUNGEON_TICKET,
	LEAGUE_TICKET,
	CASH,

	SOUL_STONE = 1000000,
	GROUP_SOUL_STONE_HUMAN = 1000001,
	GROUP_SOUL_STONE_ELF = 1000002,
	GROUP_SOUL_STONE_ORC = 1000003,
	GROUP_SOUL_STONE_FURRY = 1000004,
}
