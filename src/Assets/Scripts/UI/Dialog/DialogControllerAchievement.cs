/*
 * Drives the achievement dialog's three tabs: achievements, daily missions and weekly missions.
 * Each tab is a UIScrollRect whose rows are filled by a SetObject callback that indexes a list
 * this class rebuilds from PlayerData. Build runs once per opening, syncs achievements and
 * requests the list from the server. The success handler then rebuilds all three lists, and each
 * rebuild also sets its tab's new icon, before a starting tab is picked from those icons.
 * Observers added in Build are removed in OnClose, while those added in Start are never removed
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerAchievement : DialogController
{
	[SerializeField]
	public Text TitleText;

	[SerializeField]
	public Text HonorCoinPropertyText;

	[SerializeField]
	public Text GemPropertyText;

	[Header("TabButtons")]
	[SerializeField]
	public Toggle AchievementToggle;

	[SerializeField]
	public Toggle DailyMissionToggle;

	[SerializeField]
	public Toggle WeeklyMissionToggle;

	[Header("SCROLL AREA")]
	[SerializeField]
	public UIScrollRect AchievementScroll;

	[SerializeField]
	public UIScrollRect DailyMissionScroll;

	[SerializeField]
	public UIScrollRect WeeklyMissionScroll;

	[SerializeField]
	public GridLayoutGroup AchievementGrid;

	[SerializeField]
	public GridLayoutGroup DailyMissionGrid;

	[SerializeField]
	public GridLayoutGroup WeeklyMissionGrid;

	[SerializeField]
	public Text AchievementText;

	[SerializeField]
	public Text DailyMissionText;

	[SerializeField]
	public Text WeeklyMissionText;

	[SerializeField]
	public GameObject AchievementNewIcon;

	[SerializeField]
	public GameObject DailyMissionNewIcon;

	[SerializeField]
	public GameObject WeeklyMissionNewIcon;

	/// <summary>
	/// Set by Build and cleared by OnClose, so a repeated Build while the dialog is open neither
	/// re-registers observers nor fetches again.
	/// </summary>
	private bool isDialogOn;

	/// <summary>
	/// The scroll currently shown. It is null until the first ChangeTab, which hides it before
	/// showing the next one.
	/// </summary>
	private UIScrollRect currentTab;

	/// <summary>
	/// Backing lists for the scroll rows. The row callbacks index them by dataId, so each refresh
	/// replaces a list before passing its Count to Init.
	/// </summary>
	public List<AchievementListUpdateData> achievementUpdateDatas;

	public List<MissionListUpdateData> dailyMissionUpdateDatas;

	public List<MissionListUpdateData> weeklyMissionUpdateDatas;

	/// <summary>
	/// Binds the row fill callbacks and subscribes to events kept for the object's lifetime: a
	/// finished achievement reloads the list from the server, and completions light the matching
	/// tab icon.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		AchievementScroll.SetObject = SetAchievementList;
		DailyMissionScroll.SetObject = SetDailyMissionList;
		WeeklyMissionScroll.SetObject = SetWeeklyMissionList;
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.AchievementFinish, GetAchievementList);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.AccomplishedAchievement, SetNewAchievementIcon);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.CompleteDailyMission, SetNewDailyMissionIcon);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.CompleteWeeklyMission, SetNewWeeklyMissionIcon);
	}

	/// <summary>
	/// Only ever turned on here. The next GetAchievementDatas can turn it off again if nothing is
	/// reachable.
	/// </summary>
	private void SetNewAchievementIcon()
	{
		AchievementNewIcon.SetActive(true);
	}

	private void SetNewDailyMissionIcon()
	{
		DailyMissionNewIcon.SetActive(true);
	}

	private void SetNewWeeklyMissionIcon()
	{
		WeeklyMissionNewIcon.SetActive(true);
	}

	public override void Build(DialogData data)
	{
		if (!(data is DialogDataAchievement))
		{
			Debug.LogError("Invalid dialog data!");
			return;
		}
		// Initialization below runs only on the first Build after opening; a Build with the wrong
		// data type is logged and changes nothing.
		if (!isDialogOn)
		{
			isDialogOn = true;
			TitleText.text = "achievement_title".ToLocalized();
			AchievementText.text = "str_overlay_achievement".ToLocalized();
			DailyMissionText.text = "daily_mission".ToLocalized();
			WeeklyMissionText.text = "weekly_mission".ToLocalized();
			// All scrolls start hidden, so nothing shows until ChangeTab picks one after the
			// server reply.
			AchievementScroll.gameObject.SetActive(false);
			DailyMissionScroll.gameObject.SetActive(false);
			WeeklyMissionScroll.gameObject.SetActive(false);
			Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SynchronizationAchievement();
			GetAchievementList();
			// Property texts are filled now and then kept current by the PlayerProperty observer
			// registered below.
			UpdateGameProperty();
			Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PlayerProperty, UpdateGameProperty);
			Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.AchievementDataChanged, RefreshAchievementList);
			Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.ChangeDailyMissionData, RefreshDailyMissionList);
			Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.ChangeWeeklyMissionData, RefreshWeeklyMissionList);
		}
	}

	/// <summary>
	/// Resets the toggles so daily missions are selected next time, clears isDialogOn so the next
	/// Build initializes again, and removes only the four observers that Build added.
	/// </summary>
	public override void OnClose()
	{
		base.OnClose();
		isDialogOn = false;
		DailyMissionToggle.isOn = true;
		WeeklyMissionToggle.isOn = false;
		AchievementToggle.isOn = false;
		Singleton.Normal<NotificationCenter>.Instance.Delete(NotificationCenter.Subject.PlayerProperty, UpdateGameProperty);
		Singleton.Normal<NotificationCenter>.Instance.Delete(NotificationCenter.Subject.AchievementDataChanged, RefreshAchievementList);
		Singleton.Normal<NotificationCenter>.Instance.Delete(NotificationCenter.Subject.ChangeDailyMissionData, RefreshDailyMissionList);
		Singleton.Normal<NotificationCenter>.Instance.Delete(NotificationCenter.Subject.ChangeWeeklyMissionData, RefreshWeeklyMissionList);
	}

	/// <summary>
	/// Asks the server for achievement data. A failure goes to PlayerData's handler, so the lists
	/// are not rebuilt in that case. Also called by the AchievementFinish observer.
	/// </summary>
	public void GetAchievementList()
	{
		APIHelper.AcheivementList(OnSuccessGetAchievementList, Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OnFailedGetAcheivementList);
	}

	/// <summary>
	/// Stores the reply in PlayerData and rebuilds every list, which sets the icons, then picks the
	/// tab: daily when no icon or the daily icon is lit, else weekly, else achievements. Example:
	/// only the weekly icon lit opens the weekly tab. The callback is called directly, so ChangeTab
	/// runs even when the toggle was already on and setting isOn fires no change.
	/// </summary>
	private void OnSuccessGetAchievementList(Boomlagoon.JSON.JSONObject json)
	{
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OnSuccessGetAcheivementList(json);
		RefreshAllList();
		if (!AchievementNewIcon.activeInHierarchy && !WeeklyMissionNewIcon.activeInHierarchy && !DailyMissionNewIcon.activeInHierarchy)
		{
			DailyMissionToggle.isOn = true;
			DailyMissionToggleCallback(true);
		}
		else if (DailyMissionNewIcon.gameObject.activeInHierarchy)
		{
			DailyMissionToggle.isOn = true;
			DailyMissionToggleCallback(true);
		}
		else if (WeeklyMissionNewIcon.gameObject.activeInHierarchy)
		{
			WeeklyMissionToggle.isOn = true;
			WeeklyMissionToggleCallback(true);
		}
		else
		{
			AchievementToggle.isOn = true;
			AchievementToggleCallback(true);
		}
	}

	private void RefreshAllList()
	{
		RefreshAchievementList();
		RefreshDailyMissionList();
		RefreshWeeklyMissionList();
	}

	/// <summary>
	/// Rebuilds the data, gives the scroll the new row count and redraws it. It is also bound to
	/// AchievementDataChanged while the dialog is open.
	/// </summary>
	private void RefreshAchievementList()
	{
		achievementUpdateDatas = GetAchievementDatas();
		AchievementScroll.Init(achievementUpdateDatas.Count);
		AchievementScroll.Refresh();
	}

	private void RefreshDailyMissionList()
	{
		dailyMissionUpdateDatas = GetDailyMissionDatas();
		DailyMissionScroll.Init(dailyMissionUpdateDatas.Count);
		DailyMissionScroll.Refresh();
	}

	private void RefreshWeeklyMissionList()
	{
		weeklyMissionUpdateDatas = GetWeeklyMissionDatas();
		WeeklyMissionScroll.Init(weeklyMissionUpdateDatas.Count);
		WeeklyMissionScroll.Refresh();
	}

	/// <summary>
	/// Row fill callback for AchievementScroll: dataId selects an entry in achievementUpdateDatas,
	/// and the row's AchievementListItem renders it.
	/// </summary>
	public void SetAchievementList(GameObject gameObject, int index, int dataId)
	{
		AchievementListUpdateData data = achievementUpdateDatas[dataId];
		CSVData.AchievementData achievementDataById = Singleton.Normal<CSVData>.Instance.GetAchievementDataById(data.metadataId);
		AchievementListItem component = gameObject.GetComponent<AchievementListItem>();
		gameObject.GetComponent<AchievementListItem>().UpdateByData(data);
	}

	/// <summary>
	/// Row fill callback for the daily scroll. dataId indexes dailyMissionUpdateDatas, and
	/// MissionListItem renders the entry.
	/// </summary>
	public void SetDailyMissionList(GameObject gameObject, int index, int dataId)
	{
		MissionListUpdateData data = dailyMissionUpdateDatas[dataId];
		CSVData.MissionData missionDataById = Singleton.Normal<CSVData>.Instance.GetMissionDataById(data.metaDataId);
		MissionListItem component = gameObject.GetComponent<MissionListItem>();
		gameObject.GetComponent<MissionListItem>().UpdateByData(data);
	}

	/// <summary>
	/// Row fill callback for the weekly scroll, reading weeklyMissionUpdateDatas.
	/// </summary>
	public void SetWeeklyMissionList(GameObject gameObject, int index, int dataId)
	{
		MissionListUpdateData data = weeklyMissionUpdateDatas[dataId];
		CSVData.MissionData missionDataById = Singleton.Normal<CSVData>.Instance.GetMissionDataById(data.metaDataId);
		MissionListItem component = gameObject.GetComponent<MissionListItem>();
		gameObject.GetComponent<MissionListItem>().UpdateByData(data);
	}

	/// <summary>
	/// Makes one row per achievement type in PlayerData.AchievementData that still has an
	/// uncompleted CSV entry, and skips types with none. The achievement icon turns on if any
	/// listed entry's progress has reached its Value.
	/// </summary>
	private List<AchievementListUpdateData> GetAchievementDatas()
	{
		bool flag = false;
		List<AchievementListUpdateData> list = new List<AchievementListUpdateData>();
		foreach (KeyValuePair<CSVData.AchievementData.TYPE, double> achievementDatum in Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData)
		{
			int? umcompletedAchievementIdByType = Singleton.Normal<CSVData>.Instance.GetUmcompletedAchievementIdByType(achievementDatum.Key);
			if (!umcompletedAchievementIdByType.HasValue)
			{
				continue;
			}
			CSVData.AchievementData achievementDataById = Singleton.Normal<CSVData>.Instance.GetAchievementDataById(umcompletedAchievementIdByType.Value);
			AchievementListUpdateData achievementListUpdateData = new AchievementListUpdateData();
			achievementListUpdateData.metadataId = umcompletedAchievementIdByType.Value;
			// rewardType is RewardName without its last underscore segment: "a_b_c" gives "a_b",
			// and "a_b" gives "a". A name without an underscore stays whole, because the loop does
			// not run.
			string text = achievementDataById.RewardName.Split('_')[0];
			for (int i = 1; i < achievementDataById.RewardName.Split('_').Length - 1; i++)
			{
				text = $"{text}_{achievementDataById.RewardName.Split('_')[i]}";
			}
			achievementListUpdateData.rewardType = text;
			list.Add(achievementListUpdateData);
			if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[achievementDataById.Type] >= (double)achievementDataById.Value)
			{
				flag = true;
			}
		}
		AchievementNewIcon.SetActive(flag);
		// Puts reachable achievements ahead of unreached ones. Within each group the comparer
		// returns 0, and List.Sort is unstable, so the order inside a group is not fixed.
		list.Sort(delegate(AchievementListUpdateData first, AchievementListUpdateData second)
		{
			CSVData.AchievementData achievementDataById2 = Singleton.Normal<CSVData>.Instance.GetAchievementDataById(first.metadataId);
			CSVData.AchievementData achievementDataById3 = Singleton.Normal<CSVData>.Instance.GetAchievementDataById(second.metadataId);
			bool flag2 = (double)achievementDataById2.Value <= Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[achievementDataById2.Type];
			bool flag3 = (double)achievementDataById3.Value <= Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[achievementDataById3.Type];
			if (flag2 && flag3)
			{
				return 0;
			}
			if (flag2 || flag3)
			{
				return (!flag2) ? 1 : (-1);
			}
			return 0;
		});
		return list;
	}

	/// <summary>
	/// Collects the missions whose CSV Cycle is DAILY, with the player's progress, and lights the
	/// daily icon if any progress meets its Goal. Returns them sorted by ascending Priority;
	/// OrderBy is stable, so ties keep the Missions enumeration order.
	/// </summary>
	private List<MissionListUpdateData> GetDailyMissionDatas()
	{
		bool flag = false;
		List<MissionListUpdateData> list = new List<MissionListUpdateData>();
		foreach (KeyValuePair<int, int> mission in Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Missions)
		{
			CSVData.MissionData missionDataById = Singleton.Normal<CSVData>.Instance.GetMissionDataById(mission.Key);
			if (missionDataById.Cycle != CSVData.MissionData.CycleType.DAILY)
			{
				continue;
			}
			MissionListUpdateData missionListUpdateData = new MissionListUpdateData();
			missionListUpdateData.metaDataId = mission.Key;
			missionListUpdateData.value = mission.Value;
			list.Add(missionListUpdateData);
			if (missionListUpdateData.value >= missionDataById.Goal)
			{
				flag = true;
			}
		}
		DailyMissionNewIcon.SetActive(flag);
		return (from data in list
			orderby Singleton.Normal<CSVData>.Instance.GetMissionDataById(data.metaDataId).Priority
			select data).ToList();
	}

	/// <summary>
	/// Same as GetDailyMissionDatas, but for WEEKLY missions and the weekly icon.
	/// </summary>
	private List<MissionListUpdateData> GetWeeklyMissionDatas()
	{
		bool flag = false;
		List<MissionListUpdateData> list = new List<MissionListUpdateData>();
		foreach (KeyValuePair<int, int> mission in Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Missions)
		{
			CSVData.MissionData missionDataById = Singleton.Normal<CSVData>.Instance.GetMissionDataById(mission.Key);
			if (missionDataById.Cycle != CSVData.MissionData.CycleType.WEEKLY)
			{
				continue;
			}
			MissionListUpdateData missionListUpdateData = new MissionListUpdateData();
			missionListUpdateData.metaDataId = mission.Key;
			missionListUpdateData.value = mission.Value;
			list.Add(missionListUpdateData);
			if (missionListUpdateData.value >= missionDataById.Goal)
			{
				flag = true;
			}
		}
		WeeklyMissionNewIcon.SetActive(flag);
		return (from data in list
			orderby Singleton.Normal<CSVData>.Instance.GetMissionDataById(data.metaDataId).Priority
			select data).ToList();
	}

	/// <summary>
	/// Gem is shown as a plain number, while HonorCoin is formatted by
	/// StringUtil.BigNumberToString.
	/// </summary>
	public void UpdateGameProperty()
	{
		GemPropertyText.text = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem.ToString();
		HonorCoinPropertyText.text = StringUtil.BigNumberToString(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.HonorCoin);
	}

	public void CloseButtonCallback()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(global::DialogType.Achievement);
	}

	/// <summary>
	/// The tab callbacks act only when a toggle turns on, so the call for the toggle turning off
	/// does nothing. ChangeTab handles hiding the previous tab.
	/// </summary>
	public void DailyMissionToggleCallback(bool activated)
	{
		if (activated)
		{
			UISoundController.Play(UISoundType.Tab);
			ChangeTab(DailyMissionScroll);
		}
	}

	public void WeeklyMissionToggleCallback(bool activated)
	{
		if (activated)
		{
			UISoundController.Play(UISoundType.Tab);
			ChangeTab(WeeklyMissionScroll);
		}
	}

	public void AchievementToggleCallback(bool activated)
	{
		if (activated)
		{
			UISoundController.Play(UISoundType.Tab);
			ChangeTab(AchievementScroll);
		}
	}

	/// <summary>
	/// On the first call there is nothing to hide, because Build has already hidden all three
	/// scrolls. Picking the current tab again hides it and shows it again.
	/// </summary>
	private void ChangeTab(UIScrollRect content)
	{
		if (currentTab != null)
		{
			currentTab.gameObject.SetActive(false);
		}
		currentTab = content;
		currentTab.gameObject.SetActive(true);
	}
}
