using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the achievements tab (DialogControllerAchievement): the player's next achievement of a type, the player's progress
/// (PlayerData.AchievementData) against its value, its reward, and the button that claims the reward once the value is reached.
/// The claim (achievements/register) answers "result": the reward (MainGameManager.GetReward) and, optionally, "currency";
/// the achievement is then completed and the tab shows the next one of its type (AchievementDataChanged).
/// </summary>
public class AchievementListItem : MonoBehaviour
{
	private const string DescriptionKeyPrefix = "achievement_";
	private const string RewardButtonKey = "adventure_get_reward";
	private const string RewardReasonKey = "achievement_title";

	public Text DescriptionText;
	public Slider ProgressSlider;
	public Text ProgressText;
	public Image RewardIcon;
	public Text RewardValueText;
	public Button RewardButton;
	public Text RewardButtonText;

	private AchievementListUpdateData _data;
	private bool _isRequesting;

	private void Awake()
	{
		RewardButton.onClick.AddListener(OnClickReward);
	}

	public void UpdateByData(AchievementListUpdateData data)
	{
		_data = data;

		CSVData.AchievementData achievementData = Singleton.Normal<CSVData>.Instance.GetAchievementDataById(data.metadataId);
		double current = GetCurrentValue(achievementData.Type);

		string typeName = achievementData.Type.ToString();
		DescriptionText.text = string.Format((DescriptionKeyPrefix + typeName.ToLower()).ToLocalized(typeName + " {0}"), achievementData.Value);

		ProgressSlider.value = achievementData.Value > 0 ? Mathf.Clamp01((float)(current / achievementData.Value)) : 1f;
		ProgressText.text = StringFormatter.FormatSlash(Math.Min(current, achievementData.Value).ToBigNum(), ((double)achievementData.Value).ToBigNum());

		ShowReward(RewardIcon, RewardValueText, achievementData.RewardName);

		RewardButtonText.text = RewardButtonKey.ToLocalized();
		RewardButton.interactable = !_isRequesting && current >= achievementData.Value;
	}

	public void OnClickReward()
	{
		if (_data == null || _isRequesting)
			return;

		UISoundController.Play(UISoundType.Button);

		_isRequesting = true;
		RewardButton.interactable = false;

		int metadataId = _data.metadataId;
		APIHelper.AcheivementRegister(metadataId, (json) =>
		{
			_isRequesting = false;
			OnSuccessGetReward(metadataId, json);
		}, (json) =>
		{
			_isRequesting = false;
			if (_data != null)
				UpdateByData(_data);
		});
	}

	private void OnSuccessGetReward(int metadataId, JSONObject json)
	{
		Singleton.Normal<GameDataManager>.Instance.DeleteAchievementData(metadataId);
		Singleton.MonoBehaviour<MainGameManager>.Instance.ApplyRewardReply(json, RewardReasonKey);
		Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AchievementDataChanged);
	}

	private double GetCurrentValue(CSVData.AchievementData.TYPE type)
	{
		Dictionary<CSVData.AchievementData.TYPE, double> achievements = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData;
		double value;
		return achievements.TryGetValue(type, out value) ? value : 0d;
	}

	// A row's reward, its first entry (the mission rows show theirs the same way): its currency icon (none for other kinds) and amount (gold as the minutes of quest income it stands for).
	internal static void ShowReward(Image rewardIcon, Text rewardValueText, string rewardName)
	{
		CSVData.RewardData rewardData = Singleton.Normal<CSVData>.Instance.GetRewardData(rewardName);
		if (rewardData == null || rewardData.Amount == null || rewardData.Amount.Length == 0)
		{
			rewardIcon.gameObject.SetActive(false);
			rewardValueText.text = string.Empty;
			return;
		}

		double amount = rewardData.Amount[0];
		COST_TYPE costType = COST_TYPE.GEM;
		bool isCurrency = rewardData.Type != null && rewardData.Type.Length > 0 && Enum.TryParse(rewardData.Type[0], true, out costType);
		if (isCurrency)
		{
			rewardIcon.sprite = costType.ToIcon();
			if (costType == COST_TYPE.GOLD)
				amount *= Calculator.EarnGoldPerMinute();
		}

		rewardIcon.gameObject.SetActive(isCurrency);
		rewardValueText.text = amount.ToBigNum();
	}
}
