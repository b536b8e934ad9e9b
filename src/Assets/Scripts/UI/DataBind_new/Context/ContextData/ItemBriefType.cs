// Kind of the thing an ItemBriefContext stands for.
public enum ItemBriefType
{
	Weapon,
	Armor,
	Accessory,
	Consumable,
	Material,
	Currency,
}
