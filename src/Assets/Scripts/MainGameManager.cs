using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;
using TapjoyUnity;

/// <summary>
/// Holds the signed-in player's data across scenes and runs what belongs to the whole game session:
/// the periodic upload of the player's properties (my-properties), the play time it reports, the quit-time save,
/// the rewards of the server's replies and the Tapjoy placements.
/// </summary>
public class MainGameManager : Singleton.MonoBehaviour<MainGameManager>
{
	// seconds between two uploads of the player's properties while the game scene runs
	private const float SynchronizationInterval = 60f;
	// the keys that call ApplicationQuit are held for several frames: at most one upload in these seconds
	private const float QuitSynchronizationInterval = 3f;

	private const string PlacementAfterLoginName = "after_login";
	private const string PlacementAppCloseName = "app_close";

	// the keys of one reward of a server reply (see GetReward)
	private const string RewardTypeKey = "type";
	private const string RewardAmountKey = "amount";
	private const string RewardIdKey = "id";
	private const string RewardTotalKey = "total";
	private const string RewardItemKey = "item";
	private const string RewardListKey = "rewards";
	private const string AutoDismantleKey = "auto_dismantle";
	// the keys of a claim's reply (see ApplyRewardReply)
	private const string ReplyCurrencyKey = "currency";
	private const string ReplyResultKey = "result";

	private float _playTimeMark;
	private Coroutine _synchronizationRoutine;
	/// <summary>
	/// MinValue makes the first quit always upload.
	/// </summary>
	private float _lastQuitSynchronizationTime = float.MinValue;
	private readonly List<RewardStruct> _autoDismantleRewards = new List<RewardStruct>();

	/// <summary>The signed-in player's data; set by the loading scene once the player has signed in, null before.</summary>
	public PlayerData PlayerData { get; set; }

	/// <summary>Tapjoy content shown when the game scene has started after the sign-in.</summary>
	public TJPlacement PlacementAfterLogin { get; private set; }

	/// <summary>Tapjoy content shown when the player asks to leave the game (back key).</summary>
	public TJPlacement PlacementAppClose { get; private set; }

	/// <summary>The play time not yet reported to the server (my-properties' play_time); UpdatePlayTime starts it anew.</summary>
	public TimeSpan PlayTime
	{
		// Real time, unaffected by Time.timeScale: marked at 120 s and read at 185 s, it gives 65
		// s.
		get { return TimeSpan.FromSeconds(Time.realtimeSinceStartup - _playTimeMark); }
	}

	public override void Instantiate()
	{
		base.Instantiate();

		// Counts from here until SetGameStart marks the start again.
		_playTimeMark = Time.realtimeSinceStartup;

		PlacementAfterLogin = TJPlacement.CreatePlacement(PlacementAfterLoginName);
		// Content is requested when each placement is created, so it can be ready to show later.
		PlacementAfterLogin.RequestContent();
		PlacementAppClose = TJPlacement.CreatePlacement(PlacementAppCloseName);
		PlacementAppClose.RequestContent();
	}

	/// <summary>The game scene has started: play time counts from now and the properties are uploaded periodically.</summary>
	public void SetGameStart()
	{
		_playTimeMark = Time.realtimeSinceStartup;
		CyclicallySynchronization();
	}

