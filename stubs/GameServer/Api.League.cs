// Stand-in for the game's server: the nickname and the league's calls (UIComponentLeagueTab, LeagueListItem, the league
// dialogs and BattleStateLeague, as APIHelper builds them). The league's players are the players the server holds that
// registered in it; their parties are their hired heroes. Points are ELO points; the tier is the band the points reach.
//
//   GET  nickname/change?nickname=B64                    -> nickname                  refused: a forbidden word (40), a name taken (38)
//   GET  leagues                                         -> result[] {id, open, round, tier}
//   GET  leagues/duels/{id}/register                     ->                           the party: the first hired heroes the league allows
//   GET  leagues/duels/{id}/opponent-info                -> my_property, opponent_property, count, promotion_rate, demotion_rate, tier
//   GET  leagues/duels/{id}/opponent-change              -> gem                       costs league_battle_change_opponent_cost gems
//   POST leagues/duels/{id}/party-member-change {heroes} ->
//   POST leagues/duels/{id}/duel-start {combat_power}    -> league_ticket_count, league_ticket_updated_time   takes a ticket
//   GET  leagues/buy-ticket?league_id=                   -> gem, league_ticket_count, league_ticket_updated_time
//   GET  leagues/duels/{id}/duel-finish?result=win|lose  -> rank, elo, result{rewards[]}   a win pays LeagueWinReward
//   GET  leagues/{id}/rank                               -> tier, promotion_rate, demotion_rate, count, top_ranker[], my_rank
//   GET  leagues/{id}/hall-of-fame                       -> result[]                  each round's first
//   GET  leagues/{id}/history                            -> result[]                  the player's duels
//   GET  leagues/{id}/hero-party-info?user_id=           -> result {nickname, elo, rank, win, lose, accrue_rune_stone, hero_party[]}
//   GET  leagues/{id}/hof-hero-party-info?round=         -> result (the same, of the round's first)
//   GET  leagues/hero-equipments-info?hero_id=           -> result {weapon, accessory}
//   GET  leagues/{id}/{tier}/reward                      -> promotion_rate, demotion_rate
//   GET  honor-shop/buy?honor_shop_item_metadata_id=     -> currency, result{rewards[]}   costs the item's honor coins
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Api
	{
		public const int NotFoundOpponent = 48;
		public const int DuelIsNotStarted = 34;

		// the league's rules, the server's own
		const int LeagueRound = 1;
		const int StartElo = 1000;
		const int EloFactor = 32;
		// the points each tier above none starts at: Platinum, grandmaster (TIER values 1, 2)
		static readonly int[] TierElo = { 1100, 1200 };
		// by tier: the share of the league's players promoted and demoted each day
		static readonly double[] PromotionRates = { 0.3, 0.2, 0 };
		static readonly double[] DemotionRates = { 0, 0.2, 0.3 };
		const string LeagueWinReward = "reward_honor_coin_10";
		const int TopRankers = 10;
		// the client's own prices and times (ConstantValue.LeagueBattleBuyTicketCost, LeagueTicketRecoverInterval)
		const int LeagueTicketCost = 50;
		const int LeagueTicketRecoverSeconds = 1800;

		partial void AddLeagueHandlers()
		{
			_handlers.Add("GET nickname/change", ChangeNickName);
			_handlers.Add("GET leagues", LeagueList);
			_handlers.Add("GET leagues/duels/{}/register", LeagueRegister);
			_handlers.Add("GET leagues/duels/{}/opponent-info", LeagueOpponentInfo);
			_handlers.Add("GET leagues/duels/{}/opponent-change", LeagueOpponentChange);
			_handlers.Add("POST leagues/duels/{}/party-member-change", LeaguePartyChange);
			_handlers.Add("POST leagues/duels/{}/duel-start", LeagueDuelStart);
			_handlers.Add("GET leagues/buy-ticket", LeagueBuyTicket);
			_handlers.Add("GET leagues/duels/{}/duel-finish", LeagueDuelFinish);
			_handlers.Add("GET leagues/{}/rank", LeagueRanking);
			_handlers.Add("GET leagues/{}/hall-of-fame", LeagueHallOfFame);
			_handlers.Add("GET leagues/{}/history", LeagueHistory);
			_handlers.Add("GET leagues/{}/hero-party-info", LeaguePartyInfo);
			_handlers.Add("GET leagues/{}/hof-hero-party-info", LeagueHallOfFamePartyInfo);
			_handlers.Add("GET leagues/hero-equipments-info", LeagueHeroEquipments);
			_handlers.Add("GET leagues/{}/{}/reward", LeagueTierRates);
			_handlers.Add("GET honor-shop/buy", HonorShopBuy);
		}

		/// <summary>GET nickname/change?nickname=: the name (UTF-8, base64) becomes the player's, unless it holds a
		/// forbidden word (forbidden_word.csv) or another player has it.</summary>
		JsonObject ChangeNickName(PlayerState player, Server.Request request)
		{
			string encoded;
			string nickname;
			if (!request.Query.TryGetValue("nickname", out encoded)) throw new ApiError(InvalidRequest, "no nickname");
			try
			{
				// the client doesn't escape the base64 in the query: a '+' arrives as a space
				nickname = Encoding.UTF8.GetString(Convert.FromBase64String(encoded.Replace(' ', '+'))).Trim();
			}
			catch (FormatException)
			{
				throw new ApiError(InvalidRequest, "the nickname is not base64");
			}
			if (nickname.Length == 0) throw new ApiError(InvalidRequest, "an empty nickname");
			if (_tables.ForbiddenWords.Any(w => nickname.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))
				throw new ApiError(IsForbiddenWord, "the nickname holds a forbidden word");
			if (_players.All.Any(p => p != player && string.Equals(p.Nickname, nickname, StringComparison.OrdinalIgnoreCase)))
				throw new ApiError(AlreadyExistsName, "another player has this nickname");

			player.Nickname = nickname;
			return new JsonObject { ["nickname"] = nickname };
		}

		#region League list, register, opponent, party

		/// <summary>GET leagues: each league (league.csv), whether the player registered (open), its round and the player's tier.</summary>
		JsonObject LeagueList(PlayerState player, Server.Request request)
		{
			return new JsonObject
			{
				["result"] = new JsonArray(_tables.Leagues.Select(l =>
				{
					var entry = Entry(player, l.Id);
					return (JsonNode)new JsonObject { ["id"] = l.Id, ["open"] = entry != null, ["round"] = LeagueRound, ["tier"] = entry == null ? 0 : entry.Tier };
				}).ToArray()),
			};
		}

		/// <summary>GET leagues/duels/{id}/register: the player (with a nickname and enough heroes the league allows) joins,
		/// with the first of them as its duel party.</summary>
		JsonObject LeagueRegister(PlayerState player, Server.Request request)
		{
			var league = LeagueOf(request);
			if (Entry(player, league.Id) != null) return new JsonObject();
			if (string.IsNullOrEmpty(player.Nickname)) throw new ApiError(NotMeetingTheRequirements, "the player has no nickname");
			var allowed = player.HeroPartyStage.Concat(player.Heroes.Select(h => h.Id)).Distinct()
				.Select(id => player.Heroes.FirstOrDefault(h => h.Id == id)).Where(h => h != null && h.IsHired && league.Allows(_tables.GetHero(h.MetadataId))).ToList();
			if (allowed.Count < league.PartySize) throw new ApiError(NotMeetingTheRequirements, "too few heroes the league allows");

			player.Leagues.Add(new LeagueEntryState
			{
				LeagueId = league.Id,
				Round = LeagueRound,
				Elo = StartElo,
				Party = allowed.Take(league.PartySize).Select(h => h.Id).ToList(),
			});
			return new JsonObject();
		}

		/// <summary>GET leagues/duels/{id}/opponent-info: both sides (an opponent is drawn when none is), the league's size,
		/// the tier's rates and the player's tier.</summary>
		JsonObject LeagueOpponentInfo(PlayerState player, Server.Request request)
		{
			var league = LeagueOf(request);
			var entry = RegisteredEntry(player, league.Id);
			var opponent = _players.All.FirstOrDefault(p => p.Id == entry.OpponentId);
			if (opponent == null || !Fights(opponent, league)) opponent = DrawOpponent(player, league, 0);

			var reply = new JsonObject
			{
				["my_property"] = LeaguePlayerJson(player, league.Id, false),
				["opponent_property"] = LeaguePlayerJson(opponent, league.Id, true),
				["count"] = Entries(league.Id).Count,
			};
			AddRates(reply, entry.Tier);
			reply["tier"] = entry.Tier;
			return reply;
		}

		/// <summary>GET leagues/duels/{id}/opponent-change: another opponent, for league_battle_change_opponent_cost gems.</summary>
		JsonObject LeagueOpponentChange(PlayerState player, Server.Request request)
		{
			var league = LeagueOf(request);
			var entry = RegisteredEntry(player, league.Id);
			if (entry.DuelStarted) throw new ApiError(NotMeetingTheRequirements, "a duel is on");
			Charge(player, "gem", _tables.ConstantInt("league_battle_change_opponent_cost"));
			DrawOpponent(player, league, entry.OpponentId);
			return new JsonObject { ["gem"] = player.GetCurrency("gem") };
		}

		/// <summary>POST leagues/duels/{id}/party-member-change {heroes}: the duel party, as many hired heroes the league allows as it takes.</summary>
		JsonObject LeaguePartyChange(PlayerState player, Server.Request request)
		{
			var league = LeagueOf(request);
			var entry = RegisteredEntry(player, league.Id);
			var heroes = GetIntList(Body(request), "heroes");
			if (heroes.Count != league.PartySize || heroes.Distinct().Count() != heroes.Count)
				throw new ApiError(InvalidRequest, "the party takes " + league.PartySize + " different heroes");
			foreach (var id in heroes)
			{
				var hero = player.Heroes.FirstOrDefault(h => h.Id == id && h.IsHired);
				if (hero == null || !league.Allows(_tables.GetHero(hero.MetadataId))) throw new ApiError(InvalidRequest, "hero " + id + " may not fight in the league");
			}
			entry.Party = heroes;
			return new JsonObject();
		}

		#endregion

		#region Duel

		/// <summary>POST leagues/duels/{id}/duel-start: takes a league ticket (recovered by time first) and starts the duel
		/// against the drawn opponent.</summary>
		JsonObject LeagueDuelStart(PlayerState player, Server.Request request)
		{
			var league = LeagueOf(request);
			var entry = RegisteredEntry(player, league.Id);
			var opponent = _players.All.FirstOrDefault(p => p.Id == entry.OpponentId);
			if (opponent == null || !Fights(opponent, league)) throw new ApiError(NotFoundOpponent, "no opponent drawn");
			player.LeagueTicketUpdatedTime = RefillTickets(player, "league_ticket", player.LeagueMaxTicket, player.LeagueTicketUpdatedTime, LeagueTicketRecoverSeconds);
			if (player.GetCurrency("league_ticket") >= player.LeagueMaxTicket) player.LeagueTicketUpdatedTime = Players.Now();
			Charge(player, "league_ticket", 1);
			entry.DuelStarted = true;
			CountMission(player, "LEAGUE_TRY");
			return TicketJson(player);
		}

		/// <summary>GET leagues/buy-ticket?league_id=: one league ticket for LeagueTicketCost gems.</summary>
		JsonObject LeagueBuyTicket(PlayerState player, Server.Request request)
		{
			RegisteredEntry(player, QueryInt(request, "league_id"));
			player.LeagueTicketUpdatedTime = RefillTickets(player, "league_ticket", player.LeagueMaxTicket, player.LeagueTicketUpdatedTime, LeagueTicketRecoverSeconds);
			Charge(player, "gem", LeagueTicketCost);
			player.Currencies["league_ticket"] = player.GetCurrency("league_ticket") + 1;
			var reply = TicketJson(player);
			reply["gem"] = player.GetCurrency("gem");
			return reply;
		}

		/// <summary>GET leagues/duels/{id}/duel-finish?result=win|lose: the duel's end. The ELO points move by the odds the
		/// two sides' points gave; the tier follows the points; the duel goes to the history; a win pays LeagueWinReward.</summary>
		JsonObject LeagueDuelFinish(PlayerState player, Server.Request request)
		{
			var league = LeagueOf(request);
			var entry = RegisteredEntry(player, league.Id);
			string result;
			request.Query.TryGetValue("result", out result);
			if (result != "win" && result != "lose") throw new ApiError(InvalidRequest, "the result is win or lose");
			if (!entry.DuelStarted) throw new ApiError(DuelIsNotStarted, "no duel was started");

			var opponent = _players.All.FirstOrDefault(p => p.Id == entry.OpponentId);
			var opponentEntry = opponent == null ? null : Entry(opponent, league.Id);
			var won = result == "win";
			var expected = 1 / (1 + Math.Pow(10, ((opponentEntry == null ? entry.Elo : opponentEntry.Elo) - entry.Elo) / 400.0));
			var difference = (int)Math.Round(EloFactor * ((won ? 1 : 0) - expected));
			entry.Elo = Math.Max(0, entry.Elo + difference);
			entry.Tier = TierElo.Count(elo => entry.Elo >= elo);
			if (won) entry.Win++;
			else entry.Lose++;
			entry.DuelStarted = false;
			entry.History.Add(new LeagueDuelState { Won = won, OpponentId = entry.OpponentId, EloDifference = difference, EndTime = Players.Now() });

			var reply = new JsonObject { ["rank"] = Rank(player, league.Id), ["elo"] = entry.Elo };
			if (won) reply["result"] = new JsonObject { ["rewards"] = new JsonArray(Give(player, LeagueWinReward).ToArray()) };
			return reply;
		}

		static JsonObject TicketJson(PlayerState player)
		{
			return new JsonObject
			{
				["league_ticket_count"] = player.GetCurrency("league_ticket"),
				["league_ticket_updated_time"] = Time(player.LeagueTicketUpdatedTime),
			};
		}

		#endregion

		#region Ranking, hall of fame, history, party and equipment info, tier rates

		/// <summary>GET leagues/{id}/rank: the top TopRankers and the player's row, with the tier's rates.</summary>
		JsonObject LeagueRanking(PlayerState player, Server.Request request)
		{
			var league = LeagueOf(request);
			var entry = RegisteredEntry(player, league.Id);
			var entries = Entries(league.Id);
			var reply = new JsonObject
			{
				["tier"] = entry.Tier,
				["count"] = entries.Count,
				["top_ranker"] = new JsonArray(entries.Take(TopRankers).Select((e, i) => (JsonNode)RankerJson(e.Key, e.Value, i + 1)).ToArray()),
				["my_rank"] = RankerJson(player, entry, Rank(player, league.Id)),
			};
			AddRates(reply, entry.Tier);
			return reply;
		}

		/// <summary>GET leagues/{id}/hall-of-fame: each round's first (the round on now: its first so far).</summary>
		JsonObject LeagueHallOfFame(PlayerState player, Server.Request request)
		{
			var league = LeagueOf(request);
			var result = new JsonArray();
			for (int round = 1; round <= LeagueRound; ++round)
			{
				var first = Entries(league.Id).Where(e => e.Value.Round == round).Select(e => e.Key).FirstOrDefault();
				if (first == null) continue;
				var json = LeaguePlayerJson(first, league.Id, false);
				json["league_id"] = league.Id;
				json["round"] = round;
				result.Add(json);
			}
			return new JsonObject { ["result"] = result };
		}

		/// <summary>GET leagues/{id}/history: the player's duels, the latest first; passed_time in seconds.</summary>
		JsonObject LeagueHistory(PlayerState player, Server.Request request)
		{
			var league = LeagueOf(request);
			var entry = RegisteredEntry(player, league.Id);
			var now = Players.Now();
			return new JsonObject
			{
				["result"] = new JsonArray(entry.History.AsEnumerable().Reverse().Select(d =>
				{
					var opponent = _players.All.FirstOrDefault(p => p.Id == d.OpponentId);
					return (JsonNode)new JsonObject
					{
						["state"] = d.Won ? "win" : "lose",
						["user_id"] = d.OpponentId,
						["passed_time"] = (now - d.EndTime).TotalSeconds,
						["opponent_nickname"] = opponent == null ? "" : opponent.Nickname,
						["opponent_accrue_rune_stone"] = opponent == null ? 0 : AccruedRuneStone(opponent),
						["elo_difference"] = d.EloDifference,
					};
				}).ToArray()),
			};
		}

		/// <summary>GET leagues/{id}/hero-party-info?user_id=: a league player's record and duel party.</summary>
		JsonObject LeaguePartyInfo(PlayerState player, Server.Request request)
		{
			var league = LeagueOf(request);
			var user = _players.All.FirstOrDefault(p => p.Id == QueryInt(request, "user_id"));
			if (user == null || Entry(user, league.Id) == null) throw new ApiError(NotFoundOpponent, "no such player in the league");
			return new JsonObject { ["result"] = LeaguePlayerJson(user, league.Id, true) };
		}

		/// <summary>GET leagues/{id}/hof-hero-party-info?round=: the record and duel party of the round's first.</summary>
		JsonObject LeagueHallOfFamePartyInfo(PlayerState player, Server.Request request)
		{
			var league = LeagueOf(request);
			var round = QueryInt(request, "round");
			var first = Entries(league.Id).Where(e => e.Value.Round == round).Select(e => e.Key).FirstOrDefault();
			if (first == null) throw new ApiError(NotFoundOpponent, "no player in the round");
			return new JsonObject { ["result"] = LeaguePlayerJson(first, league.Id, true) };
		}

		/// <summary>GET leagues/hero-equipments-info?hero_id=: the weapon and accessory a league hero wears.</summary>
		JsonObject LeagueHeroEquipments(PlayerState player, Server.Request request)
		{
			var heroId = QueryInt(request, "hero_id");
			var owner = _players.All.FirstOrDefault(p => p.Heroes.Any(h => h.Id == heroId));
			if (owner == null) throw new ApiError(InvalidRequest, "no hero " + heroId);
			var weapon = Worn(owner, heroId, "WEAPON");
			var accessory = Worn(owner, heroId, "ACCESSORY");
			if (weapon == null || accessory == null) throw new ApiError(NotMeetingTheRequirements, "the hero wears no weapon or no accessory");
			return new JsonObject { ["result"] = new JsonObject { ["weapon"] = EquipmentJson(weapon), ["accessory"] = EquipmentJson(accessory) } };
		}

		/// <summary>GET leagues/{id}/{tier}/reward: the tier's daily promotion and demotion rates.</summary>
		JsonObject LeagueTierRates(PlayerState player, Server.Request request)
		{
			LeagueOf(request);
			var tier = ArgInt(request, 1);
			if (tier < 0 || tier > TierElo.Length) throw new ApiError(InvalidRequest, "no tier " + tier);
			var reply = new JsonObject();
			AddRates(reply, tier);
			return reply;
		}

		#endregion

		/// <summary>GET honor-shop/buy?honor_shop_item_metadata_id=: the item (honor_shop_item.csv) for its honor coins.</summary>
		JsonObject HonorShopBuy(PlayerState player, Server.Request request)
		{
			var id = QueryInt(request, "honor_shop_item_metadata_id");
			var item = _tables.HonorShop.FirstOrDefault(i => i.Id == id);
			if (item == null) throw new ApiError(InvalidRequest, "no honor shop item " + id);
			Charge(player, "honor_coin", item.Cost);
			var rewards = Give(player, item.RewardName);
			return new JsonObject { ["currency"] = CurrencyJson(player), ["result"] = new JsonObject { ["rewards"] = new JsonArray(rewards.ToArray()) } };
		}

		#region League helpers

		Tables.League LeagueOf(Server.Request request)
		{
			var id = ArgInt(request, 0);
			var league = _tables.Leagues.FirstOrDefault(l => l.Id == id);
			if (league == null) throw new ApiError(InvalidRequest, "no league " + id);
			return league;
		}

		static LeagueEntryState Entry(PlayerState player, int leagueId)
		{
			return player.Leagues.FirstOrDefault(e => e.LeagueId == leagueId);
		}

		static LeagueEntryState RegisteredEntry(PlayerState player, int leagueId)
		{
			var entry = Entry(player, leagueId);
			if (entry == null) throw new ApiError(NotMeetingTheRequirements, "the player is not in league " + leagueId);
			return entry;
		}

		/// <summary>The league's players with their entries, ranked: the most points first, then the most wins, then the first to join.</summary>
		List<KeyValuePair<PlayerState, LeagueEntryState>> Entries(int leagueId)
		{
			return _players.All.Select(p => new KeyValuePair<PlayerState, LeagueEntryState>(p, Entry(p, leagueId))).Where(e => e.Value != null)
				.OrderByDescending(e => e.Value.Elo).ThenByDescending(e => e.Value.Win).ThenBy(e => e.Key.Id).ToList();
		}

		int Rank(PlayerState player, int leagueId)
		{
			return Entries(leagueId).FindIndex(e => e.Key == player) + 1;
		}

		/// <summary>The player is in the league with a full party of heroes it still has hired.</summary>
		bool Fights(PlayerState player, Tables.League league)
		{
			var entry = Entry(player, league.Id);
			return entry != null && entry.Party.Count == league.PartySize && entry.Party.All(id => player.Heroes.Any(h => h.Id == id && h.IsHired));
		}

		/// <summary>Draws the player's opponent among the league's other players (not the one it has when others are there).</summary>
		PlayerState DrawOpponent(PlayerState player, Tables.League league, long current)
		{
			var candidates = _players.All.Where(p => p != player && Fights(p, league)).ToList();
			if (candidates.Count == 0) throw new ApiError(NotFoundOpponent, "no other player in league " + league.Id);
			if (candidates.Count > 1) candidates.RemoveAll(p => p.Id == current);
			var opponent = candidates[_random.Next(candidates.Count)];
			Entry(player, league.Id).OpponentId = opponent.Id;
			return opponent;
		}

		/// <summary>A league player as the client's LeaguePlayer and the party-info dialog read it: the party as ids
		/// (the player's own heroes, which the client has) or as hero rows with the equipment they wear.</summary>
		JsonObject LeaguePlayerJson(PlayerState player, int leagueId, bool heroRows)
		{
			var entry = Entry(player, leagueId);
			return new JsonObject
			{
				["user_id"] = player.Id,
				["nickname"] = player.Nickname ?? "",
				["win"] = entry.Win,
				["lose"] = entry.Lose,
				["rank"] = Rank(player, leagueId),
				["elo"] = entry.Elo,
				["accrue_rune_stone"] = AccruedRuneStone(player),
				["hero_party"] = new JsonArray(entry.Party.Select(id =>
				{
					if (!heroRows) return (JsonNode)id;
					var hero = player.Heroes.First(h => h.Id == id);
					return new JsonObject
					{
						["id"] = hero.Id,
						["hero_id"] = hero.Id,
						["hero_metadata_id"] = hero.MetadataId,
						["enchant_level"] = hero.EnchantLevel,
						["equipment_weapon"] = Worn(player, id, "WEAPON") == null ? new JsonObject() : EquipmentJson(Worn(player, id, "WEAPON")),
						["equipment_accessory"] = Worn(player, id, "ACCESSORY") == null ? new JsonObject() : EquipmentJson(Worn(player, id, "ACCESSORY")),
					};
				}).ToArray()),
			};
		}

		static JsonObject RankerJson(PlayerState player, LeagueEntryState entry, int rank)
		{
			return new JsonObject
			{
				["user_id"] = player.Id, ["rank"] = rank, ["elo"] = entry.Elo, ["nickname"] = player.Nickname ?? "", ["win"] = entry.Win, ["lose"] = entry.Lose,
			};
		}

		static double AccruedRuneStone(PlayerState player)
		{
			double value;
			return player.AchievementCounters.TryGetValue("accrue_rune_stone", out value) ? value : 0;
		}

		EquipmentState Worn(PlayerState player, int heroId, string type)
		{
			return player.Equipments.FirstOrDefault(e => e.HeroId == heroId && _tables.Equipments.Any(t => t.Id == e.MetadataId && t.Type == type));
		}

		static void AddRates(JsonObject reply, int tier)
		{
			reply["promotion_rate"] = PromotionRates[tier];
			reply["demotion_rate"] = DemotionRates[tier];
		}

		#endregion
	}
}
