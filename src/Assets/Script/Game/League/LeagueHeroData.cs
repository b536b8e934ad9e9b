using System;

/// <summary>
/// A hero of a league party, the player's or the opponent's: the stats the league battle gives it come from its League's table
/// (AbilityController's LEAGUE_PARTY / LEAGUE_ENEMY). Parties sort by position order, the front line first.
/// </summary>
public class LeagueHeroData : HeroDataBase, IComparable<LeagueHeroData>
{
	/// <summary>
	/// Returned by GetEquipment for every type except WEAPONRY.
	/// </summary>
	private readonly EquipmentData _equippedAccessory;

	private LeagueHeroData(League league, int heroId, int metadataId, int enchantLevel, EquipmentData weapon, EquipmentData accessory)
		: base(heroId, metadataId, enchantLevel)
	{
		League = league;
		EquippedWeapon = weapon;
		_equippedAccessory = accessory;
	}

	public League League { get; private set; }

	public EquipmentData EquippedWeapon { get; private set; }

	/// <summary>One of the player's heroes, with the equipment it wears.</summary>
	public static LeagueHeroData Create(League league, HirableHeroData hero)
	{
		// The accessory is read through the hero's GetEquipment, the weapon from its WeaponData.
		return new LeagueHeroData(league, hero.Id, hero.TableId, hero.EnchantLevel, hero.WeaponData, hero.GetEquipment(EquipmentData.TYPE.ACCESSORY));
	}

	/// <summary>An opponent's hero, as the opponent's party JSON gives it.</summary>
	public static LeagueHeroData Create(League league, int heroId, int metadataId, int enchantLevel, EquipmentData weapon, EquipmentData accessory)
	{
		return new LeagueHeroData(league, heroId, metadataId, enchantLevel, weapon, accessory);
	}

	public int CompareTo(LeagueHeroData other)
	{
		// Any hero sorts before null, so null entries end up last.
		if (other == null)
			return -1;

		// Lower position order comes first; ties fall back to Id, so the order is the same on
		// every sort.
		int result = TableData.PositionOrder.CompareTo(other.TableData.PositionOrder);
		if (result == 0)
			result = Id.CompareTo(other.Id);
		return result;
	}

	public override EquipmentData GetEquipment(EquipmentData.TYPE type)
	{
		// Every type other than WEAPONRY gets the accessory.
		return type == EquipmentData.TYPE.WEAPONRY ? EquippedWeapon : _equippedAccessory;
	}
}
