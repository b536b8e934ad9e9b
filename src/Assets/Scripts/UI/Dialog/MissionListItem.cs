using System;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the daily or weekly missions tab (DialogControllerAchievement): the mission, the player's count against its goal,
/// its reward, and the button that claims the reward once the goal is reached.
/// The claim (mission/{id}/get_reward) answers "result": the reward (MainGameManager.GetReward), optionally "currency", and
/// "ach_mission": {"next mission id": count} when the mission has a next level, which takes its place in PlayerData.Missions.
/// </summary>
public class MissionListItem : MonoBehaviour
{
	private const string DescriptionKeyPrefix = "mission_";
	private const string RewardButtonKey = "adventure_get_reward";
	private const string DailyRewardReasonKey = "daily_mission";
	private const string WeeklyRewardReasonKey = "weekly_mission";

	public Text DescriptionText;
	public Slider ProgressSlider;
	public Text ProgressText;
	public Image RewardIcon;
	public Text RewardValueText;
	public Button RewardButton;
	public Text RewardButtonText;

	private MissionListUpdateData _data;
	private bool _isRequesting;

	private void Awake()
	{
		RewardButton.onClick.AddListener(OnClickReward);
	}

	public void UpdateByData(MissionListUpdateData data)
	{
		_data = data;

		CSVData.MissionData missionData = Singleton.Normal<CSVData>.Instance.GetMissionDataById(data.metaDataId);

		string typeName = missionData.Type.ToString();
		DescriptionText.text = string.Format((DescriptionKeyPrefix + typeName.ToLower()).ToLocalized(typeName + " {0}"), missionData.Goal);

		ProgressSlider.value = missionData.Goal > 0 ? Mathf.Clamp01((float)data.value / missionData.Goal) : 1f;
		ProgressText.text = StringFormatter.FormatSlash(Math.Min(data.value, missionData.Goal).ToString(), missionData.Goal.ToString());

		AchievementListItem.ShowReward(RewardIcon, RewardValueText, missionData.RewardName);

		RewardButtonText.text = RewardButtonKey.ToLocalized();
		RewardButton.interactable = !_isRequesting && data.value >= missionData.Goal;
	}

	public void OnClickReward()
	{
		if (_data == null || _isRequesting)
			return;

		UISoundController.Play(UISoundType.Button);

		_isRequesting = true;
		RewardButton.interactable = false;

		int metaDataId = _data.metaDataId;
		APIHelper.MissionGetReward(metaDataId, (json) =>
		{
			_isRequesting = false;
			OnSuccessGetReward(metaDataId, json);
		}, (json) =>
		{
			_isRequesting = false;
			if (_data != null)
				UpdateByData(_data);
		});
	}

	private void OnSuccessGetReward(int metaDataId, JSONObject json)
	{
		PlayerData playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;
		CSVData.MissionData missionData = Singleton.Normal<CSVData>.Instance.GetMissionDataById(metaDataId);

		playerData.Missions.Remove(metaDataId);
		if (json.ContainsKey("ach_mission"))
			playerData.SetMissionData(json.GetObject("ach_mission"), false);

		bool isWeekly = missionData.Cycle == CSVData.MissionData.CycleType.WEEKLY;
		Singleton.MonoBehaviour<MainGameManager>.Instance.ApplyRewardReply(json, isWeekly ? WeeklyRewardReasonKey : DailyRewardReasonKey);

		Singleton.Normal<NotificationCenter>.Instance.Notify(isWeekly ? NotificationCenter.Subject.ChangeWeeklyMissionData : NotificationCenter.Subject.ChangeDailyMissionData);
	}
}