	/// <summary>The play time reported so far has been sent: PlayTime counts again from now.</summary>
	public void UpdatePlayTime()
	{
		_playTimeMark = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// (Re)starts the periodic upload of the player's properties: the next one goes SynchronizationInterval seconds
	/// (real time) from now, then one each interval. Called when the game starts and after an upload made elsewhere.
	/// </summary>
	public void CyclicallySynchronization()
	{
		if (_synchronizationRoutine != null)
		{
			// Only one loop runs; a restart pushes the next upload a full interval away.
			StopCoroutine(_synchronizationRoutine);
		}
		_synchronizationRoutine = StartCoroutine(DoCyclicallySynchronization());
	}

	private IEnumerator DoCyclicallySynchronization()
	{
		while (true)
		{
			// Real time, so a paused or slowed timeScale doesn't stretch the interval.
			yield return new WaitForSecondsRealtime(SynchronizationInterval);

			// When the player isn't signed in, this round is skipped and the loop keeps waiting.
			if (PlayerData != null && PlayerData.LoggedIn)
			{
				PlayerData.SynchronizationAchievement();
			}
		}
	}

	/// <summary>
	/// The player leaves the game (quit, or the Home/Menu/back keys): keeps the quit time (offline income and buffs
	/// count from it) and uploads the player's properties. It doesn't close the application itself.
	/// </summary>
	public void ApplicationQuit()
	{
		if (PlayerData == null || !PlayerData.LoggedIn)
			return;

		// The quit time is kept on every call, even when the upload below is held back.
		PlayerData.SetLastQuitTime();

		if (Time.realtimeSinceStartup - _lastQuitSynchronizationTime >= QuitSynchronizationInterval)
		{
			_lastQuitSynchronizationTime = Time.realtimeSinceStartup;
			PlayerData.SynchronizationAchievement();
		}

		// Writes the preferences to disk now, since the process may end soon after.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Applies one reward of a server reply to the player's data and gives what the reward dialog shows of it.
	///
	/// A reward is a JSON object {"type": T, "amount": N, "id": I, "total": B, "item": {...}}, or a list of them
	/// {"rewards": [reward, ...]} (the rewards of each in turn). T is a RewardStruct.RewardType name (any case):
	///   gold             N minutes of the player's quest income (Calculator.EarnGoldPerMinute), added to the gold here.
	///   gem, rune_stone, ancient_coin, honor_coin, dungeon_ticket, league_ticket
	///                    N gained; B the balance after the reward (the server keeps these): the balance becomes B
	///                    (N is added when B is absent). Setting B again from the reply's "currency" changes nothing.
	///   hero             I the hero's table id; item the hero as the sign-in's "hero" list carries it (now hired).
	///   hero_soul_stone  I the hero's table id; N gained; B the hero's soul stones after the reward.
	///   group_soul_stone I the race (human, elf, orc, furry); N gained; B the race's soul stones after the reward.
	///   equipments       I the equipment's table id; N 1; item the equipment as the sign-in's "updated_equipments"
	///                    carries it. An equipment the server dismantled at once (the auto-dismantle option) has
	///                    "auto_dismantle": a reward (or list) of what the dismantling gave instead of item; that is applied
	///                    and kept for GetAutoDismantleRewardSturct.
	///   materials        I the material's metadata id (text); N gained; item {"id", "metadata_id", "count": N}.
	///   consumables      I the consumable's metadata id; N gained; item {"id", "metadata_id", "count": N}.
	///   lottery          I the lottery group; N chances. Kept by the server: shown only.
	/// Keys that the type doesn't use are ignored, and so is a reward of no known type (with a warning). A reply that holds
	/// no reward (neither a type nor a list) gives null, as the shops' callers check it: there is nothing to show.
	/// </summary>
	public List<RewardStruct> GetReward(JSONObject json)
	{
		List<RewardStruct> rewards = new List<RewardStruct>();
		// No json or no player gives an empty list, unlike the null of a reply with no reward.
		if (json == null || PlayerData == null)
			return rewards;

		if (json.ContainsKey(RewardListKey))
		{
			JSONArray list = json.GetArray(RewardListKey);
			if (list != null)
			{
				for (int i = 0; i < list.Length; ++i)
				{
					rewards.AddRange(GetReward(list[i].Obj));
				}
			}
			return rewards;
		}

		// a reply with no reward at all (a premium step bought): nothing to show
		if (!json.ContainsKey(RewardTypeKey))
			return null;

		// A name that matches no RewardType parses to NONE and reaches the default branch.
		RewardStruct.RewardType type = EnumUtility.Parse(json.GetString(RewardTypeKey), RewardStruct.RewardType.NONE);
		// A missing amount counts as 0.
		double amount = json.ContainsKey(RewardAmountKey) ? json.GetNumber(RewardAmountKey) : 0d;

		switch (type)
		{
			case RewardStruct.RewardType.GOLD:
				// An amount of 30 at 1,000 gold a minute adds 30,000 gold; the reward shows 30.
				PlayerData.SetGold(PlayerData.Gold + amount * Calculator.EarnGoldPerMinute());
				rewards.Add(new RewardStruct(type, null, amount));
				break;

			case RewardStruct.RewardType.GEM:
				PlayerData.SetGem(GetBalance(json, PlayerData.Gem, amount));
				rewards.Add(new RewardStruct(type, null, amount));
				break;

			case RewardStruct.RewardType.RUNE_STONE:
				PlayerData.SetRuneStone(GetBalance(json, PlayerData.RuneStone, amount));
				rewards.Add(new RewardStruct(type, null, amount));
				break;

			case RewardStruct.RewardType.ANCIENT_COIN:
				PlayerData.SetAncientCoin(GetBalance(json, PlayerData.AncientCoin, amount));
				rewards.Add(new RewardStruct(type, null, amount));
				break;

			case RewardStruct.RewardType.HONOR_COIN:
				PlayerData.SetHonorCoin(GetBalance(json, PlayerData.HonorCoin, amount));
				rewards.Add(new RewardStruct(type, null, amount));
				break;

			case RewardStruct.RewardType.DUNGEON_TICKET:
				// Ticket counts are whole numbers, so a total is cut to int.
				PlayerData.SetDungeonTicketCount((int)GetBalance(json, GetCurrencyValue(COST_TYPE.DUNGEON_TICKET), amount));
				rewards.Add(new RewardStruct(type, null, amount));
				break;

			case RewardStruct.RewardType.LEAGUE_TICKET:
				PlayerData.SetLeagueTicketCount((int)GetBalance(json, GetCurrencyValue(COST_TYPE.LEAGUE_TICKET), amount), default(DateTime), false);
				Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.LeagueTicketChanged);
				rewards.Add(new RewardStruct(type, null, amount));
				break;

			case RewardStruct.RewardType.HERO:
			{
				int tableId = (int)json.GetNumber(RewardIdKey);
				if (json.ContainsKey(RewardItemKey))
				{
					HirableHeroData hero = HirableHeroData.CreateHirableData(json.GetObject(RewardItemKey));
					// Stored by hero id; a hero already held under that id is replaced.
					PlayerData.HirableCharactersHeroIdMap[hero.Id] = hero;
					Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.GetNewHero);
					Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.HeroProperty);
				}
				rewards.Add(new RewardStruct(type, tableId, 1d));
				break;
			}

			case RewardStruct.RewardType.HERO_SOUL_STONE:
			{
				int tableId = (int)json.GetNumber(RewardIdKey);
				HirableHeroData hero = PlayerData.GetHirableCharacterDataByTableID(tableId);
				// Soul stones of a hero the player doesn't hold are shown but not stored.
				if (hero != null)
				{
					hero.HeroStone.value = GetBalance(json, hero.HeroStone.value, amount);
					Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.HeroProperty);
				}
				rewards.Add(new RewardStruct(type, tableId, amount));
				break;
			}

