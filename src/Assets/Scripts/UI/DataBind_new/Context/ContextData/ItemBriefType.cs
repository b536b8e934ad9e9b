// Kind of the thing an ItemBriefContext stands for. The game's one non-weapon equipment kind is an accessory:
// ItemBriefContext names it Armor, the inventory Accessory.
public enum ItemBriefType
{
	Weapon,
	Accessory,
	Armor = Accessory,
	Consumable,
	Material,
	Currency,
}
