// Stand-in for the game's server: the v1 calls that the client makes while it starts and plays the stages of world 1
// (the paths APIHelper builds on Config.Host). Each reply is HTTP 200 with one JSON object, as GameHTTPHandler reads it:
// {"success": true, ...the call's keys} or {"success": false, "code": N, "message": "..."} with N an errorCode.Code.
// Every call but sign-up and sign-in names its player by the headers Access-Token (the token of the player's last
// sign-in) and Sign (the lower-case hex SHA-256 of that token).
//
//   POST signup                   {device}                       -> uuid                      a new player
//   POST signin                   {uuid}                         -> access_token + the player's data (PlayerData.LoadData)
//   POST my-properties            the properties upload          -> (nothing)                 kept as sent
//   GET  shop/items/cash                                         -> cash[], special{}         the special shop's list is drawn daily
//   GET  shop/items/honor                                        -> result[] (honor shop ids)
//   GET  achievements                                            -> ach{}, ach_mission{}
//   GET  achievements/complete                                   -> result[] (ids taken)
//   GET  artifacts/show-window                                   -> result[] (artifact ids on show)
//   GET  clear-enemy?stage=&world=                               -> result[] (rewards), currency{}   stage progress, boss reward
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Api
	{
		// errorCode.Code values the stand-in answers with
		public const int NotMeetingTheRequirements = 5;
		public const int NotEnoughGem = 8;
		public const int NotEnoughAncientCoin = 14;
		public const int NotEnoughRune = 21;
		public const int NotEnoughHonorCoin = 28;
		public const int NotEnoughTicket = 29;
		public const int InvalidRequest = 47;
		public const int UserUuidNone = 62;
		public const int InvalidUserState = 63;

		// a new player's state that no table gives: the server's own rules
		const int StartingWorld = 1;
		const int StartingMaxTickets = 5;
		// the client's inventory extension price (InventoryService.GetExtendCost) starts from its base at 12 slots
		const int StartingInventorySlots = 12;
		const int StartingAdventureSlots = 3;
		const int ArtifactWindowSize = 3;
		const int SpecialShopSize = 3;
		// the special shop's list is drawn anew each day at this hour (local time)
		const int SpecialShopRefreshHour = 0;

		// boss rewards: a boss waits every BossStageUnit stages; the first clear of each boss stage of world 1 gives
		// BossReward, and of each area boss stage (every AreaBossStageUnit) AreaBossReward too (reward.csv rows)
		const int BossStageUnit = 5;
		const int AreaBossStageUnit = 10;
		const string BossReward = "reward_rune_stone_10";
		const string AreaBossReward = "reward_gem_10";

		// the currencies a reply's "currency" object carries (PlayerData.SetCurrencyLegacyWay)
		static readonly string[] ReplyCurrencies = { "gem", "rune_stone", "ancient_coin", "honor_coin" };

		sealed class ApiError : Exception
		{
			public ApiError(int code, string message) : base(message) { Code = code; }

			public int Code { get; private set; }
		}

		delegate JsonObject Handler(PlayerState player, Server.Request request);

		static readonly JsonSerializerOptions ReplyOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly Tables _tables;
		readonly Players _players;
		readonly Random _random = new Random();
		readonly Dictionary<string, Handler> _handlers;

		public Api(Tables tables, Players players)
		{
			_tables = tables;
			_players = players;
			_handlers = new Dictionary<string, Handler>
			{
				{ "POST my-properties", MyProperties },
				{ "GET shop/items/cash", CashShopList },
				{ "GET shop/items/honor", HonorShopList },
				{ "GET achievements", Achievements },
				{ "GET achievements/complete", CompletedAchievements },
				{ "GET artifacts/show-window", ArtifactShowWindow },
				{ "GET clear-enemy", ClearEnemy },
			};
			AddHeroHandlers();
			AddItemHandlers();
			AddArtifactHandlers();
			AddQuestMailHandlers();
			AddBattleHandlers();
			AddDungeonHandlers();
			AddLeagueHandlers();
			AddAdventureHandlers();
			AddGuildHandlers();
			AddShopHandlers();
			AddOptionHandlers();
		}

		// each area's calls, in its own file (Api.Heroes.cs, ...): they add their handlers to _handlers
		partial void AddHeroHandlers();
		partial void AddItemHandlers();
		partial void AddArtifactHandlers();
		partial void AddQuestMailHandlers();
		partial void AddBattleHandlers();
		partial void AddDungeonHandlers();
		partial void AddLeagueHandlers();
		partial void AddAdventureHandlers();
		partial void AddGuildHandlers();
		partial void AddShopHandlers();
		partial void AddOptionHandlers();

		// each area's keys of the sign-in payload
		partial void SignInQuestMail(PlayerState player, JsonObject reply);
		// what a new player holds besides the starting hero, in each area's file
		partial void AddStartingItems(PlayerState player);
		partial void AddSignInItems(PlayerState player, JsonObject reply);

		/// <summary>Answers a v1 call; path is the request's path after "v1/".</summary>
		public Server.Response Answer(Server.Request request, string path)
		{
			JsonObject reply;
			try
			{
				var key = request.Method + " " + path;
				if (key == "POST signup") reply = SignUp(request);
				else if (key == "POST signin") reply = SignIn(request);
				else
				{
					var handler = Route(request, key);
					if (handler == null) throw new ApiError(InvalidRequest, "the server stand-in doesn't answer " + key);
					reply = handler(Authenticate(request), request);
				}
				_players.Save();
			}
			catch (ApiError e)
			{
				Console.Error.WriteLine("GameServer: " + request.Method + " v1/" + path + ": " + e.Message);
				return Server.Response.Json(new JsonObject { ["success"] = false, ["code"] = e.Code, ["message"] = e.Message }.ToJsonString(ReplyOptions));
			}

			reply.Insert(0, "success", true);
			return Server.Response.Json(reply.ToJsonString(ReplyOptions));
		}

		/// <summary>The handler of "METHOD path": the route that names it, or one whose {} segments stand for the path's
		/// (e.g. "GET heroes/{}/hire"), which go to request.Args.</summary>
		Handler Route(Server.Request request, string key)
		{
			Handler handler;
			if (_handlers.TryGetValue(key, out handler)) return handler;
			var parts = key.Split('/');
			foreach (var route in _handlers)
			{
				var routeParts = route.Key.Split('/');
				if (routeParts.Length != parts.Length || !route.Key.Contains("{}")) continue;
				var args = new List<string>();
				int i = 0;
				for (; i < parts.Length; ++i)
				{
					if (routeParts[i] == "{}") args.Add(parts[i]);
					else if (routeParts[i] != parts[i]) break;
				}
				if (i < parts.Length) continue;
				request.Args = args;
				return route.Value;
			}
			return null;
		}

		/// <summary>The lower-case hex SHA-256 of the access token: the Sign header the client sends with it.</summary>
		public static string Signature(string accessToken)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(accessToken))).ToLowerInvariant();
		}

		PlayerState Authenticate(Server.Request request)
		{
			string token, sign;
			request.Headers.TryGetValue("Access-Token", out token);
			request.Headers.TryGetValue("Sign", out sign);
			var player = _players.FindByToken(token);
			if (player == null) throw new ApiError(InvalidUserState, "unknown access token");
			if (sign != Signature(token)) throw new ApiError(InvalidUserState, "the Sign header doesn't match the access token");
			return player;
		}

		#region Sign-up and sign-in

		/// <summary>POST signup {device}: a new player, with the starting hero, currencies and lists; answers its uuid.</summary>
		JsonObject SignUp(Server.Request request)
		{
			var body = Body(request);
			var device = GetString(body, "device");
			var now = Players.Now();

			var player = _players.Add(device);
			foreach (var currency in _tables.Currencies) player.Currencies[currency] = 0;
			player.Currencies["gold"] = _tables.FirstQuestOpenCost(StartingWorld);
			player.MaxTicketDungeon = StartingMaxTickets;
			player.LeagueMaxTicket = StartingMaxTickets;
			player.Currencies["dungeon_ticket"] = player.MaxTicketDungeon;
			player.Currencies["league_ticket"] = player.LeagueMaxTicket;
			player.DungeonTicketUpdatedTime = now;
			player.LeagueTicketUpdatedTime = now;
			player.DungeonEnter = 0;
			player.DungeonStep = 1;
			player.ArtifactSlot = _tables.ConstantInt("artifact_start_slot");
			player.InventorySlot = StartingInventorySlots;
			player.World = StartingWorld;
			player.Stage = 1;
			player.AccrueStage = 1;

			// the first hirable hero of the lowest grade, hired, in the party, wearing the first weapon and accessory it may wear
			var heroTable = _tables.Heroes.Where(h => h.Basic && !h.Evolved).OrderBy(h => h.Grade).ThenBy(h => h.Id).First();
			var hero = new HeroState { Id = _players.NextId(), MetadataId = heroTable.Id, IsHired = true };
			player.Heroes.Add(hero);
			foreach (var type in new[] { "WEAPON", "ACCESSORY" })
			{
				var equipment = _tables.Equipments.Where(e => e.Type == type && e.Fits(heroTable.Class)).OrderBy(e => e.Grade).ThenBy(e => e.Id).FirstOrDefault();
				if (equipment != null)
					player.Equipments.Add(new EquipmentState { Id = _players.NextId(), MetadataId = equipment.Id, HeroId = hero.Id });
			}
			player.HeroPartyStage.Add(hero.Id);
			player.HeroLevelStage.Add(1);

			// the adventures of every slot the tab may open; the first ones are in its slots
			foreach (var adventure in Draw(_tables.Adventures, MaxAdventureSlots))
				player.Adventures.Add(new AdventureState { Id = _players.NextId(), MetadataId = adventure, Visible = player.Adventures.Count < StartingAdventureSlots });
			player.ArtifactWindow = Draw(_tables.Artifacts, ArtifactWindowSize);
			AddStartingItems(player);

			return new JsonObject { ["uuid"] = player.Uuid };
		}

		/// <summary>POST signin {uuid}: a new access token and everything PlayerData.LoadData reads.</summary>
		JsonObject SignIn(Server.Request request)
		{
			var body = Body(request);
			var player = _players.FindByUuid(GetString(body, "uuid"));
			if (player == null) throw new ApiError(UserUuidNone, "no player has this uuid");

			var reply = new JsonObject
			{
				["access_token"] = _players.NewToken(player),
				["first_share"] = player.FirstShare,
				["event_args"] = EventArgs(player),
				["user_property"] = UserProperty(player),
				["updated_equipments"] = new JsonArray(player.Equipments.Select(EquipmentJson).ToArray()),
				["artifact"] = new JsonArray(player.Artifacts.Select(a => (JsonNode)new JsonObject
				{
					["id"] = a.Id,
					["artifact_metadata_id"] = a.MetadataId,
					["level"] = a.Level,
					["options"] = new JsonArray(a.Options.Select(o => (JsonNode)o).ToArray()),
				}).ToArray()),
				["hero"] = new JsonArray(player.Heroes.Select(h => (JsonNode)new JsonObject
				{
					["id"] = h.Id,
					["hero_metadata_id"] = h.MetadataId,
					["enchant_level"] = h.EnchantLevel,
					["soul_stone"] = h.SoulStone,
					["is_hired"] = h.IsHired,
				}).ToArray()),
				["materials"] = new JsonArray(player.Materials.Select(m => (JsonNode)new JsonObject
				{
					["id"] = m.Id, ["metadata_id"] = m.MetadataId, ["count"] = m.Count,
				}).ToArray()),
				["consumables"] = new JsonArray(player.Consumables.Select(c => (JsonNode)new JsonObject
				{
					["id"] = c.Id, ["metadata_id"] = int.Parse(c.MetadataId), ["count"] = c.Count,
				}).ToArray()),
				["is_consumer"] = player.IsConsumer,
				["is_guild_member"] = player.IsGuildMember,
				["talent"] = new JsonArray(player.Talents.Select(t => (JsonNode)new JsonObject
				{
					["id"] = t.Id, ["level"] = t.Level, ["is_selected"] = t.IsSelected,
				}).ToArray()),
				["adventure"] = new JsonArray(player.Adventures.Select(AdventureJson).ToArray()),
				["adv_ids"] = new JsonArray(player.Adventures.Where(a => a.Visible).Select(a => (JsonNode)a.Id).ToArray()),
				["period_items"] = PeriodItemsJson(player),
			};
			SignInQuestMail(player, reply);
			AddSignInItems(player, reply);
			return reply;
		}

		JsonObject UserProperty(PlayerState player)
		{
			var property = new JsonObject
			{
				["id"] = player.Id,
				["last_time"] = Time(player.LastTime),
				["accrue_stage"] = player.AccrueStage,
				["stage"] = player.Stage,
				["accrue_rebirth"] = player.AccrueRebirth,
				["max_ticket_dungeon"] = player.MaxTicketDungeon,
				["league_max_ticket"] = player.LeagueMaxTicket,
				["dungeon_enter"] = player.DungeonEnter,
				["dungeon_step"] = player.DungeonStep,
				["artifact_slot"] = player.ArtifactSlot,
				["inventory_slot"] = player.InventorySlot,
				["linked_platform"] = player.LinkedPlatform,
				["buff_remain_times"] = new JsonObject(player.BuffRemainTimes.Select(b => new KeyValuePair<string, JsonNode>(b.Key, b.Value))),
				["skill_cooltimes"] = new JsonArray(player.SkillCooltimes.Select(s => (JsonNode)s).ToArray()),
				["quest"] = new JsonArray(player.Quest.Select(q => (JsonNode)q).ToArray()),
				["quest_level"] = new JsonArray(player.QuestLevel.Select(q => (JsonNode)q).ToArray()),
				["quest_auto"] = new JsonArray(player.QuestAuto.Select(q => (JsonNode)q).ToArray()),
				["quest_start_time"] = new JsonArray(player.QuestStartTime.Select(q => (JsonNode)q).ToArray()),
				["hero_party_stage"] = new JsonArray(player.HeroPartyStage.Select(h => (JsonNode)h).ToArray()),
				["hero_level_stage"] = new JsonArray(player.HeroLevelStage.Select(h => (JsonNode)h).ToArray()),
				["dungeon_ticket_updated_time"] = Time(player.DungeonTicketUpdatedTime),
				["league_ticket_updated_time"] = Time(player.LeagueTicketUpdatedTime),
			};
			if (player.Nickname != null) property["user_nickname"] = player.Nickname;
			foreach (var currency in _tables.Currencies) property[currency] = player.GetCurrency(currency);
			return property;
		}

		static JsonNode EquipmentJson(EquipmentState e)
		{
			return new JsonObject
			{
				["id"] = e.Id,
				["metadata_id"] = e.MetadataId,
				["enchant_level"] = e.EnchantLevel,
				["hero_id"] = e.HeroId,
				["options"] = new JsonArray(e.Options.Select(o => (JsonNode)new JsonObject
				{
					["metadata_id"] = o.MetadataId, ["value"] = o.Value, ["is_lock"] = o.IsLock,
				}).ToArray()),
			};
		}

		static JsonNode AdventureJson(AdventureState a)
		{
			var json = new JsonObject
			{
				["id"] = a.Id,
				["adventure_metadata_id"] = a.MetadataId,
				["is_start"] = a.IsStart,
				["visible"] = a.Visible,
				["execution_count"] = a.ExecutionCount,
				["success_rate"] = a.SuccessRate,
			};
			if (a.StartDate.HasValue) json["start_date"] = Time(a.StartDate.Value);
			for (int i = 0; i < a.HeroIds.Count && i < 3; ++i) json["hero_" + (i + 1) + "_id"] = a.HeroIds[i];
			return json;
		}

		#endregion

		/// <summary>
		/// POST my-properties: the client's periodic upload. Keeps what it sends: gold, world, stage, accrue_stage, the
		/// opened quests (quest, quest_level, quest_auto, quest_start_time, together), skill_cooltimes, the stage party
		/// (hero_party_stage, hero_level_stage: hired heroes' ids and their levels), hero_party_dungeon,
		/// buff_remain_times; play_time is added to the play time. A key left out keeps its value.
		/// </summary>
		JsonObject MyProperties(PlayerState player, Server.Request request)
		{
			var body = Body(request);

			var hiredIds = new HashSet<int>(player.Heroes.Where(h => h.IsHired).Select(h => h.Id));
			List<int> party = null, partyLevels = null, dungeonParty = null;
			if (body.ContainsKey("hero_party_stage") || body.ContainsKey("hero_level_stage"))
			{
				party = GetIntList(body, "hero_party_stage");
				partyLevels = GetIntList(body, "hero_level_stage");
				if (party.Count != partyLevels.Count) throw new ApiError(InvalidRequest, "hero_party_stage and hero_level_stage differ in length");
				if (party.Any(id => !hiredIds.Contains(id))) throw new ApiError(InvalidRequest, "hero_party_stage names a hero the player hasn't hired");
			}
			if (body.ContainsKey("hero_party_dungeon"))
			{
				dungeonParty = GetIntList(body, "hero_party_dungeon");
				if (dungeonParty.Any(id => !hiredIds.Contains(id))) throw new ApiError(InvalidRequest, "hero_party_dungeon names a hero the player hasn't hired");
			}
			List<int> quests = null, questLevels = null;
			List<bool> questAuto = null;
			List<string> questStart = null;
			if (body.ContainsKey("quest"))
			{
				quests = GetIntList(body, "quest");
				questLevels = GetIntList(body, "quest_level");
				questAuto = GetList(body, "quest_auto", n => n.GetValue<bool>());
				questStart = GetList(body, "quest_start_time", n => n.GetValue<string>());
				if (questLevels.Count != quests.Count || questAuto.Count != quests.Count || questStart.Count != quests.Count)
					throw new ApiError(InvalidRequest, "the quest lists differ in length");
			}

			if (body.ContainsKey("gold")) player.Currencies["gold"] = GetNumber(body, "gold");
			if (body.ContainsKey("world")) player.World = (int)GetNumber(body, "world");
			if (body.ContainsKey("stage")) player.Stage = (int)GetNumber(body, "stage");
			if (body.ContainsKey("accrue_stage")) player.AccrueStage = (int)GetNumber(body, "accrue_stage");
			if (quests != null)
			{
				player.Quest = quests;
				player.QuestLevel = questLevels;
				player.QuestAuto = questAuto;
				player.QuestStartTime = questStart;
			}
			if (body.ContainsKey("skill_cooltimes")) player.SkillCooltimes = GetList(body, "skill_cooltimes", n => n.GetValue<string>());
			if (party != null)
			{
				player.HeroPartyStage = party;
				player.HeroLevelStage = partyLevels;
			}
			if (dungeonParty != null) player.HeroPartyDungeon = dungeonParty;
			if (body.ContainsKey("buff_remain_times"))
			{
				var buffs = body["buff_remain_times"] as JsonObject;
				if (buffs == null) throw new ApiError(InvalidRequest, "buff_remain_times is not an object");
				player.BuffRemainTimes = buffs.ToDictionary(b => b.Key, b => GetNumber(buffs, b.Key));
			}
			if (body.ContainsKey("play_time")) player.PlayTime += Math.Max(0, GetNumber(body, "play_time"));

			if (player.World == 1) player.HighestStage = Math.Max(player.HighestStage, player.Stage - 1);
			player.LastTime = Players.Now();
			return new JsonObject();
		}

		/// <summary>
		/// GET shop/items/cash: the cash shop's items (shop_item.csv) as {id, cost}: of each STEPPED group only the step
		/// the player is at (the top one once all are bought), a ONE item until bought, the others always; and the
		/// special shop: its items of the day {id, is_buy} and the hour its list is drawn anew.
		/// </summary>
		JsonObject CashShopList(PlayerState player, Server.Request request)
		{
			var cash = new JsonArray();
			var steppedGroups = new HashSet<string>();
			foreach (var item in _tables.ShopItems)
			{
				var listed = item;
				if (item.ItemType == "STEPPED")
				{
					if (!steppedGroups.Add(item.Group)) continue;
					listed = CurrentStep(player, item.Group);
				}
				else if (item.ItemType == "ONE" && Purchases(player, item.Id) > 0) continue;
				cash.Add(new JsonObject { ["id"] = listed.Id, ["cost"] = listed.Cost });
			}

			var today = ShopDay();
			if (player.SpecialShopDay != today)
			{
				player.SpecialShopDay = today;
				player.SpecialShop = Draw(_tables.SpecialShopItems, SpecialShopSize).Select(id => new SpecialShopItemState { Id = id }).ToList();
			}

			return new JsonObject
			{
				["cash"] = cash,
				["special"] = new JsonObject
				{
					["items"] = new JsonArray(player.SpecialShop.Select(s => (JsonNode)new JsonObject { ["id"] = s.Id, ["is_buy"] = s.IsBuy }).ToArray()),
					["refresh_time"] = SpecialShopRefreshHour,
				},
			};
		}

		/// <summary>The step of the STEPPED group that the player is at: the next one to buy, the top one once all are bought.</summary>
		Tables.ShopItem CurrentStep(PlayerState player, string group)
		{
			var steps = _tables.ShopItems.Where(i => i.ItemType == "STEPPED" && i.Group == group).OrderBy(i => i.IsMax ? 1 : 0).ThenBy(i => i.Cost).ToList();
			var bought = steps.Sum(i => Purchases(player, i.Id));
			return steps[Math.Min(bought, steps.Count - 1)];
		}

		/// <summary>GET shop/items/honor: the honor shop's item ids (honor_shop_item.csv).</summary>
		JsonObject HonorShopList(PlayerState player, Server.Request request)
		{
			return new JsonObject { ["result"] = new JsonArray(_tables.HonorShopItems.Select(i => (JsonNode)i).ToArray()) };
		}

		/// <summary>GET achievements: each achievement type's counter (ach) and the missions' progress (ach_mission).</summary>
		JsonObject Achievements(PlayerState player, Server.Request request)
		{
			var hired = player.Heroes.Where(h => h.IsHired).Select(h => _tables.GetHero(h.MetadataId)).Where(h => h != null).ToList();
			var ach = new JsonObject();
			foreach (var type in _tables.AchievementTypes) ach[type] = AchievementCounter(player, hired, type);
			return new JsonObject
			{
				["ach"] = ach,
				["ach_mission"] = new JsonObject(player.Missions.Select(m => new KeyValuePair<string, JsonNode>(m.Key, m.Value))),
			};
		}

		/// <param name="hired">The table rows of the heroes the player hired.</param>
		static double AchievementCounter(PlayerState player, List<Tables.Hero> hired, string type)
		{
			switch (type)
			{
				case "stage_world_1": return player.HighestStage;
				case "accrue_rebirth": return player.AccrueRebirth;
				case "max_hero_level": return player.HeroLevelStage.DefaultIfEmpty(0).Max();
				case "max_hero_enchant": return player.Heroes.Select(h => h.EnchantLevel).DefaultIfEmpty(0).Max();
				case "possess_hero_all": return hired.Count;
				case "possess_hero_grade_5": return hired.Count(h => h.Grade >= 5);
				case "possess_hero_grade_6": return hired.Count(h => h.Grade == 6);
				case "possess_hero_evolve": return hired.Count(h => h.Evolved);
				case "possess_artifact": return player.Artifacts.Count;
			}
			double value;
			return player.AchievementCounters.TryGetValue(type, out value) ? value : 0;
		}

		/// <summary>GET achievements/complete: the ids of the achievements whose reward the player took.</summary>
		JsonObject CompletedAchievements(PlayerState player, Server.Request request)
		{
			return new JsonObject { ["result"] = new JsonArray(player.CompletedAchievements.Select(i => (JsonNode)i).ToArray()) };
		}

		/// <summary>GET artifacts/show-window: the artifacts on show to buy (drawn at sign-up), less the ones the player owns.</summary>
		JsonObject ArtifactShowWindow(PlayerState player, Server.Request request)
		{
			var owned = new HashSet<int>(player.Artifacts.Select(a => a.MetadataId));
			return new JsonObject { ["result"] = new JsonArray(player.ArtifactWindow.Where(id => !owned.Contains(id)).Select(id => (JsonNode)id).ToArray()) };
		}

		/// <summary>
		/// GET clear-enemy?stage=N&amp;world=W: the client cleared stage N's boss (it asks at every BossStageUnit-th stage):
		/// the player plays stage N + 1 now. The first clear of a boss stage of world 1 gives the boss reward
		/// (result: the rewards as MainGameManager.GetReward reads them; currency: the balances after them).
		/// </summary>
		JsonObject ClearEnemy(PlayerState player, Server.Request request)
		{
			var world = QueryInt(request, "world");
			var stage = QueryInt(request, "stage");
			if (_tables.StageCount(world) == 0) throw new ApiError(InvalidRequest, "no world " + world);
			if (stage < 1 || stage > _tables.StageCount(world)) throw new ApiError(InvalidRequest, "world " + world + " has no stage " + stage);

			player.World = world;
			player.Stage = stage + 1;
			var result = new JsonArray();
			if (world == 1)
			{
				player.HighestStage = Math.Max(player.HighestStage, stage);
				if (stage % BossStageUnit == 0 && stage > player.RewardedStage)
				{
					player.RewardedStage = stage;
					foreach (var reward in Give(player, BossReward)) result.Add(reward);
					if (stage % AreaBossStageUnit == 0)
						foreach (var reward in Give(player, AreaBossReward)) result.Add(reward);
				}
			}

			return new JsonObject { ["result"] = result, ["currency"] = CurrencyJson(player) };
		}

		/// <summary>Gives the reward (reward.csv) of currencies and items: adds them to the balances and to the accrued
		/// counters, and the items to the player's (GiveItem; route, where the reward comes by battle, lottery or mail,
		/// is what the player's auto-dismantle options look at); gold is minutes of the player's quest income, which the
		/// client adds and uploads.</summary>
		List<JsonNode> Give(PlayerState player, string rewardName, string route = null)
		{
			List<Tables.RewardEntry> entries;
			if (!_tables.Rewards.TryGetValue(rewardName, out entries)) throw new InvalidOperationException("reward.csv has no " + rewardName);
			return Give(player, entries, route);
		}

		List<JsonNode> Give(PlayerState player, List<Tables.RewardEntry> entries, string route = null)
		{
			var rewards = new List<JsonNode>();
			foreach (var entry in entries)
			{
				if (entry.Type == "gold")
				{
					rewards.Add(new JsonObject { ["type"] = entry.Type, ["amount"] = entry.Amount });
					continue;
				}
				var item = GiveItem(player, entry, route);
				if (item != null) { rewards.Add(item); continue; }
				if (entry.Type == "lottery" || entry.Type == "period_item")
				{
					rewards.AddRange(GiveShopEntry(player, entry));
					continue;
				}
				if (!_tables.Currencies.Contains(entry.Type))
					throw new InvalidOperationException("the server stand-in gives no " + entry.Type + " (" + entry.Name + ")");

				player.Currencies[entry.Type] = player.GetCurrency(entry.Type) + entry.Amount;
				var accrued = "accrue_" + entry.Type;
				if (_tables.AchievementTypes.Contains(accrued)) Count(player, accrued, entry.Amount);
				rewards.Add(new JsonObject { ["type"] = entry.Type, ["amount"] = entry.Amount, ["total"] = player.GetCurrency(entry.Type) });
			}
			return rewards;
		}

		#region Helpers

		/// <summary>Takes the amount from the player's balance of the currency; refuses with the error code the client
		/// handles for that currency when the balance is short.</summary>
		static void Charge(PlayerState player, string currency, double amount)
		{
			if (amount < 0) throw new ApiError(InvalidRequest, "a negative cost");
			if (player.GetCurrency(currency) < amount) throw new ApiError(NotEnoughCode(currency), "not enough " + currency);
			player.Currencies[currency] = player.GetCurrency(currency) - amount;
		}

		/// <summary>Adds the tickets of the currency that came back since the clock's time, one each interval (seconds) up
		/// to max, as the client's EventManager.CalculateTicket counts them; gives the clock's time, moved on by the whole
		/// intervals counted.</summary>
		static DateTime RefillTickets(PlayerState player, string currency, int max, DateTime updated, double interval)
		{
			var tickets = player.GetCurrency(currency);
			if (tickets >= max) return updated;
			var back = (int)Math.Floor((Players.Now() - updated).TotalSeconds / interval);
			if (back <= 0) return updated;
			player.Currencies[currency] = Math.Min(max, tickets + back);
			return updated.AddSeconds(back * interval);
		}

		/// <summary>Adds to the player's achievement counter of the type.</summary>
		static void Count(PlayerState player, string type, double amount = 1)
		{
			double value;
			player.AchievementCounters.TryGetValue(type, out value);
			player.AchievementCounters[type] = value + amount;
		}

		static int NotEnoughCode(string currency)
		{
			switch (currency)
			{
				case "gem": return NotEnoughGem;
				case "ancient_coin": return NotEnoughAncientCoin;
				case "rune_stone": return NotEnoughRune;
				case "honor_coin": return NotEnoughHonorCoin;
				case "dungeon_ticket":
				case "league_ticket": return NotEnoughTicket;
			}
			return NotMeetingTheRequirements;
		}

		/// <summary>The balances of the currencies a reply's "currency" object carries.</summary>
		JsonObject CurrencyJson(PlayerState player)
		{
			var currency = new JsonObject();
			foreach (var type in ReplyCurrencies) currency[type] = player.GetCurrency(type);
			return currency;
		}

		/// <summary>The path segment that the route's n-th {} stands for, as a number.</summary>
		static int ArgInt(Server.Request request, int n)
		{
			int value;
			if (n >= request.Args.Count || !int.TryParse(request.Args[n], out value)) throw new ApiError(InvalidRequest, "no number in the path");
			return value;
		}

		static int Purchases(PlayerState player, int shopItemId)
		{
			int count;
			return player.ShopPurchases.TryGetValue(shopItemId, out count) ? count : 0;
		}

		/// <summary>The day of the special shop's list: local days that start at SpecialShopRefreshHour.</summary>
		static string ShopDay()
		{
			return DateTime.Now.AddHours(-SpecialShopRefreshHour).ToString("yyyy-MM-dd");
		}

		/// <summary>Up to count of the ids, drawn at random without repeats.</summary>
		List<int> Draw(List<int> ids, int count)
		{
			return ids.OrderBy(_ => _random.Next()).Take(count).ToList();
		}

		/// <summary>A time as the client reads the server's times (ServerTime.ConvertLocalTime): UTC.</summary>
		static string Time(DateTime utc)
		{
			return utc.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}

		static JsonObject Body(Server.Request request)
		{
			JsonObject body;
			try
			{
				body = JsonNode.Parse(request.Body) as JsonObject;
			}
			catch (JsonException)
			{
				body = null;
			}
			if (body == null) throw new ApiError(InvalidRequest, "the body is not a JSON object");
			return body;
		}

		static string GetString(JsonObject body, string key)
		{
			var value = body[key] as JsonValue;
			string text;
			if (value == null || !value.TryGetValue(out text) || text.Length == 0) throw new ApiError(InvalidRequest, "no " + key);
			return text;
		}

		static double GetNumber(JsonObject body, string key)
		{
			var value = body[key] as JsonValue;
			double number;
			if (value == null || !value.TryGetValue(out number)) throw new ApiError(InvalidRequest, key + " is not a number");
			return number;
		}

		static List<T> GetList<T>(JsonObject body, string key, Func<JsonNode, T> read)
		{
			var array = body[key] as JsonArray;
			if (array == null) throw new ApiError(InvalidRequest, key + " is not a list");
			try
			{
				return array.Select(read).ToList();
			}
			catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is NullReferenceException)
			{
				throw new ApiError(InvalidRequest, key + " holds a value of the wrong kind");
			}
		}

		static List<int> GetIntList(JsonObject body, string key)
		{
			return GetList(body, key, n => (int)n.GetValue<double>());
		}

		static int QueryInt(Server.Request request, string key)
		{
			string text;
			int value;
			if (!request.Query.TryGetValue(key, out text) || !int.TryParse(text, out value)) throw new ApiError(InvalidRequest, "no " + key);
			return value;
		}

		#endregion
	}
}
