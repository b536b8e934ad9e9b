/*
 * Shows one party member's dungeon damage as a number and as a bar measured against a shared
 * highest-damage value. Initialize fills the row and subscribes both to the hero's damage total
 * and to the dungeon's highest-damage notifications. Both paths end in DisplayDamageCallback,
 * which reads the cached total of this row.
 */
using UnityEngine;
using UnityEngine.UI;

public class DungeonDamageMeterList : MonoBehaviour {

    public HeroSlot PartymemberSlot;

    public Text DamageAmountText;
    public Text DamageText;
    public Text CharacterNameText;
    public Slider DamageMeterProgressBar;

    /// <summary>
    /// Latest total for this hero, kept so that a highest-damage notification raised by another row
    /// can redraw this bar.
    /// </summary>
    private double _damageCache;

    public void Start()
    {
        DamageAmountText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        DamageText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        CharacterNameText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
    }

    public void Initialize(HirableHeroData hero)
    {
        gameObject.SetActive(true);

        PartymemberSlot.UpdateByLeagueHeroData(hero);
        CharacterNameText.text = hero.TableData.Description.CharacterNameKey.ToLocalized();
        DamageText.text = "attack_amount".ToLocalized();
        DamageAmountText.text = "0";
        DamageMeterProgressBar.minValue = 0f;
        DamageMeterProgressBar.maxValue = 1f;
        DamageMeterProgressBar.value = 0.0f;
        _damageCache = 0;

        hero.TotalDamageInjures.Subscribe(gameObject, UpdateHighestTotalDamamgeCallback);
        BattleStateDungeon.SubscribeHighestTotalDamamge(gameObject, DisplayDamageCallback);
    }

    void UpdateHighestTotalDamamgeCallback(double damamge)
    {
        // Stores this hero's total in the cache, writes it into the shared highest value, then
        // redraws.
        BattleStateDungeon.HighestTotalDamamge = _damageCache = damamge;
        DisplayDamageCallback(BattleStateDungeon.HighestTotalDamamge);
    }

    void DisplayDamageCallback(double newHighestDamage)
    {
        DamageAmountText.text = _damageCache.ToBigNum();
        // The bar is this hero's share of the highest: 250 against 1000 fills a quarter.
        DamageMeterProgressBar.value = (float)(_damageCache / newHighestDamage);
    }

    public void Reset()
    {
        gameObject.SetActive(false);
    }

}
