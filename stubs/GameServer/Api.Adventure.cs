// Stand-in for the game's server: the adventure calls (the adventure tab, its dispatch, info and reward dialogs). A player
// holds MaxAdventureSlots adventures from sign-up (the sign-in's "adventure"); the visible ones fill the tab's slots
// ("adv_ids"), a hidden one is opened by adding a slot. A refresh or a reward draws a new adventure (adventure.csv) into
// the same adventure id, which the client knows from its sign-in.
//
//   GET  adventures/refresh                                  -> result[]                  free, once in AdventureFreeRefreshMinutes
//   GET  adventures/immediate-refresh?cost=                  -> result[], gem             adventrue_list_refresh_cost gems
//   GET  adventures/increase-max-slot?cost=                  -> gem, result{id, adventure_metadata_id}   adventure_add_slot_cost gems
//   POST adventures/start {heroes, adventure_id, success_rate} -> (nothing)              the heroes are out until it ends
//   GET  adventures/immediate-finish?adventure_id=&cost=     -> currency{}                AdventureImmediateFinishCost gems: it ends now
//   GET  adventures/get_reward?adventure_id=                 -> currency{}, complete, main_reward | fail_reward, new_adventure{}
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class PlayerState
	{
		/// <summary>The last free refresh of the adventure list, UTC.</summary>
		public DateTime? AdventureRefreshTime { get; set; }
	}

	public sealed partial class Api
	{
		// the slots the adventure tab may open (the client's ConstantValue.AdventureMaxSlotCount)
		const int MaxAdventureSlots = 5;
		const int AdventureFreeRefreshMinutes = 30;
		// the price of finishing an adventure at once (the client's ConstantValue.adventureImmediateFinishCost)
		const int AdventureImmediateFinishCost = 30;
		// what a failed adventure gives (reward.csv)
		const string AdventureFailReward = "reward_adventure_fail";
		// adventure error (errorCode.Code.adventure_is_not_started)
		const int AdventureIsNotStarted = 6;

		partial void AddAdventureHandlers()
		{
			_handlers.Add("GET adventures/refresh", AdventureListRefresh);
			_handlers.Add("GET adventures/immediate-refresh", AdventureListImmediateRefresh);
			_handlers.Add("GET adventures/increase-max-slot", AdventureIncreaseMaxSlot);
			_handlers.Add("POST adventures/start", AdventureStart);
			_handlers.Add("GET adventures/immediate-finish", AdventureImmediateFinish);
			_handlers.Add("GET adventures/get_reward", AdventureGetReward);
		}

		/// <summary>GET adventures/refresh: the free refresh, once each AdventureFreeRefreshMinutes.</summary>
		JsonObject AdventureListRefresh(PlayerState player, Server.Request request)
		{
			var now = Players.Now();
			if (player.AdventureRefreshTime.HasValue && now < player.AdventureRefreshTime.Value.AddMinutes(AdventureFreeRefreshMinutes))
				throw new ApiError(NotMeetingTheRequirements, "the free refresh comes every " + AdventureFreeRefreshMinutes + " minutes");
			var reply = RedrawAdventures(player);
			player.AdventureRefreshTime = now;
			return reply;
		}

		/// <summary>GET adventures/immediate-refresh?cost=: a refresh for the table's gems.</summary>
		JsonObject AdventureListImmediateRefresh(PlayerState player, Server.Request request)
		{
			Charge(player, "gem", _tables.ConstantInt("adventrue_list_refresh_cost"));
			var reply = RedrawAdventures(player);
			reply["gem"] = player.GetCurrency("gem");
			return reply;
		}

		/// <summary>A new adventure drawn into each slot whose adventure hasn't started; result: the slots' adventures in order.</summary>
		JsonObject RedrawAdventures(PlayerState player)
		{
			var waiting = player.Adventures.Where(a => a.Visible && !a.IsStart).ToList();
			if (waiting.Count == 0) throw new ApiError(NotMeetingTheRequirements, "every adventure is under way");
			var drawn = Draw(_tables.Adventures, waiting.Count);
			for (int i = 0; i < waiting.Count; ++i) waiting[i].MetadataId = drawn[i];
			return new JsonObject { ["result"] = new JsonArray(player.Adventures.Where(a => a.Visible).Select(AdventureJson).ToArray()) };
		}

		/// <summary>GET adventures/increase-max-slot?cost=: a hidden adventure opens in a new slot, with a new draw, for the table's gems.</summary>
		JsonObject AdventureIncreaseMaxSlot(PlayerState player, Server.Request request)
		{
			var hidden = player.Adventures.FirstOrDefault(a => !a.Visible);
			if (hidden == null || player.Adventures.Count(a => a.Visible) >= MaxAdventureSlots)
				throw new ApiError(NotMeetingTheRequirements, "every adventure slot is open");
			Charge(player, "gem", _tables.ConstantInt("adventure_add_slot_cost"));
			hidden.Visible = true;
			hidden.MetadataId = Draw(_tables.Adventures, 1)[0];
			return new JsonObject
			{
				["gem"] = player.GetCurrency("gem"),
				["result"] = new JsonObject { ["id"] = hidden.Id, ["adventure_metadata_id"] = hidden.MetadataId },
			};
		}

		/// <summary>POST adventures/start {heroes, adventure_id, success_rate}: hired heroes not out on another adventure,
		/// at most the adventure's dispatch number, set out on one of the slots' adventures that waits.</summary>
		JsonObject AdventureStart(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			var adventure = SlotAdventure(player, (int)GetNumber(body, "adventure_id"));
			if (adventure.IsStart) throw new ApiError(NotMeetingTheRequirements, "the adventure is under way");
			var heroes = GetIntList(body, "heroes");
			var rate = GetNumber(body, "success_rate");
			if (heroes.Count == 0 || heroes.Count > _tables.AdventureRows[adventure.MetadataId].DispatchNumber || heroes.Distinct().Count() != heroes.Count)
				throw new ApiError(InvalidRequest, "heroes: one to the adventure's dispatch number, each once");
			if (rate < 0 || rate > 100) throw new ApiError(InvalidRequest, "success_rate is a percentage");
			var hired = player.Heroes.Where(h => h.IsHired).Select(h => h.Id);
			var busy = player.Adventures.Where(a => a.IsStart).SelectMany(a => a.HeroIds);
			if (heroes.Except(hired).Any() || heroes.Intersect(busy).Any())
				throw new ApiError(NotMeetingTheRequirements, "a hero not hired or out on another adventure");

			adventure.IsStart = true;
			adventure.StartDate = Players.Now();
			adventure.HeroIds = heroes;
			adventure.SuccessRate = rate;
			Count(player, "adventure_try");
			CountMission(player, "ADVENTURE_TRY");
			return new JsonObject();
		}

		/// <summary>GET adventures/immediate-finish?adventure_id=&amp;cost=: an adventure under way ends now, for AdventureImmediateFinishCost gems.</summary>
		JsonObject AdventureImmediateFinish(PlayerState player, Server.Request request)
		{
			var adventure = StartedAdventure(player, QueryInt(request, "adventure_id"));
			var end = AdventureEnd(adventure);
			if (end <= Players.Now()) throw new ApiError(NotMeetingTheRequirements, "the adventure is over");
			Charge(player, "gem", AdventureImmediateFinishCost);
			adventure.StartDate -= end - Players.Now();
			return new JsonObject { ["currency"] = CurrencyJson(player) };
		}

		/// <summary>GET adventures/get_reward?adventure_id=: an adventure that is over succeeds at its success rate and gives
		/// its main reward, else the fail reward; its heroes are free and a new adventure is drawn into its slot.</summary>
		JsonObject AdventureGetReward(PlayerState player, Server.Request request)
		{
			var adventure = StartedAdventure(player, QueryInt(request, "adventure_id"));
			if (AdventureEnd(adventure) > Players.Now()) throw new ApiError(NotMeetingTheRequirements, "the adventure is not over yet");

			var complete = _random.NextDouble() * 100 < adventure.SuccessRate;
			var rewards = Give(player, complete ? _tables.AdventureRows[adventure.MetadataId].MainRewardName : AdventureFailReward);
			if (complete) Count(player, "adventure_success");
			adventure.IsStart = false;
			adventure.StartDate = null;
			adventure.HeroIds.Clear();
			adventure.ExecutionCount++;
			adventure.MetadataId = Draw(_tables.Adventures, 1)[0];

			return new JsonObject
			{
				["currency"] = CurrencyJson(player),
				["complete"] = complete,
				[complete ? "main_reward" : "fail_reward"] = new JsonObject { ["rewards"] = new JsonArray(rewards.ToArray()) },
				["new_adventure"] = new JsonObject { ["id"] = adventure.Id, ["adventure_metadata_id"] = adventure.MetadataId },
			};
		}

		/// <summary>The adventure of the id in one of the tab's slots.</summary>
		static AdventureState SlotAdventure(PlayerState player, int id)
		{
			var adventure = player.Adventures.FirstOrDefault(a => a.Id == id && a.Visible);
			if (adventure == null) throw new ApiError(InvalidRequest, "no adventure " + id + " in the slots");
			return adventure;
		}

		static AdventureState StartedAdventure(PlayerState player, int id)
		{
			var adventure = SlotAdventure(player, id);
			if (!adventure.IsStart) throw new ApiError(AdventureIsNotStarted, "the adventure has not started");
			return adventure;
		}

		/// <summary>When the adventure under way is over: its run duration after its start.</summary>
		DateTime AdventureEnd(AdventureState adventure)
		{
			return adventure.StartDate.Value.AddMinutes(_tables.AdventureRows[adventure.MetadataId].RunDuration);
		}
	}
}
