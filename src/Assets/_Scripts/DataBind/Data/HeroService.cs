using Boomlagoon.JSON;
using Ignite.DataBind.Data;
using UnityEngine;

/// <summary>
/// The player's heroes as the hero tab changes them.
///
/// Hire: the reply of heroes/{id}/hire (APIHelper.HeroHire):
///   hero_id     the hired hero's id (HirableHeroData.Id)
///   soul_stone  the hero's soul stones left after the hire
///   equipment   {"weapon": equipment, "accessory": equipment}, the equipment it comes with (EquipmentData's JSON), worn at once
/// </summary>
public static class HeroService
{
	/// <summary>
	/// Applies a hire: the hero is hired, wears the equipment it comes with and is new until its details are seen
	/// (HeroProperty and GetNewHero are notified).
	/// </summary>
	public static void Hire(JSONObject json)
	{
		PlayerData playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;

		HirableHeroData hero = playerData.GetHirableCharacterDataByID(json.GetNumber("hero_id").ToIntSafe());
		if (hero == null)
		{
			Debug.LogWarning("HeroService.Hire: no hero of the reply: " + json.ToString());
			return;
		}

		if (json.ContainsKey("soul_stone"))
			hero.HeroStone.value = json.GetNumber("soul_stone");

		JSONObject equipments = json.GetObject("equipment");
		if (equipments != null)
		{
			JSONObject weaponJson = equipments.GetObject("weapon");
			if (weaponJson != null)
			{
				EquipmentData weapon = new EquipmentData(weaponJson);
				playerData.Inventory[weapon.ID] = weapon;
				hero.SetEquipWeaponId(weapon.ID);
			}

			JSONObject accessoryJson = equipments.GetObject("accessory");
			if (accessoryJson != null)
			{
				EquipmentData accessory = new EquipmentData(accessoryJson);
				playerData.Inventory[accessory.ID] = accessory;
				hero.SetEquipAccessoryId(accessory.ID);
			}
		}

		hero.SetNewTag();
		hero.SetHire();

		Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.GetNewHero);
	}

	/// <summary>The player has looked at the hero of the row: it is new no more.</summary>
	public static void SetOldTag(HeroDataContext context)
	{
		HirableHeroData hero = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByTableID(context.TableId);
		if (hero != null)
			hero.SetOldTag();

		context.IsNew = false;
	}
}
