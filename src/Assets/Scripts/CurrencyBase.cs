using System.Collections.Generic;
using UnityEngine;

public delegate void CurrencyHandler(CurrencyBase currency);

// The amount of one currency the player holds.
// PlayerData.CurrencyMap holds one per COST_TYPE; a currency that isn't in that map is one hero's own soul stones.
public abstract class CurrencyBase
{
	public double value;

	public Sprite GetCurrencyIcon()
	{
		return GetCostType().ToIcon();
	}

	// Colour of the soul stone progress bar: one per race for the group soul stones, one for a hero's own stones.
	public Color GetStoneColor()
	{
		switch (GetCostType())
		{
			case COST_TYPE.GROUP_SOUL_STONE_HUMAN:
				return new Color(0.96f, 0.76f, 0.26f);
			case COST_TYPE.GROUP_SOUL_STONE_ELF:
				return new Color(0.42f, 0.85f, 0.36f);
			case COST_TYPE.GROUP_SOUL_STONE_ORC:
				return new Color(0.89f, 0.33f, 0.27f);
			case COST_TYPE.GROUP_SOUL_STONE_FURRY:
				return new Color(0.80f, 0.56f, 0.32f);
			default:
				return new Color(0.66f, 0.45f, 0.96f);
		}
	}

	private COST_TYPE GetCostType()
	{
		MainGameManager manager = Singleton.MonoBehaviour<MainGameManager>.Instance;
		if (manager != null && manager.PlayerData != null)
		{
			foreach (KeyValuePair<COST_TYPE, CurrencyBase> pair in manager.PlayerData.CurrencyMap)
			{
				if (ReferenceEquals(pair.Value, this))
					return pair.Key;
			}
		}
		return COST_TYPE.SOUL_STONE;
	}
}
