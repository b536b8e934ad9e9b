/*
 * Shows one league as a list row and drives its single confirm button, which works either as
 * "register" or as "enter". Initialize copies a League into the row and picks the button mode from
 * IsRegistered, and Start applies the localized font to every label. Registering checks the
 * nickname and the number of eligible heroes before it calls the server. A successful registration
 * switches the button to enter mode. Entering fetches opponent info into the cached League and
 * opens the league info dialog, and a failed fetch raises a maintenance notification.
 */
using Boomlagoon.JSON;
using DataStructs;
using System;
using UnityEngine;
using UnityEngine.UI;
public class LeagueListItem : MonoBehaviour
{
	public Button LeagueConfirm;
	public Text LeagueConfirmText;
	public Image LeagueIcon;
	public Text LeagueNameText;
	public Text LeagueTierText;
	public Text LeagueDescText;
	public RectTransform TopMargin;
	public RectTransform BottomMargin;
	private League _league;
	/// <summary>
	/// Reads the cached league, so it throws until Initialize has set _league.
	/// </summary>
	public int LeagueID
	{
		get
		{
			return this._league.Id;
		}
	}
	private void Start()
	{
		Font localizedFont;
		// Chained assignment gives all four labels the same font from one LanguageManager call.
		this.LeagueNameText.font = (this.LeagueConfirmText.font = (this.LeagueDescText.font = (this.LeagueTierText.font = (localizedFont = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont()))));
	}
	public void Initialize(League league)
	{
		this._league = league;
		this.LeagueNameText.text = _league.LeagueNameKey.ToLocalized();
		this.LeagueDescText.text = _league.LeagueDescKey.ToLocalized();
		this.LeagueIcon.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("icon_league/{0}", this._league.LeagueIconResourceKey));
		// An EXPIRED tier hides the tier label, and every other tier shows its name.
		if (this._league.LeagueTier != TIER.EXPIRED)
		{
			this.LeagueTierText.gameObject.SetActive(true);
			this.LeagueTierText.text = League.TierToString(this._league.LeagueTier);
			Singleton.Normal<LanguageManager>.Instance.MakeComplexString_str_what_league(this._league.LeagueTier.ToString());
		}
		else
		{
			this.LeagueTierText.gameObject.SetActive(false);
		}
		// The registration flag alone decides which handler the button gets.
		if (league.IsRegistered)
		{
			this.SetAsEnterButton();
			return;
		}
		this.SetAsRegisterButton();
	}
	public void OnClickRegisterToLeague()
	{
		string @string = string.Empty;
		if (!PlayerPrefs.HasKey("player_nick_name"))
		{
			@string = PlayerPrefs.GetString("player_nick_name");
			if (string.IsNullOrEmpty(@string))
			{
				DialogDataAlert dialogData = new DialogDataAlert("str_name_input_error".ToLocalized(), "cannot_change_nickname".ToLocalized(), null);
				Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
				return;
			}
		}
		// Counts hired heroes the league does not restrict. For example, 5 hired with 2 restricted
		// gives 3, and a PartyMemberLimit of 4 then shows the alert and sends no request.
		int[] hiredHeroIdArray = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHiredHeroIdArray();
		int num = 0;
		for (int i = 0; i < hiredHeroIdArray.Length; i++)
		{
			if (!CSVData.LeagueData.IsRestricted(this.LeagueID, hiredHeroIdArray[i]))
			{
				num++;
			}
		}
		if (num < this._league.PartyMemberLimit)
		{
			DialogDataAlert dialogData2 = new DialogDataAlert("toggle_tab_league".ToLocalized(), "not_enough_heroes".ToLocalized(), null);
			Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData2);
			return;
		}
		APIHelper.LeagueDuelRegister(this.LeagueID, this.OnSuccessRegister, this.OnFailedRegister);
	}
	public void OnSuccessRegister(JSONObject json)
	{
		DialogDataAlert dialogData = new DialogDataAlert(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("registered_league", string.Empty), null);
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
		// The button is switched only after the server confirms, so the row keeps "register" if
		// the request fails.
		this.SetAsEnterButton();
	}
	public void OnFailedRegister(JSONObject json)
	{
	}
	public void SetAsRegisterButton()
	{
		this.LeagueConfirmText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_register", string.Empty);
		// Clearing listeners first keeps exactly one handler on the button; otherwise switching
		// modes would stack both handlers onto one click.
		this.LeagueConfirm.onClick.RemoveAllListeners();
		this.LeagueConfirm.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClickRegisterToLeague));
	}
	public void SetAsEnterButton()
	{
		this.LeagueConfirmText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("dungeon_enter", string.Empty);
		this.LeagueConfirm.onClick.RemoveAllListeners();
		this.LeagueConfirm.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClickEnterToLeague));
	}
	public void OnClickEnterToLeague()
	{
		UISoundController.Play(UISoundType.Button);
		// Any open league battle result dialog is closed before the opponent request is sent.
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(new DialogType[]
		{
			DialogType.ShowLeagueBattleResult
		});
		APIHelper.LeagueDuelOpponentInfo(this._league.Id, delegate(JSONObject json)
		{
			// The battle info is written into the shared League object, which the dialog then
			// receives.
			this._league.InitBattleInfo(json);
			DialogDataSelectedLeagueInfo dialogData = new DialogDataSelectedLeagueInfo(this._league, false);
			Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
		}, delegate(JSONObject json)
		{
			Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.LeagueMaintenence);
		});
	}
}
