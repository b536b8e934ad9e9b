/*
 * Builds one league participant from server JSON: win and loss counts, rank, elo, accrued rune
 * stones, nickname and hero party. Heroes the local player owns are taken from local data; others
 * are rebuilt from their JSON fields.
 */
using System.Collections.Generic;

public class LeaguePlayer
{
	public bool isUnranked;	
	public double accrueRunestone;
	public int elo;
	public int loseCount;
	public int rank;
	public int wincount;

	public string nickName;
	public List<LeagueHeroData> heroes = new List<LeagueHeroData>();

	private LeaguePlayer() { }
	public static LeaguePlayer Create(League league, Boomlagoon.JSON.JSONObject json)
	{
		var result = new LeaguePlayer();
		result.wincount = json.GetNumber("win").ToIntSafe();
		result.loseCount = json.GetNumber("lose").ToIntSafe();
		// A player with zero wins and zero losses counts as unranked.
		result.isUnranked = result.wincount + result.loseCount < 1;
		result.rank = json.GetNumber("rank").ToIntSafe();
		result.elo = json.GetNumber("elo").ToIntSafe();
		result.accrueRunestone = json.GetNumber("accrue_rune_stone");
		result.nickName = json.ContainsKey("nickname") ? json.GetString("nickname") : Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerNickName;
		

		var heroesJson = json.ContainsKey("hero_party") ? json["hero_party"].Array : null;

		if (null == heroesJson || 0 == heroesJson.Length)
		{
			return result;
		}
		for (int index = 0; index < heroesJson.Length; index++)
		{
			var heroJson = heroesJson[index].Obj;
			LeagueHeroData heroData = null;
			int heroId = 0;

			// A party entry may be a plain number or an object. An object's id comes from hero_id,
			// else from id; if neither exists, an error is logged and heroId stays 0.
			if (heroJson == null)
				heroId = heroesJson[index].Number.ToIntSafe();
			else if (heroJson.ContainsKey("hero_id"))
				heroId = heroJson.GetNumber("hero_id").ToIntSafe();
			else if (heroJson.ContainsKey("id"))
				heroId = heroJson.GetNumber("id").ToIntSafe();
			else
				UnityEngine.Debug.LogError("What happened?");

			var hiredHero = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(heroId);
			// A hero found in local data takes precedence even when the entry carries full
			// details. A bare number with no local match is dropped, so the party can be shorter
			// than the JSON array.
			if (null != hiredHero) // player's hero
				heroData = LeagueHeroData.Create(league, hiredHero);
			else if (heroJson == null) // plain id without hero details
				continue;
			else // enemy's hero
			{
				var heroMetaId = heroJson.GetNumber("hero_metadata_id").ToIntSafe();
				var enchantLevel = heroJson.GetNumber("enchant_level").ToIntSafe();
				var equipWeapon = new EquipmentData(heroJson.GetObject("equipment_weapon"));
				var equipAccessory = new EquipmentData(heroJson.GetObject("equipment_accessory"));
				heroData = LeagueHeroData.Create(league, heroId, heroMetaId, enchantLevel, equipWeapon, equipAccessory);
			}
			result.heroes.Add(heroData);
		}
		return result;
	}
}
