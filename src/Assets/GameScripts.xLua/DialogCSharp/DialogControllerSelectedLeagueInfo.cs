/*
 * Shows one league's details: both parties, battle records, combat powers, the ticket count with a
 * recharge countdown, and buttons that lead to history, ranking, rewards, hall of fame, party
 * editing, opponent change and battle start. Build fills the view only once per opening unless the
 * data asks for a forced redraw, and OnClose re-arms it. The two combat powers are observable
 * values, and any change to either recolors the opponent's figure by its ratio to the player's. A
 * battle needs a qualified party and at least one ticket; with no ticket, buying one with gems
 * starts the battle right away. When starting, ranking, history or opponent change fails on the
 * server, the dialog closes and a league-maintenance notification is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerSelectedLeagueInfo : DialogController
{
  public Transform EnemyHeroPanel;
  public GameObject HeroSlotPrefab;
  [SerializeField] UIComponentTierBoard _tierBoard;
  public Text LeagueDescText;
  public Text LeagueNameText;
  public Text LeagueTierText;
  public Text MakeBattlePartyText;
  public Text MyNickNameText;
  public Text OpponentNickNameText;
  public Text ResearchCostText;
  public Text ShowHistoryButtonText;
  public Text ShowRankingButtonText;
  public Text ShowRewardButtonText;
  public Text ShowHOFButtonText;
  public Text StartBattleButtonText;
  public Text ChangeOpponentButtonText;
  public Text TicketChargeTimeText;
  public Text CurrentTicketCountText;
  public Text MyBattleRecord;
  public Text OpponentBattleRecord;
  public Image LeagueIconImage;
  public Text PlayerCombatPowerText;
  public Text OpponentCombatPowerText;
  public EventTagController ResearchEventTag;

  public Transform _playerHeroPanel;

  /// <summary>
  /// Set by the first Build and cleared in OnClose, so later Build calls while the dialog stays
  /// open skip the redraw.
  /// </summary>
  bool _isOn;
  /// <summary>
  /// Local copy of the ticket count. TicketChargeTimer watches it to spot a recharge, and
  /// OnSuccessSendStart reconciles it with the server.
  /// </summary>
  int _currentTicketCount;
  /// <summary>
  /// Both powers start at -1 until a redraw assigns real values; with the player at -1, any
  /// positive opponent power gives a negative ratio and so renders white.
  /// </summary>
  ObjectObs<double> PlayerCombatPower = new ObjectObs<double>(-1);
  ObjectObs<double> OpponentCombatPower = new ObjectObs<double>(-1);

  public DialogDataSelectedLeagueInfo Data { get; private set; }

  protected override void Awake()
  {
    // The player's text and the opponent's text are both rewritten here, because the opponent's
    // color depends on opponent/player. Example: player 1000 and opponent 1200 give a ratio of 1.2
    // and the orange tint. A player power of 0 gives an infinite ratio (red) or, for 0/0, NaN
    // (white), with no exception, since this is double division.
    PlayerCombatPower.Subscribe(gameObject, changedValue =>
    {
      PlayerCombatPowerText.text = string.Format("str_combat_power".ToLocalized("[CombatPower\n{0}]"), changedValue.ToBigNum());
      var ratio = OpponentCombatPower.Val / changedValue;
      string replaced = ReplacColorByCombatPower(OpponentCombatPower.Val.ToBigNum(), ratio);
      OpponentCombatPowerText.text = string.Format("str_combat_power".ToLocalized("[CombatPower\n{0}]"), replaced);
    });
    // Only the opponent text changes here; the ratio uses the current player value.
    OpponentCombatPower.Subscribe(gameObject, changedValue =>
    {
      var ratio = changedValue / PlayerCombatPower.Val;
      string replaced = ReplacColorByCombatPower(changedValue.ToBigNum(), ratio);
      OpponentCombatPowerText.text = string.Format("str_combat_power".ToLocalized("[CombatPower\n{0}]"), replaced);
    });
    base.Awake();
  }

  /// <summary>
  /// Picks a color from the checks in order: 3 or more is red, above 1.3 is (255,255,1), above 1.1
  /// is (255,128,1), anything else is white. A ratio of exactly 1.3 fails the second check and gets
  /// (255,128,1). NaN fails every comparison and falls through to white.
  /// </summary>
  string ReplacColorByCombatPower(string s, double ratio)
  {
    if (ratio >= 3)
      return s.ToRich(Color.red);
    if (ratio > 1.3)
      return s.ToRich(new Color32(255, 255, 1, 255));
    if (ratio > 1.1)
      return s.ToRich(new Color32(255, 128, 1, 255));
    return s.ToRich(Color.white);
  }

  protected override void Start()
  {
    base.Start();

    ShowHistoryButtonText.text = "str_league_battle_history".ToLocalized();
    ShowRankingButtonText.text = "option_ranking".ToLocalized();
    ShowRewardButtonText.text = "main_reward".ToLocalized();
    ShowHOFButtonText.text = "str_show_HOF".ToLocalized();
    // The change-opponent cost comes from an event constant. OnClickChangeOpponent reads the same
    // key again for the confirmation price and the gem check.
    ResearchCostText.text = Singleton.Normal<EventManager>.Instance.GetConstantValue("league_battle_change_opponent_cost").ToString();
    ResearchEventTag.SetEventTag("league_battle_change_opponent_cost");
    MakeBattlePartyText.text = "adventure_dispatch_title".ToLocalized();
    StartBattleButtonText.text = "battle".ToLocalized();
    ChangeOpponentButtonText.text = "research".ToLocalized();
  }

  public override void Build(DialogData data)
  {
    // Data of any other dialog type is ignored.
    if (data.Type != DialogType.SelectedLeagueInfo) {
      return;
    }

    Data = data as DialogDataSelectedLeagueInfo;

    // Redraws on the first Build after opening, or when ForceRedraw is set; clearing the flag
    // makes the next Build a no-op again.
    if (!_isOn || Data.ForceRedraw) {
      _isOn = true;
      Data.ForceRedraw = false;

      LeagueNameText.text = Data.League.LeagueNameKey.ToLocalized();
      LeagueDescText.text = Data.League.LeagueDescKey.ToLocalized("[Description for league]");
      LeagueTierText.text = League.TierToString(Data.League.LeagueTier);
      LeagueIconImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite("icon_league/" + Data.League.LeagueIconResourceKey);

      // My PartyMember
      RedrawPlayerParty(Data.League.PlayerInfo);
      // Player and opponent are both redrawn before the ticket display, so both combat powers are
      // assigned within the same Build.
      RedrawOpponentParty(Data.League.EnemyInfo);
      // May start the countdown coroutine when tickets are below the maximum.
      SetTicket();
      _tierBoard.SetBoard(Data.League.LeagueTier);
    }
  }

  public override void OnClose()
  {
    base.OnClose();

    // Without this reset, reopening the dialog would keep the previous league's view.
    _isOn = false;

  }

  void SetTicket()
  {
    // The ticket count is the Key of LeagueTicketInfo; its Value is the next recharge time used by
    // TicketChargeTimer.
    _currentTicketCount = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LeagueTicketInfo.Key;
    float ticketMax = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.LeagueTicketLimitUpgrade);
    CurrentTicketCountText.text = string.Format("{0} / {1}", _currentTicketCount, ticketMax);

    // The maximum is a float premium value, so the comparison and the "{0} / {1}" text use it as
    // is. At the maximum the countdown is replaced by "MAX".
    if (_currentTicketCount < ticketMax) {
      StartCoroutine(TicketChargeTimer());
    }
    else {
      TicketChargeTimeText.text = "MAX";
    }
  }

  // 다음 장비보기 창 여는 메서드
  void EquipmentShowSuccess(EquipmentData weapon, EquipmentData accessory)
  {
    DialogDataEquipmentsOfHero dialogData = new DialogDataEquipmentsOfHero(weapon, accessory);
    Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
  }

  void EquipmentShowSuccess(JSONObject result)
  { 
    // The response is expected to hold "result" with "weapon" and "accessory" objects; the
    // equipment dialog is pushed on top of this one.
    JSONObject json = result.GetObject("result");
    EquipmentData weapon = new EquipmentData(json["weapon"].Obj);
    EquipmentData accessory = new EquipmentData(json["accessory"].Obj);
    DialogDataEquipmentsOfHero dialogData = new DialogDataEquipmentsOfHero(weapon, accessory);
    Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
  }

  void EquipmentShowFail(JSONObject result)
  {
    // The alert body is the server's "message" field.
    DialogDataAlert dialogData = new DialogDataAlert("Fail", result.GetString("message"));
    Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
  }

  public void RedrawPlayerParty(LeaguePlayer player)
  {
    int myRank = player.rank;
    int myELO = player.elo;
    
    MyNickNameText.text = player.nickName;
    
    string rank = string.Empty;
    
    // Unranked players get a localized label and grandmaster shows the plain number. Other tiers
    // get the rank colored against promotion/demotion thresholds derived from the league's
    // PromoDemoRate and Entry.
    if(player.isUnranked)
     rank = "league_rank_unranked".ToLocalized();
    else if(Data.League.LeagueTier == TIER.grandmaster)
	{
      rank = player.rank.ToString();
    }
    else
    {
      iVector2 demoteStandard = LeagueHelp.GetPromotionDemoRate(Data.League.PromoDemoRate.x,Data.League.PromoDemoRate.y,Data.League.Entry);
      rank = LeagueHelp.GetColoredRank(player.rank.ToString(),Data.League.PlayerInfo.rank, demoteStandard);
    }
    
    
    // The record format receives elo, the rank text, total games, wins and accrued runestone; for
    // example, 12 wins and 8 losses pass 20 as total games.
    var locKey = player.isUnranked ? "league_unranked_record" : "league_battle_record";
    MyBattleRecord.text = string.Format(locKey.ToLocalized(),
     player.elo, rank,
     player.wincount + player.loseCount, player.wincount, player.accrueRunestone.ToBigNum());

    List<int> partyInfo = new List<int>();
    // Heroes are cast to the base type so the shared slot routine and the combat-power calculation
    // can take them; power is computed in the context of this league's id.
    List<HeroDataBase> list = player.heroes.Cast<HeroDataBase>().ToList();
    ResetHeroSlot(_playerHeroPanel, list);

    // Assigning the observable triggers the subscription, which rewrites both power texts.
    PlayerCombatPower.Val = HeroDataBase.GetCombatPower(list, Data.League.Id);

  }

  public void RedrawOpponentParty(LeaguePlayer enemy)
  {
    RedisplayEnemyList(EnemyHeroPanel, enemy.heroes);
    
    OpponentNickNameText.text = enemy.nickName;

    string rank = string.Empty;
  
    if(enemy.isUnranked)
      rank = "league_rank_unranked".ToLocalized();
    else if(Data.League.LeagueTier == TIER.grandmaster)
    {
      rank = enemy.rank.ToString();  
    }
    else
    {
      // Unlike the player side, the raw PromoDemoRate is passed straight to GetColoredRank as the
      // threshold.
      iVector2 demoteStandard = Data.League.PromoDemoRate;
      rank = LeagueHelp.GetColoredRank(enemy.rank.ToString(),enemy.rank, demoteStandard);
    }
    
    var locKey = enemy.isUnranked ? "league_unranked_record" : "league_battle_record";
    OpponentBattleRecord.text = string.Format(locKey.ToLocalized(),enemy.elo, rank,
      enemy.wincount + enemy.loseCount, enemy.wincount, StringUtil.BigNumberToString(enemy.accrueRunestone));

    // Setting this recolors the opponent figure by its ratio to the current player power.
    OpponentCombatPower.Val = HeroDataBase.GetCombatPower(enemy.heroes, Data.League.Id);
  }

  void RedisplayEnemyList(Transform targetPanel, List<LeagueHeroData> enemies)
  {
    // One slot is activated per enemy hero, so the opponent panel has no empty positions.
    List<HeroSlotBetter> heroSlots
			= UiHelper.GenerateListItemByActivating <HeroSlotBetter>(
        HeroSlotPrefab
			, targetPanel
			, enemies.Count
			, (slot, idx) =>
					{
						if (enemies != null && idx < enemies.Count)
						{
							slot.DisplayHero(enemies[idx], () =>
							{
								// Tapping a hero asks the server for that hero's equipment; the
								// result opens the equipment dialog, and a failure opens an alert.
								APIHelper.ShowOpponentHeroEquipmentInfo(enemies[idx].Id, EquipmentShowSuccess, EquipmentShowFail);
								// 상대 파티원의 장비 보여주는 창 띄우기
							});
						}
						else
						{
							slot.ClearDisplay();
						}
					});
  }

  void ResetHeroSlot(Transform targetPanel, List<HeroDataBase> heroes)
  {
    // Slot count is the league's party limit, not the hero count. With a limit of 5 and 3 heroes,
    // slots 3 and 4 are cleared, and null entries are cleared too.
    List<HeroSlotBetter> heroSlots
      = UiHelper.GenerateListItemByActivating<HeroSlotBetter>(
      HeroSlotPrefab
      , targetPanel
      , Data.League.PartyMemberLimit
      , (slot, idx) =>
      {
        if (heroes != null && idx < heroes.Count && heroes[idx] != null)
        {
          slot.DisplayHero(heroes[idx], () =>
          {
            APIHelper.ShowOpponentHeroEquipmentInfo(heroes[idx].Id, EquipmentShowSuccess, EquipmentShowFail);
          });
        }
        else
        {
          slot.ClearDisplay();
        }
      });
  }

  public void OnClickPartyMakeBtn()
  {
    UISoundController.Play(UISoundType.Button);
    // show party organize window
    List<int> hiredList = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHiredHirableCharacterIds();

    // Only hired characters not restricted in this league are offered for the party.
    hiredList.RemoveAll(elem =>
    {
      return CSVData.LeagueData.IsRestricted(Data.League.Id, elem);
    });

		DialogDataOrganizeParty organizePartyData
				= new DialogDataOrganizeParty("party_organize",
						string.Empty, true,
						Data.League.PartyMemberLimit, hiredList, new List<int>(),
						resultParty =>
				{
					// On confirmation the league's party is replaced first, then the server
					// request is built as {"heroes": [ids]}.
					Data.League.ResetPlayerParty(resultParty);

          JSONObject json = new JSONObject();
          JSONArray party = new JSONArray();

          for (int i = 0; i < resultParty.Count; i++)
          {
            party.Add(resultParty[i]);
          }
          json.Add("heroes", party);
          // Combat power is recomputed locally from the hirable data without waiting for the
          // server.
          var hireableHeroDatas = resultParty.Select(elem =>
          {
            return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(elem);
          }).ToList();

          // combat power
         PlayerCombatPower.Val = HeroDataBase.GetCombatPower<HirableHeroData>(hireableHeroDatas, Data.League.Id);

          // The organize dialog is popped on both success and failure of the server call.
          APIHelper.LeagueDuelPartyMemberChange(Data.League.Id, json, (JSONObject r) =>
          {
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.OrganizeParty);
          }, (JSONObject r) =>
          {
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.OrganizeParty);
          });
					// The slots are redrawn immediately from the chosen heroes, independent of the
					// server response.
					ResetHeroSlot(_playerHeroPanel, hireableHeroDatas.ToList<HeroDataBase>());
				}, null, null);
    Singleton.Normal<DialogManager>.Instance.PushFirst(organizePartyData);
  }

  public void OnClickStartLeagueBattleButton()
  {
    UISoundController.Play(UISoundType.Button);

		// 파티원 제대로 했는지 검사
		if (!Data.League.IsPartyQualified()) {
			string noMemberMessage = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("party_has_no_member");
			DialogDataAlert noMemberDialog = new DialogDataAlert(string.Empty, noMemberMessage);
			Singleton.Normal<DialogManager>.Instance.PushFirst(noMemberDialog);
			return;
		}

    // With a ticket, the start request carries both combat powers. Otherwise a gem purchase is
    // offered at the ticket cost, and on confirmation the purchase request is sent.
    if (_currentTicketCount > 0)
    {
      JSONObject param = new JSONObject();
      param.Add("combat_power", PlayerCombatPower.Val);
      param.Add("opponent_combat_power", OpponentCombatPower.Val);
      APIHelper.LeagueDuelStart(Data.League.Id, param, OnSuccessSendStart, OnFailedSendStart);
    }
    else
    {
      string title = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("buy_league_ticket");
      string description = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("buy_league_ticket_desc"), ConstantValue.LeagueBattleBuyTicketCost);
      DialogDataConfirmCost dialogData = new DialogDataConfirmCost(title, description, COST_TYPE.GEM, ConstantValue.LeagueBattleBuyTicketCost, () => 
      {
        APIHelper.LeagueBuyTicket(Data.League.Id, OnSuccessBuyTicket, OnFailedBuyTicket);
      });
      Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
    }
  }

  public void OnSuccessBuyTicket(JSONObject json)
  {
    // Gem balance and ticket count/time are taken from the purchase response before the battle
    // start is sent; this start request carries only the player's power.
    var gem = (int)json["gem"].Number;
    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem(gem);
    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetLeagueTicketCount((int)json["league_ticket_count"].Number, ServerTime.ConvertLocalTime(json["league_ticket_updated_time"].Str), true);

    JSONObject param = new JSONObject();
    param.Add("combat_power", PlayerCombatPower.Val);
    APIHelper.LeagueDuelStart(Data.League.Id, param, OnSuccessSendStart, OnFailedSendStart);
  }

  public void OnFailedBuyTicket(JSONObject json)
  {
  }

  public void OnClickClose()
  {
    UISoundController.Play(UISoundType.Button);
    Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.SelectedLeagueInfo);
  }

  public void OnSuccessSendStart(JSONObject json)
  {
    // The result equals max(local - 1, server). Local 5 with server 2 gives 4; local 3 with server
    // 2 gives 2.
    if (_currentTicketCount - 1 > (int)json["league_ticket_count"].Number) {
      _currentTicketCount--;
    } else {
      _currentTicketCount = (int)json["league_ticket_count"].Number;
    }

    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData
        .SetLeagueTicketCount(_currentTicketCount, ServerTime.ConvertLocalTime(json["league_ticket_updated_time"].Str), true);

    // The battle state switches to this league before every dialog is popped and the battle info
    // dialog is pushed.
    Singleton.MonoBehaviour<BattleManager>.Instance.ChangeBattle(new BattleStateLeague(Data.League));
    Singleton.Normal<DialogManager>.Instance.PopAllDialogs();

    DialogDataLeagueBattleInfo dataBattleInfo = new DialogDataLeagueBattleInfo(Data.League);
    Singleton.Normal<DialogManager>.Instance.PushFirst(dataBattleInfo);

    Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.LeagueTicketChanged);
    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LeagueAchievement();
  }


  public void OnFailedSendStart(JSONObject json)
  {
    // On failure the ticket count is zeroed with the current UTC time, this dialog closes, and
    // maintenance is announced.
    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetLeagueTicketCount(0, DateTime.UtcNow, false);
    Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.SelectedLeagueInfo);
    Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.LeagueMaintenence);
  }

  public void OnClickShowRanking()
  {
    UISoundController.Play(UISoundType.Button);

    APIHelper.ShowLeagueRanking(Data.League.Id,  OnSuccessShowRanking, OnFailedShowRanking);
  }

  public void OnSuccessShowRanking(JSONObject json)
  {
    DialogDataShowLeagueRanking rankingData = new DialogDataShowLeagueRanking(Data.League, false, json);
    Singleton.Normal<DialogManager>.Instance.PushFirst(rankingData);
  }

  public void OnFailedShowRanking(JSONObject json)
  {
    // Both the ranking dialog and this one are closed before maintenance is announced.
    Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ShowLeagueRanking);
    Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.SelectedLeagueInfo);
    Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.LeagueMaintenence);
  }

  public void OnClickShowReward()
  {
    UISoundController.Play(UISoundType.Button);

    // Rewards come from local CSV data, with no server call.
    List<CSVData.LeagueRewardData> leagueReward = Singleton.Normal<CSVData>.Instance.GetLeagueRewards(Data.League.Id);
    DialogDataShowLeagueReward rewardData = new DialogDataShowLeagueReward(leagueReward, Data.League);

    Singleton.Normal<DialogManager>.Instance.PushFirst(rewardData);
  }

  public void OnClickShowHistory()
  {
    UISoundController.Play(UISoundType.Button);
    APIHelper.ShowLeagueHistory(Data.League.Id, OnSuccessShowHistory, OnFailedShowHistory); 
  }

  public void OnSuccessShowHistory(JSONObject json)
  {
      DialogDataShowLeagueHistory dialogData = new DialogDataShowLeagueHistory(Data.League, json);
      Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
  }

  public void OnFailedShowHistory(JSONObject json)
  {
    Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ShowLeagueHistory);
    Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.SelectedLeagueInfo);
    Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.LeagueMaintenence);
  }

  public void OnClickChangeOpponent()
  {
    UISoundController.Play(UISoundType.Button);
    string message = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("search_another_opponent");
    DialogDataConfirmCost dialogDataConfirmCost = new DialogDataConfirmCost(string.Empty, message, COST_TYPE.GEM, Singleton.Normal<EventManager>.Instance.GetConstantValue("league_battle_change_opponent_cost"), () =>
    {
      // The gem check runs only after the player confirms, against the same constant shown in the
      // price.
      if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem >= Singleton.Normal<EventManager>.Instance.GetConstantValue("league_battle_change_opponent_cost"))
      {
        APIHelper.LeagueDuelOpponentChange(Data.League.Id, OnSuccessChangeOpponent, OnFailedChangeOpponent);
      }
      else
      {
        string text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("shop_not_enough_gem");
        DialogDataAlert dialogData = new DialogDataAlert(string.Empty, text);
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
      }
    });
    Singleton.Normal<DialogManager>.Instance.PushFirst(dialogDataConfirmCost);
  }

  public void OnSuccessChangeOpponent(JSONObject json)
  {
    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem((int)json["gem"].Number);
    // After paying, the new opponent is fetched with a second request; its success rebuilds and
    // redraws the opponent.
    APIHelper.LeagueDuelOpponentInfo(Data.League.Id, OnSuccessGetOpponentInfo, OnFailedGetOpponentInfo);
  }

  public void OnFailedChangeOpponent(JSONObject json)
  {
    Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.SelectedLeagueInfo);
    Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.LeagueMaintenence);
  }

  public void OnSuccessGetOpponentInfo(JSONObject json)
  {
    // Redrawing sets OpponentCombatPower, which recolors the opponent's power text.
    Data.League.ChangeOpponent(json["opponent_property"].Obj);
    RedrawOpponentParty(Data.League.EnemyInfo);
  }

  public void OnFailedGetOpponentInfo(JSONObject json)
  {
  }

  public IEnumerator TicketChargeTimer()
  {
    CurrentTicketCountText.text = string.Format("{0} / {1}", _currentTicketCount, Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.LeagueTicketLimitUpgrade));
    KeyValuePair<int, DateTime> ticketInfo = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LeagueTicketInfo;

    // Loops while the local count matches PlayerData, and exits once something else updates the
    // stored count. The text shows total minutes and seconds, so 75 min 5 s reads "75:05". The
    // wait is only the millisecond part of the remaining time, so 4.25 s left waits 0.25 s and the
    // next update lands on a whole-second boundary.
    while (_currentTicketCount == ticketInfo.Key) {
      DateTime now = ServerTime.Now;
      if (now < ticketInfo.Value) {
        TimeSpan remainTime = ticketInfo.Value - now;
        TicketChargeTimeText.text = ((int)remainTime.TotalMinutes).ToString("00") + ":" + remainTime.Seconds.ToString("00");
        yield return new WaitForSeconds(remainTime.Milliseconds * 0.001f);
      }

      ticketInfo = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LeagueTicketInfo;
    }

    // The new count is adopted, then either "MAX" is shown or a fresh timer is started for the
    // next recharge.
    _currentTicketCount = ticketInfo.Key;
    CurrentTicketCountText.text = string.Format("{0} / {1}", _currentTicketCount, Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.LeagueTicketLimitUpgrade));

    if (_currentTicketCount >= Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.LeagueTicketLimitUpgrade)) {
      TicketChargeTimeText.text = "MAX";
    } else {
      StartCoroutine(TicketChargeTimer());
    }
  }

  public void OnClickShowHallOfFame()
  {
    UISoundController.Play(UISoundType.Button);

    // The hall of fame reuses the ranking dialog, with its flag set to true; failures are ignored.
    APIHelper.ShowHOF(Data.League.Id, json =>
    {
      DialogDataShowLeagueRanking rankingData = new DialogDataShowLeagueRanking(Data.League, true, json);
      Singleton.Normal<DialogManager>.Instance.PushFirst(rankingData);
    },
    json =>
    {
      //nothing
    });
  }
}
