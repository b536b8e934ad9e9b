/*
 * A result row showing a hero's final total damage and a bar of that damage relative to
 * BattleStateLeague.HighestTotalDamamge.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueBattleDamageResult : MonoBehaviour
{
	public HeroSlot TargetHeroSlot;
	public Text DamageAmount;
	public Slider DamageGraph;
	
	int _heroID;
	CharacterBase.CHARACTER_TYPE _characterType;

	public void Start()
	{
		DamageAmount.font = LanguageManager.Instance.GetUINumberFont();
	}

	public void Initilize(LeagueHeroData heroData)
	{
		_heroID = heroData.Id;

        gameObject.SetActive(true);
		TargetHeroSlot.UpdateByLeagueHeroData(heroData);
		DamageAmount.text = heroData.TotalDamageInjures.Val.ToBigNum();
		// The fraction is the hero's damage over the highest damage. For example, 300 against 1200
		// sets the graph to 0.25.
		DamageGraph.value = (float)(heroData.TotalDamageInjures.Val / BattleStateLeague.HighestTotalDamamge);
	}

	/// <summary>
	/// Clears the stored hero ID and hides the row.
	/// </summary>
	public void Reset()
	{
		_heroID = 0;
        gameObject.SetActive(false);
	}
}
