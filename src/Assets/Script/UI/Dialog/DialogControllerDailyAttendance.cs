/*
 * Builds the daily attendance dialog from the event manager's attendance events and the player's
 * attendance record. Build does its setup once per opening, guarded by _isActivated, which OnClose
 * resets. It keeps only events the player has progress in and destroys the panels and tabs of
 * events that dropped out. It fills the monthly reward list in place, and for every other event it
 * instantiates a reward panel plus a cloned tab toggle and caches the pair in eventObjects.
 * OnClickMenu then shows the panel whose name matches the selected toggle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerDailyAttendance : DialogController
{
	public Text TitleText;
	public Text DescText;
	public Text DateText;
	public GameObject Attends;
	public GameObject Monthly;
	public GameObject TabMenu;

	/// <summary>
	/// Id of the monthly event found in Build; OnClickMenu uses it to refill the header texts when
	/// the Monthly tab is chosen.
	/// </summary>
	private int monthlyEventID;

	private bool _isActivated;
	/// <summary>
	/// Maps an event id to its instantiated reward panel (Key) and tab toggle (Value). It survives
	/// closing, so later builds reuse the existing objects.
	/// </summary>
	private Dictionary<int, KeyValuePair<GameObject, GameObject>> eventObjects
		= new Dictionary<int, KeyValuePair<GameObject, GameObject>>();
	
	protected override void Awake()
	{
		base.Awake();
		_isActivated = false;
	}

	public override void Build(DialogData data)
	{
		if (data.Type != DialogType.DailyAttendance)
			return;

		// Skips the rebuild when Build runs again while the dialog is still open.
		if (!_isActivated)
		{
			var attendInfo = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Attends;

			// 새로 와서 달라진 녀석들 정리
			var eventIDs = new List<int>(Singleton.Normal<EventManager>.Instance.AttendEvents.Keys).FindAll(id =>
			{
				// An event counts only when the record holds a non-empty list of received days or
				// a positive day number; a 0 or an empty list drops it.
				if (!attendInfo.ContainsKey(id))
					return false;

				if (attendInfo[id] is List<int>)
					return (attendInfo[id] as List<int>).Count > 0;
				else
					return (int)attendInfo[id] > 0;
			});
			// Cached objects of events no longer in the filtered list are destroyed and removed,
			// so stale tabs do not stay on screen.
			var deleteKeys = new List<int>(eventObjects.Keys).FindAll(id => eventIDs.IndexOf(id) == -1);
			for (int i = 0; i < deleteKeys.Count; i++)
			{
				Destroy(eventObjects[deleteKeys[i]].Key);
				Destroy(eventObjects[deleteKeys[i]].Value);
				eventObjects.Remove(deleteKeys[i]);
			}

			// With no events to show, the header texts, the monthly list and the whole tab bar are
			// hidden.
			if (eventIDs.Count == 0)
			{
				TitleText.gameObject.SetActive(false);
				DescText.gameObject.SetActive(false);
				DateText.gameObject.SetActive(false);
				Monthly.SetActive(false);
				TabMenu.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				// The tab bar is shown only when more than one attendance event exists, counted
				// before filtering.
				TabMenu.transform.parent.gameObject.SetActive(Singleton.Normal<EventManager>.Instance.AttendEvents.Count > 1);

				var attendToggle = TabMenu.transform.Find("Monthly").gameObject;
				// The Monthly toggle is switched off during setup, so the final isOn = true is a
				// real change of value made after all panels are built.
				attendToggle.GetComponent<Toggle>().isOn = false;
				for (int i = 0; i < eventIDs.Count; i++)
				{
					var eventData = Singleton.Normal<EventManager>.Instance.AttendEvents[eventIDs[i]];
					if (eventData.Type == EventManager.AttendEventData.TYPE.MONTHLY)
					{
						monthlyEventID = eventIDs[i];
						SetTexts(string.IsNullOrEmpty(eventData.Title)
							? Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_daily_reward", string.Empty)
							: eventData.Title,
							string.IsNullOrEmpty(eventData.Desc)
							? Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_daily_reward_desc", string.Empty)
							: eventData.Desc,
							eventData.StartDate, eventData.EndDate);

						for (int j = 0; j < Monthly.transform.childCount; j++)
						{
							var item = Monthly.transform.GetChild(j).GetComponent<DailyRewardListItem>();
							// Child slots beyond the reward count are hidden; a 28-reward month
							// with 31 slots hides the last three.
							if (j < eventData.Rewards.Count)
							{
								item.gameObject.SetActive(true);

								int dayIndex = j + 1;
								// The monthly record is read as a single day number. With today =
								// 3, days 1–2 are RECEIVED, day 3 is TODAY and the rest are
								// FUTURE.
								int today = (int)attendInfo[eventIDs[i]];
								item.SetData("DAY " + dayIndex,
									dayIndex == today ? DailyRewardListItem.DAY.TODAY : (dayIndex < today ? DailyRewardListItem.DAY.RECEIVED : DailyRewardListItem.DAY.FUTURE),
									eventData.Rewards[j].Key, eventData.Rewards[j].Value);
							}
							else
								item.gameObject.SetActive(false);
						}
					}
					else
					{
						// Panels are created only once per event. A missing bundle prefab or a
						// failed toggle clone leaves no entry, and the event is then skipped
						// below.
						if (!eventObjects.ContainsKey(eventIDs[i]))
						{
							var attendsPrefab = Singleton.MonoBehaviour<BundleManager>.Instance.GetResource<GameObject>(global::BundleManager.BundleType.prefabs, "ui/attend", eventData.Resource, false);
							var attends = attendsPrefab != null ? Instantiate(attendsPrefab) : null;
							if (attends != null)
							{
								// The tab is cloned from the Monthly toggle and renamed to the
								// event id; OnClickMenu matches it to the panel of the same name.
								var toggle = Instantiate(attendToggle);
								if (toggle == null)
									Destroy(attends);
								else
								{
									attends.name = eventIDs[i].ToString();
									attends.transform.parent = Attends.transform;
									attends.transform.localScale = Vector3.one;
									attends.transform.localPosition = Vector3.zero;
									attends.SetActive(false);

									toggle.name = eventIDs[i].ToString();
									toggle.transform.Find("Text").GetComponent<Text>().text = eventData.Title;
									toggle.transform.parent = TabMenu.transform;
									toggle.transform.localScale = Vector3.one;
									toggle.transform.localPosition = Vector2.zero;
									toggle.GetComponent<Toggle>().isOn = false;

									eventObjects[eventIDs[i]] = new KeyValuePair<GameObject, GameObject>(attends, toggle);
								}
							}
						}

						if (eventObjects.ContainsKey(eventIDs[i]))
						{
							var today = 0;
							List<int> receivedList = new List<int>();
							// A list record holds received day numbers, and today is the highest
							// of them; a plain int record is today directly.
							if (attendInfo[eventIDs[i]] is List<int>)
							{
								receivedList = attendInfo[eventIDs[i]] as List<int>;
								if (receivedList.Count > 0)
									today = receivedList.Max();
							}
							else
								today = (int)attendInfo[eventIDs[i]];

							var sets = eventObjects[eventIDs[i]].Key.GetComponentsInChildren<DailyRewardListItem>();
							for (int j = 0; j < sets.Length; j++)
							{
								try
								{
									// Reward slots are matched by their object name, parsed as a
									// 1-based day index; names that fail to parse fall into the
									// empty catch and are left untouched.
									var index = int.Parse(sets[j].name);
									if (index > 0 && index <= eventData.Rewards.Count)
									{
										sets[j].gameObject.SetActive(true);

										// Days before today stay RECEIVED unless a received list
										// exists and lacks that day, which makes it PAST. For the
										// list {1,3}, day 2 is PAST, day 3 is TODAY and day 4 is
										// FUTURE.
										var status = DailyRewardListItem.DAY.RECEIVED;
										if (index == today)
											status = DailyRewardListItem.DAY.TODAY;
										else if (index > today)
											status = DailyRewardListItem.DAY.FUTURE;
										else if (receivedList.Count > 0 && receivedList.IndexOf(index) == -1)
											status = DailyRewardListItem.DAY.PAST;

										// DATE events label each slot with a calendar day: the
										// start date plus index minus one, so a start on the 10th
										// gives index 3 the 12th.
										sets[j].SetData(eventData.Type == EventManager.AttendEventData.TYPE.DATE
											? string.Format("str_day".ToLocalized(), eventData.StartDate.AddDays(index - 1).Day)
											: "DAY " + index,
											status, eventData.Rewards[index - 1].Key, eventData.Rewards[index - 1].Value);
									}
									else
										sets[j].gameObject.SetActive(false);
								}
								catch { }
							}
						}
					}
				}
				attendToggle.GetComponent<Toggle>().isOn = true;
			}

			_isActivated = true;
		}
	}

	private void SetTexts(string title, string desc, System.DateTime startDate, System.DateTime endDate)
	{
        if (string.IsNullOrEmpty(title))
			TitleText.gameObject.SetActive(false);
		else
		{
			TitleText.gameObject.SetActive(true);
			TitleText.text = title;
		}

		if (string.IsNullOrEmpty(desc))
			DescText.gameObject.SetActive(false);
		else
		{
			DescText.gameObject.SetActive(true);
			DescText.text = desc;
		}

		// Both dates print as yy/MM/dd, joined by a tilde.
		DateText.text = startDate.ToString("yy/MM/dd") + " ~ " + endDate.ToString("yy/MM/dd");
	}

	// 메뉴가 변경시 호출
	public void OnClickMenu(GameObject obj)
	{
		// A toggle turning off is only made clickable again. The toggle that turned on does all
		// the work and is locked, so clicking it again cannot switch it off.
		if (!obj.GetComponent<Toggle>().isOn)
		{
			obj.GetComponent<Toggle>().interactable = true;
			return;
		}

		obj.GetComponent<Toggle>().interactable = false;

		// The monthly tab restores the monthly header texts only if that event still exists.
		if (obj.name == "Monthly")
		{
			// 월간 보상
			if (Singleton.Normal<EventManager>.Instance.AttendEvents.ContainsKey(monthlyEventID))
			{
				Monthly.gameObject.SetActive(true);

				var attendEvent = Singleton.Normal<EventManager>.Instance.AttendEvents[monthlyEventID];
				SetTexts(string.IsNullOrEmpty(attendEvent.Title)
					? Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_daily_reward", string.Empty)
					: attendEvent.Title,
					string.IsNullOrEmpty(attendEvent.Desc)
					? Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_daily_reward_desc", string.Empty)
					: attendEvent.Desc,
					attendEvent.StartDate, attendEvent.EndDate);
			}
		}
		else
			Monthly.gameObject.SetActive(false);

		for (int i = 0; i < Attends.transform.childCount; i++)
		{
			var attendEvent = Attends.transform.GetChild(i);
			// A child with the monthly object's name is skipped, so this loop never hides it.
			if (attendEvent.name == Monthly.name)
				continue;

			if (attendEvent.name == obj.name)
			{
				attendEvent.gameObject.SetActive(attendEvent.name == obj.name);

				try
				{
					// The panel name is the event id; a parse failure or an unknown id is
					// swallowed, and the header keeps its previous texts.
					var attendId = int.Parse(attendEvent.name);
					var eventData = Singleton.Normal<EventManager>.Instance.AttendEvents[attendId];
					SetTexts(eventData.Title, eventData.Desc, eventData.StartDate, eventData.EndDate);
				}
				catch { }
			}
			else
				attendEvent.gameObject.SetActive(false);
		}
	}

	public void OnClickClose()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.DailyAttendance);
		// The close moment is stored in PlayerPrefs as a server-time string under
		// LastAttendCloseTime.
		PlayerPrefs.SetString(ConstantValue.LastAttendCloseTime, ServerTime.Now.ToString());
	}

	public override void OnClose()
	{
		base.OnClose();

		// Clearing the flag lets the next Build rebuild against the latest attendance data.
		_isActivated = false;
	}
}
