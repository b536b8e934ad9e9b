/*
 * Runs the league tab: it fetches the league list and builds one list item per league, asks for a
 * nickname when the player has none, shows the league ticket count with a countdown to the next
 * recovery, and opens the honor shop. On entry, an empty nickname puts the list request off until
 * the nickname dialog succeeds; otherwise the list is requested at once. The ticket display and
 * its timer coroutine share _currentTicketCount and read PlayerData.LeagueTicketInfo, whose Key is
 * the count and whose Value is the next recovery time. Leaving the tab stops the timer, and
 * entering it again restarts the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;

public class UIComponentLeagueTab : UIComponent {
	public GameObject LeagueList;
	public UILeagueHonorShop HonorShop;
	public Text PlayerNickName;
	public Text LeagueTicketCount;
	public Text LeagueTicketChargeText;
	public Text HonorShopButtonText;
	public Text CautionText;
	public Text GetLeagueListFailedText;
	public RectTransform leaguePanel;
	public LeagueListItem leaguePrefab;

	/// <summary>
	/// Holds the leagues parsed from the last successful fetch, replaced as a whole each time.
	/// </summary>
	private League[] _leagueDatas;

	/// <summary>
	/// The ticket count on screen; the timer compares it with PlayerData to notice when the count
	/// changes.
	/// </summary>
	private int _currentTicketCount;

	#region Initialize
	protected override void Awake() {
		base.Awake();
	}

	public override void Initialize() {
		base.Initialize();
		HonorShopButtonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_honor_shop", string.Empty);
		CautionText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("league_desc", string.Empty);
		GetLeagueListFailedText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("get_league_list_failed", string.Empty);
		PlayerNickName.text = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerNickName;
		GetLeagueListFailedText.gameObject.SetActive(false);

		// A ticket change restarts the timer, and a maintenance notice reloads the list.
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.LeagueTicketChanged, RecoverLeagueTicketByPassedTime);
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.LeagueMaintenence, SetLeagueList);
	}

	public override void OnEnter() {
		base.OnEnter();
		if (string.IsNullOrEmpty(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerNickName)) {
			InputNickname();
		} else {
			SetLeagueList();
		}
		// Runs on both branches, so the ticket display is refreshed even while the nickname dialog
		// is open.
		RecoverLeagueTicketByPassedTime();
	}

	public override void OnExit() {
		base.OnExit();
		// Stops the countdown coroutine while the tab is hidden.
		StopAllCoroutines();
	}

	#region OnEnter functions
	public void SetLeagueList() {
		APIHelper.LeagueList(OnSuccessGetLeagueList, OnFailedGetLeagueList);
	}

	public void OnSuccessGetLeagueList(JSONObject json) {
		// Expects a "result" array whose elements are objects that League.Create parses.
		JSONArray leagueInfoJson = json["result"].Array;
		List<League> leagueDatas = new List<League>();

		for (int i = 0; i < leagueInfoJson.Length; i++) {
			var leagueData = League.Create(leagueInfoJson[i].Obj);
			leagueDatas.Add(leagueData);
		}
		_leagueDatas = leagueDatas.ToArray();
		// The callback gets each generated element and its index, and the index picks the matching
		// league from the local list.
		UiHelper.GenerateListItemByActivating<LeagueListItem>(leaguePrefab.gameObject, leaguePanel, leagueDatas.Count, (elem, idx) => {
			LeagueListItem leagueListItemElem = elem.GetComponent<LeagueListItem>();
			leagueListItemElem.Initialize(leagueDatas[idx]);
		});
	}

	public void OnFailedGetLeagueList(JSONObject json) {
		GetLeagueListFailedText.gameObject.SetActive(true);
		// Without includeInactive, GetComponentsInChildren returns only active items, so this
		// hides every item that is still showing.
		var leagueItems = leaguePanel.GetComponentsInChildren<LeagueListItem>();
		for (int i = 0; i < leagueItems.Length; i++) {
			leagueItems[i].gameObject.SetActive(false);
		}
	}	

	#endregion
	#region Nickname
	public void OnClickChangeNickName() {
		InputNickname();
	}

	private void InputNickname() {
		DialogDataInputField _inputFieldDialog = new DialogDataInputField(DialogDataInputField.InputFieldType.NickNameInput,
				success: (JSONObject json) => {
				// The new nickname comes from the "nickname" field of the response.
				Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerNickName = json.GetString("nickname");
				DialogDataAlert changedAlertDialog = new DialogDataAlert("nickname_title", "nickname_changed".ToLocalized(), null);
				PlayerNickName.text = PlayerPrefs.GetString("player_nick_name");
				// A successful nickname triggers the list request and clears any earlier failure
				// message.
				SetLeagueList();
				GetLeagueListFailedText.gameObject.SetActive(false);
			},
				fail: (JSONObject json) => {
				// A failed nickname reuses the list-failure message, and no list is requested.
				GetLeagueListFailedText.gameObject.SetActive(true);
			}
			);
		Singleton.Normal<DialogManager>.Instance.PushFirst(_inputFieldDialog);
	}
	#endregion	
	#region Timer
	public void RecoverLeagueTicketByPassedTime() {
		// Stops any running countdown first, so that only one timer updates the labels.
		StopAllCoroutines();

		_currentTicketCount = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LeagueTicketInfo.Key;
		// When the count is at or above the premium limit, no timer starts. For example, count 5
		// with limit 5 shows "5 / 5" and "MAX".
		if (_currentTicketCount >= Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.LeagueTicketLimitUpgrade)) {
			LeagueTicketChargeText.text = "MAX";
			LeagueTicketCount.text = string.Format("{0} / {1}", _currentTicketCount, Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.LeagueTicketLimitUpgrade));
		} else {
			StartCoroutine(LeagueTicketRecoveryTimer());
		}
	}

	public IEnumerator LeagueTicketRecoveryTimer() {
		LeagueTicketCount.text = string.Format("{0} / {1}", _currentTicketCount, Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.LeagueTicketLimitUpgrade));
		KeyValuePair<int, DateTime> ticketInfo;
		// Each pass re-reads the ticket info, and the loop ends as soon as the count differs from
		// the shown one in either direction.
		while (true) {
			ticketInfo = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LeagueTicketInfo;
			if (_currentTicketCount != ticketInfo.Key) {
				break;
			}
			DateTime now = ServerTime.Now;
			if (now < ticketInfo.Value) {
				var remainTime = ticketInfo.Value - now;
				// Shows total minutes, not minutes modulo 60: 75 minutes and 3 seconds left gives
				// "75:03".
				LeagueTicketChargeText.text = ((int)remainTime.TotalMinutes).ToString("00") + ":" + remainTime.Seconds.ToString("00");
				// Waits out only the sub-second part of the remaining time so the next pass lands
				// near a whole second. For example, 4.25 s left waits 0.25 s.
				yield return new WaitForSeconds(remainTime.Milliseconds * 0.001f);
			}
			// Also yields one frame, so once the recovery time has passed, the loop polls every
			// frame until PlayerData reports the new count.
			yield return null;
		}
		// Takes on the new count and redraws. If it is still below the limit, a fresh timer
		// starts. For example, 2 rising to 3 with limit 5 shows "3 / 5" and counts down again.
		_currentTicketCount = ticketInfo.Key;
		LeagueTicketCount.text = string.Format("{0} / {1}", _currentTicketCount, Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.LeagueTicketLimitUpgrade));
		if (_currentTicketCount >= Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.LeagueTicketLimitUpgrade)) {
			LeagueTicketChargeText.text = "MAX";
		}
		else {
			StartCoroutine(LeagueTicketRecoveryTimer());
		}
	}

	#endregion
	public void OnFailed(JSONObject json) {

	}

	#endregion

	#region HonorShop
	public void OnClickHonorShopButton() {
		APIHelper.ShopItemList(ShopType.Honor, OnSuccessGetHonorShopIDLists, OnFailedGetHonorShopIDLists);
	}

	public void OnSuccessGetHonorShopIDLists(JSONObject json) {
		JSONArray idList = json["result"].Array;

		int[] itemIDList = new int[idList.Length];
		for (int i = 0; i < itemIDList.Length; i++) {
			// Each id arrives as a JSON number and the int cast truncates it.
			itemIDList[i] = (int)idList[i].Number;
		}
		HonorShop.Initialize(itemIDList.ToList());
	}

	public void OnFailedGetHonorShopIDLists(JSONObject json) {

	}
	#endregion
	#region League Battle

	public void OnExitLeagueBattle() {

	}

	#endregion
}