			case RewardStruct.RewardType.GROUP_SOUL_STONE:
			{
				string raceName = json.GetString(RewardIdKey);
				AbilityDataBase.RACE race = EnumUtility.Parse(raceName, AbilityDataBase.RACE.NONE);
				// The stone's type is found by name: "elf" looks up GROUP_SOUL_STONE_elf. The
				// fallback SOUL_STONE means no match, and then nothing is applied or shown.
				COST_TYPE stoneType = EnumUtility.Parse("GROUP_SOUL_STONE_" + raceName, COST_TYPE.SOUL_STONE);
				if (stoneType == COST_TYPE.SOUL_STONE)
				{
					Debug.LogWarning("GetReward: no group soul stone of race " + raceName);
					break;
				}

				if (json.ContainsKey(RewardTotalKey))
					PlayerData.SetPropertyCurrency(stoneType, json.GetNumber(RewardTotalKey));
				else
					PlayerData.AddGroupSoulStone(stoneType, amount);
				Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.HeroProperty);
				rewards.Add(new RewardStruct(type, race, amount));
				break;
			}

			case RewardStruct.RewardType.EQUIPMENTS:
			{
				int metadataId = (int)json.GetNumber(RewardIdKey);
				if (json.ContainsKey(AutoDismantleKey))
				{
					// GetReward itself applies the dismantling's rewards; the equipment is not
					// added.
					List<RewardStruct> dismantled = GetReward(json.GetObject(AutoDismantleKey));
					for (int i = 0; i < dismantled.Count; ++i)
					{
						AddAutoDismantleReward(dismantled[i]);
					}
				}
				else if (json.ContainsKey(RewardItemKey))
				{
					PlayerData.AddEquipment(json.GetObject(RewardItemKey));
				}
				// An amount of 0 or less shows as one piece.
				rewards.Add(new RewardStruct(type, metadataId, amount > 0 ? amount : 1d));
				break;
			}

			case RewardStruct.RewardType.MATERIALS:
				if (json.ContainsKey(RewardItemKey))
				{
					PlayerData.AddMaterial(json.GetObject(RewardItemKey));
				}
				rewards.Add(new RewardStruct(type, json.GetString(RewardIdKey), amount));
				break;

			case RewardStruct.RewardType.CONSUMABLES:
				if (json.ContainsKey(RewardItemKey))
				{
					PlayerData.AddConsumable(json.GetObject(RewardItemKey));
				}
				rewards.Add(new RewardStruct(type, (int)json.GetNumber(RewardIdKey), amount));
				break;

			case RewardStruct.RewardType.LOTTERY:
				rewards.Add(new RewardStruct(type, json.ContainsKey(RewardIdKey) ? (object)(int)json.GetNumber(RewardIdKey) : null, amount));
				break;

			default:
				Debug.LogWarning("GetReward: a reward of no known type: " + json.ToString());
				break;
		}

		return rewards;
	}

	/// <summary>
	/// Applies the reply of a reward claim (an achievement, a mission, the guild's attendance): its "currency" (the balances
	/// after it) when it has one, then its "result" reward (GetReward), shown in the reward dialog under the reason's title
	/// when it gave anything.
	/// </summary>
	public void ApplyRewardReply(JSONObject json, string rewardReasonKey)
	{
		// The balances come first; the result's totals then set the same values again.
		if (json.ContainsKey(ReplyCurrencyKey))
			PlayerData.SetCurrencyLegacyWay(json.GetObject(ReplyCurrencyKey));

		List<RewardStruct> rewards = GetReward(json.GetObject(ReplyResultKey));
		// When nothing is given, no dialog is shown.
		if (rewards != null && rewards.Count > 0)
		{
			Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataReward(rewardReasonKey, rewards.ToArray(), ConstantValue.MailRewardShowingTime));
		}
	}

	/// <summary>What the server's auto-dismantling gave since the last call (same items summed); the list is emptied.</summary>
	public List<RewardStruct> GetAutoDismantleRewardSturct()
	{
		// A copy is returned before the clear, so the caller's list stays filled.
		List<RewardStruct> rewards = new List<RewardStruct>(_autoDismantleRewards);
		_autoDismantleRewards.Clear();
		return rewards;
	}

	private void AddAutoDismantleReward(RewardStruct reward)
	{
		for (int i = 0; i < _autoDismantleRewards.Count; ++i)
		{
			RewardStruct kept = _autoDismantleRewards[i];
			// The static Equals compares boxed ids by value and lets null match null; the sum is
			// stored back at index i.
			if (kept.Type == reward.Type && Equals(kept.Identifier, reward.Identifier))
			{
				kept.Value += reward.Value;
				_autoDismantleRewards[i] = kept;
				return;
			}
		}
		_autoDismantleRewards.Add(reward);
	}

	private double GetCurrencyValue(COST_TYPE type)
	{
		CurrencyBase currency;
		// A currency missing from the map counts as 0.
		return PlayerData.CurrencyMap.TryGetValue(type, out currency) ? currency.value : 0d;
	}

	// the balance after a reward of a counter the server keeps: its "total" when the reward has one, else current + amount
	private static double GetBalance(JSONObject json, double current, double amount)
	{
		// A total of 150 gives 150 whatever the current balance; without a total, 100 and 20 give
		// 120.
		return json.ContainsKey(RewardTotalKey) ? json.GetNumber(RewardTotalKey) : current + amount;
	}
}
