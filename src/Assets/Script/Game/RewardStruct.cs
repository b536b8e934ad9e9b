/*
 * Describes one reward by type, identifier and amount, and resolves its icon sprite. The runtime
 * type of Identifier depends on Type: a RACE for GROUP_SOUL_STONE; an int for HERO,
 * HERO_SOUL_STONE, EQUIPMENTS and CONSUMABLES; a string for MATERIALS. Currency and ticket types
 * ignore it.
 */
using UnityEngine;

public struct RewardStruct
{
	public enum RewardType
	{
		NONE,
		HERO,
		EQUIPMENTS,
		MATERIALS,
		CONSUMABLES,
		GROUP_SOUL_STONE,
		HERO_SOUL_STONE,
		GEM,
		GOLD,
		RUNE_STONE,
		ANCIENT_COIN,
		HONOR_COIN,
		DUNGEON_TICKET,
		LEAGUE_TICKET,
		LOTTERY,
	}
	public RewardType Type;
	public object Identifier;
	/// <summary>
	/// GetRewardIconSprite does not read this amount.
	/// </summary>
	public double Value;
	public RewardStruct(RewardType type, object identifier, double value)
	{
		Type = type;
		Identifier = identifier;
		Value = value;
	}

	/// <summary>
	/// Each case casts Identifier to the type it expects, so a mismatched boxed value throws
	/// InvalidCastException. NONE, and a race that matches none of the four checks, return null.
	/// </summary>
	public Sprite GetRewardIconSprite()
	{
		Sprite _rewardIconSprite = null;
		switch (Type)
		{
			case RewardType.GROUP_SOUL_STONE:
				// The four race checks are separate ifs, so when IsMatch holds for more than one,
				// the last match wins, in the order HUMAN, ELF, ORC, FURRY.
				AbilityDataBase.RACE race = (AbilityDataBase.RACE)Identifier;
				if (race.IsMatch(AbilityDataBase.RACE.HUMAN))
					_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(ConstantValue.RewardGroupSoulStonHumanIconResourcePath);

				if (race.IsMatch(AbilityDataBase.RACE.ELF))
					_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(ConstantValue.RewardGroupSoulStoneElfIconResourcePath);

				if (race.IsMatch(AbilityDataBase.RACE.ORC))
					_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(ConstantValue.RewardGroupSoulStoneOrcIconResourcePath);

				if (race.IsMatch(AbilityDataBase.RACE.FURRY))
					_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(ConstantValue.RewardGroupSoulStoneFurryIconResourcePath);
				break;

			case RewardType.HERO_SOUL_STONE:
				int characterID = (int)Identifier;
				// Hero soul stones and heroes both show the character's icon from the character
				// table, loaded from the character_icon folder.
				string iconName = Singleton.Normal<CharacterManager>.Instance.GetTableData(characterID).CharacterIconResource;
				
				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("character_icon/{0}",iconName));
				break;

			case RewardType.GEM:
				// Currency and ticket icons load from fixed ConstantValue paths.
				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(ConstantValue.RewardGemIconResourcePath);
				break;

			case RewardType.GOLD: 
				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(ConstantValue.RewardGoldIconResourcePath);
				break;

			case RewardType.RUNE_STONE:
				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(ConstantValue.RewardRuneStoneIconResourcePath);
				break;

			case RewardType.ANCIENT_COIN:
				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(ConstantValue.RewardAncientCoinIconResourcePath);
				break;

			case RewardType.HONOR_COIN:
				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(ConstantValue.RewardHonorCoinIconResourcePath);
				break;

			case RewardType.HERO:
			{
				int id = (int)Identifier;
				string desc = Singleton.Normal<CharacterManager>.Instance.GetTableData(id).CharacterIconResource;

				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite
				(
					"character_icon/" + desc
				);
				break;
			}
			case RewardType.EQUIPMENTS:
			{
				//Equip :  장비스프라이트 
				int id = (int)Identifier;
				// Equipment icons use the CSV row's IconResource path as is, with no folder
				// prefix.
				string desc = Singleton.Normal<CSVData>.Instance.GetEquipmentDataById(id).IconResource;

				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite
				(
					desc
				);
				break;
			}
			case RewardType.LOTTERY:
			{
				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite
				(
					string.Empty
				);
				break;
			}
			case RewardType.DUNGEON_TICKET:
			{
				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite
				(
					ConstantValue.RewardDungeonTicketIconResourcePath
				);
				break;
			}
			case RewardType.LEAGUE_TICKET:
			{
				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite
				(
					ConstantValue.RewardLeagueTicketIconResourcePath
				);
				break;
			}
			
			case RewardType.MATERIALS:
			{
				// Materials are keyed by a string id and consumables by an int, so each cast must
				// match its id kind.
				var data = Singleton.Normal<CSVData>.Instance.GetMaterialDataByID((string)Identifier);
				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite
				(
					data.IconResource
				);
				break;
			}
			case RewardType.CONSUMABLES:
			{
				var data = Singleton.Normal<CSVData>.Instance.GetConsumableDataByID((int)Identifier);
				_rewardIconSprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite
				(
					data.IconResource
				);
				break;
			}
		}
		return _rewardIconSprite;
	}
}
