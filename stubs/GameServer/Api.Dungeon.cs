// Stand-in for the game's server: the daily dungeon (UIComponentDungeonTab, DialogControllerDungeonQuest).
//
//   GET  infinity-dungeon/enter?tc=&last=&svt=      -> step, enter, monster_type, monster_hp     uses a ticket
//   GET  infinity-dungeon/buy-ticket                -> gem + the enter keys                      pays the entry in gems
//   POST infinity-dungeon/exit {monster_type, monster_hp, step, tc, last, svt}
//                                                   -> dungeon_ticket_count, dungeon_ticket_updated_time, currency, reward[]
//
// Tickets (the dungeon_ticket balance) come back one each DungeonTicketRecoverInterval after dungeon_ticket_updated_time,
// up to max_ticket_dungeon, as EventManager.CalculateTicket counts them; using one from a full stock starts the clock.
// The day's progress (dungeon_step: the floor to climb, dungeon_enter: the entries) and the monster left standing start
// afresh each local day. On exit, each dungeon_achievement.csv quest reached today pays its reward once.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class PlayerState
	{
		/// <summary>The local day (yyyy-MM-dd) of DungeonStep, DungeonEnter, the monster left and the quests paid.</summary>
		public string DungeonDay { get; set; }
		/// <summary>The monster left standing at the last exit (0: none) and its hp.</summary>
		public int DungeonMonsterType { get; set; }
		public double DungeonMonsterHp { get; set; }
		/// <summary>The dungeon quests whose reward was paid today.</summary>
		public List<int> DungeonQuestsPaid { get; set; } = new List<int>();
	}

	public sealed partial class Api
	{
		// the client's ConstantValue.DungeonTicketRecoverInterval and RequiredGemToEnterDungeon
		const double DungeonTicketRecoverInterval = 1800;
		const int RequiredGemToEnterDungeon = 50;

		partial void AddDungeonHandlers()
		{
			_handlers.Add("GET infinity-dungeon/enter", DungeonEnter);
			_handlers.Add("GET infinity-dungeon/buy-ticket", DungeonBuyTicket);
			_handlers.Add("POST infinity-dungeon/exit", DungeonExit);
		}

		/// <summary>GET infinity-dungeon/enter: uses a ticket (refused with not_enough_ticket when none is left).</summary>
		JsonObject DungeonEnter(PlayerState player, Server.Request request)
		{
			var now = Players.Now();
			player.DungeonTicketUpdatedTime = RefillTickets(player, "dungeon_ticket", player.MaxTicketDungeon, player.DungeonTicketUpdatedTime, DungeonTicketRecoverInterval);
			if (player.GetCurrency("dungeon_ticket") >= player.MaxTicketDungeon) player.DungeonTicketUpdatedTime = now;
			Charge(player, "dungeon_ticket", 1);
			return EnterDungeon(player);
		}

		/// <summary>GET infinity-dungeon/buy-ticket: an entry paid in gems instead of a ticket.</summary>
		JsonObject DungeonBuyTicket(PlayerState player, Server.Request request)
		{
			Charge(player, "gem", RequiredGemToEnterDungeon);
			var reply = EnterDungeon(player);
			reply["gem"] = player.GetCurrency("gem");
			return reply;
		}

		/// <summary>The day's progress before this entry (step: the floors cleared), then one entry more.</summary>
		JsonObject EnterDungeon(PlayerState player)
		{
			StartDungeonDay(player);
			var reply = new JsonObject
			{
				["step"] = player.DungeonStep - 1,
				["enter"] = player.DungeonEnter,
				["monster_type"] = player.DungeonMonsterType,
				["monster_hp"] = player.DungeonMonsterHp,
			};
			player.DungeonEnter++;
			return reply;
		}

		/// <summary>POST infinity-dungeon/exit: keeps the floors cleared and the monster left, pays the quests reached.</summary>
		JsonObject DungeonExit(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			var step = (int)GetNumber(body, "step");
			var monsterType = (int)GetNumber(body, "monster_type");
			var monsterHp = GetNumber(body, "monster_hp");
			if (step < 0 || monsterHp < 0) throw new ApiError(InvalidRequest, "a negative step or hp");

			StartDungeonDay(player);
			player.DungeonStep = Math.Max(player.DungeonStep, step + 1);
			player.DungeonMonsterType = monsterType;
			player.DungeonMonsterHp = monsterType == 0 ? 0 : monsterHp;

			var rewards = new JsonArray();
			foreach (var quest in _tables.DungeonQuests)
			{
				var progress = quest.Type == "step" ? player.DungeonStep - 1 : player.DungeonEnter;
				if (progress < quest.Value || player.DungeonQuestsPaid.Contains(quest.Id)) continue;
				player.DungeonQuestsPaid.Add(quest.Id);
				foreach (var reward in Give(player, quest.RewardName)) rewards.Add(reward);
			}

			player.DungeonTicketUpdatedTime = RefillTickets(player, "dungeon_ticket", player.MaxTicketDungeon, player.DungeonTicketUpdatedTime, DungeonTicketRecoverInterval);
			return new JsonObject
			{
				["dungeon_ticket_count"] = player.GetCurrency("dungeon_ticket"),
				["dungeon_ticket_updated_time"] = Time(player.DungeonTicketUpdatedTime),
				["currency"] = CurrencyJson(player),
				["reward"] = rewards,
			};
		}

		/// <summary>A new local day: the climb starts again from the first floor, with no entry, no monster left and no quest paid.</summary>
		static void StartDungeonDay(PlayerState player)
		{
			var today = DateTime.Now.ToString("yyyy-MM-dd");
			if (player.DungeonDay == today) return;
			player.DungeonDay = today;
			player.DungeonStep = 1;
			player.DungeonEnter = 0;
			player.DungeonMonsterType = 0;
			player.DungeonMonsterHp = 0;
			player.DungeonQuestsPaid.Clear();
		}
	}
}
