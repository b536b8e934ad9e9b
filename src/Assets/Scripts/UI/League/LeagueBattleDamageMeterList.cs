/*
 * One row of a live league damage meter. It shows a hero's running total damage and a bar of that
 * damage relative to BattleStateLeague.HighestTotalDamamge.
 */
using UnityEngine;
using UnityEngine.UI;


public class LeagueBattleDamageMeterList : MonoBehaviour
{
	public HeroSlot PartymemberSlot;
	public Text DamageAmountText;
	public Slider DamageMeterProgressBar;

	private double _damageCache = 0;

	public void Start()
	{
		DamageAmountText.font = LanguageManager.Instance.GetUINumberFont();
	}
	
	/// <summary>
	/// Resets the row to zero, then subscribes to the hero's total damage and to highest-damage
	/// updates, tied to this game object.
	/// </summary>
	public void Initalize(LeagueHeroData hero)
	{
        gameObject.SetActive(true);
		PartymemberSlot.UpdateByLeagueHeroData(hero);
		DamageAmountText.text = "0";

		DamageMeterProgressBar.minValue = 0;
		DamageMeterProgressBar.maxValue = 1;
		DamageMeterProgressBar.value = 0;

		_damageCache = 0;
		hero.TotalDamageInjures.Subscribe(gameObject, UpdateHighestTotalDamamgeCallback);
		BattleStateLeague.SubscribeHighestTotalDamamge(gameObject, DisplayDamageCallback);
	}

	void UpdateHighestTotalDamamgeCallback(double damamge)
	{
		// Caches this hero's new total, writes it as the shared highest value, and redraws with
		// it.
		BattleStateLeague.HighestTotalDamamge = _damageCache = damamge;
		DisplayDamageCallback(BattleStateLeague.HighestTotalDamamge);
	}

	void DisplayDamageCallback(double newHighestDamage)
	{
		DamageAmountText.text = _damageCache.ToBigNum();
		// The bar is the cached damage over the highest damage. For example, 250 against 1000
		// fills a quarter of the 0–1 range.
		DamageMeterProgressBar.value = (float)(_damageCache / newHighestDamage);
	}
	
	void InitGauge()
	{
		DamageMeterProgressBar.minValue = 0;
		DamageMeterProgressBar.maxValue = 1;
		DamageMeterProgressBar.value = 0;
	}
}
