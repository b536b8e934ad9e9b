/*
 * Shows one reward row: the rank or rank-percentage condition, plus two amounts read from the
 * reward table for a given tier. Initialize makes the row visible and fills it, and Reset hides it
 * again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class LeagueRewardListItem : MonoBehaviour
{
	public Text LimitationText;
	public Text RewardAmount;
	public Text HonorCoinRewardAmount;
	public void Start()
	{
		this.LimitationText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		this.RewardAmount.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
		this.HonorCoinRewardAmount.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
	}
	public void Initialize(CSVData.LeagueRewardData data, TIER tierCount)
	{
		base.gameObject.SetActive(true);
		// A Rank of 0 marks a percentage-based row, which displays RankPercentage instead.
		if (data.Rank != 0)
		{
			if (data.Rank == 1)
			{
				this.LimitationText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("reward_limit_rank_to_one", string.Empty), data.Rank);
			}
			else
			{
				this.LimitationText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("reward_limit_rank_to_one", string.Empty), data.Rank);
			}
		}
		else
		{
			this.LimitationText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("reward_limit_rank_rate_to", string.Empty), data.RankPercentage);
		}
		int tier = (int)tierCount;
		// The reward key is RewardName, an underscore and the tier's integer value, so "x" at tier
		// 3 becomes "x_3". Amount[0] fills RewardAmount and Amount[1] fills HonorCoinRewardAmount,
		// each floored before the int cast.
		int amount = (int)Math.Floor(Singleton.Normal<CSVData>.Instance.GetRewardData(string.Format("{0}_{1}", data.RewardName, tier.ToString())).Amount[0]);
		this.RewardAmount.text = amount.ToString();
		amount = (int)Math.Floor(Singleton.Normal<CSVData>.Instance.GetRewardData(string.Format("{0}_{1}", data.RewardName, tier.ToString())).Amount[1]);
		this.HonorCoinRewardAmount.text = amount.ToString();
	}
	public void Reset()
	{
		base.gameObject.SetActive(false);
	}
}
