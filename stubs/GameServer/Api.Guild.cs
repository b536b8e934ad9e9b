// Stand-in for the game's server: the guild calls (APIHelper GuildInit through UpgradeGuildArtifact). The guilds are
// kept in the stored state, each on the player who founded it (PlayerState.FoundedGuild), with its members, join
// requests, artifacts and chat; a player's guild is the one that lists the player as a member.
//
//   GET  guild/init                                              -> result{guild, guild_members[], guild_artifact[]}   the day's attendance
//   GET  guild/list[?joinin=true|?ranking_page=N|?search=TEXT]   -> result{guilds[]}
//   GET  guild/name-check?guild_name=<base64>                    -> (nothing)      refused when taken or forbidden
//   POST guild/create  {name, mark, join_condition, join_approve, lead_hero_id} -> result{...}, currency{}   costs guild_create_cost gems;
//                                                                                                 the founder's attendance of the day
//   POST guild/modify  {notice_text, intro_text, mark, join_condition, join_approve}   the master
//   POST guild/join/update {guild_id, join: in|out, lead_hero_id}                    apply, withdraw
//   POST guild/join/approve {join: approve|reject, joinin_user_id}                   the master or submaster
//   GET  guild/joinin/list                                       -> result{joinin_members[]}
//   POST guild/member/update {member_id, kick_out | position | lead_hero_id}
//   POST guild/signout
//   GET  guild/attend/get_reward                                 -> result{rewards[]}, currency{}
//   POST guild/artifact/upgrade {id}                             -> guild_point     paid from the guild's points
//   GET  guild/chatting/update?last_chat_date=  / POST {last_chat_date, chat_content} -> result{last_chat_date, chatting_list[]}
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class GuildMemberState
	{
		public long UserId { get; set; }
		/// <summary>GuildPositionData.PositionType: MASTER 0, SUBMASTER 1, GENERAL 2.</summary>
		public int Position { get; set; }
		/// <summary>The member's hero (HeroState.Id) shown as lead hero.</summary>
		public int LeadHeroId { get; set; }
		public double AccrueGuildPoint { get; set; }
		public DateTime JoininDate { get; set; }
		public DateTime? LastAttendDate { get; set; }
		public bool IsGetAttendReward { get; set; }
	}

	public sealed class GuildChatState
	{
		public long MemberId { get; set; }
		public DateTime Date { get; set; }
		public string Content { get; set; }
	}

	public sealed class GuildState
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Mark { get; set; }
		public int JoinCondition { get; set; }
		public bool JoinApprove { get; set; }
		public double Exp { get; set; }
		public double GuildPoint { get; set; }
		public double AccrueGuildPoint { get; set; }
		public string IntroText { get; set; } = "";
		public string NoticeText { get; set; } = "";
		public List<GuildMemberState> Members { get; set; } = new List<GuildMemberState>();
		/// <summary>The players who applied to join, with the lead hero each named.</summary>
		public List<GuildMemberState> Joinins { get; set; } = new List<GuildMemberState>();
		/// <summary>Guild artifact id -> level.</summary>
		public Dictionary<int, int> Artifacts { get; set; } = new Dictionary<int, int>();
		public List<GuildChatState> Chats { get; set; } = new List<GuildChatState>();
	}

	public sealed partial class PlayerState
	{
		/// <summary>The guild the player founded, kept here while it has members.</summary>
		public GuildState FoundedGuild { get; set; }
	}

	public sealed partial class Api
	{
		const int Master = 0, SubMaster = 1, General = 2;
		public const int AlreadyAcquired = 4;
		public const int AlreadyRewardTaken = 37;
		public const int AlreadyExistsName = 38;
		public const int IsForbiddenWord = 40;
		// the chat lines a reply carries at most (the client keeps the last 50)
		const int ChatListSize = 50;
		const string GuildAttendReward = "reward_guild_attend";

		partial void AddGuildHandlers()
		{
			_handlers.Add("GET guild/init", GuildInit);
			_handlers.Add("GET guild/list", GuildList);
			_handlers.Add("GET guild/name-check", GuildNameCheck);
			_handlers.Add("POST guild/create", GuildCreate);
			_handlers.Add("POST guild/modify", GuildModify);
			_handlers.Add("POST guild/join/update", GuildJoinUpdate);
			_handlers.Add("POST guild/join/approve", GuildJoinApprove);
			_handlers.Add("GET guild/joinin/list", GuildJoininList);
			_handlers.Add("POST guild/member/update", GuildMemberUpdate);
			_handlers.Add("POST guild/signout", GuildSignOut);
			_handlers.Add("GET guild/attend/get_reward", GuildAttendGetReward);
			_handlers.Add("POST guild/artifact/upgrade", GuildArtifactUpgrade);
			_handlers.Add("GET guild/chatting/update", GuildChatList);
			_handlers.Add("POST guild/chatting/update", GuildChatSend);
		}

		IEnumerable<GuildState> Guilds
		{
			get { return _players.All.Select(p => p.FoundedGuild).Where(g => g != null); }
		}

		GuildState GuildOf(PlayerState player)
		{
			return Guilds.FirstOrDefault(g => g.Members.Any(m => m.UserId == player.Id));
		}

		/// <summary>The player's guild and the player's membership; refuses a player without a guild.</summary>
		GuildState MyGuild(PlayerState player, out GuildMemberState me)
		{
			var guild = GuildOf(player);
			if (guild == null) throw new ApiError(InvalidUserState, "the player is in no guild");
			me = guild.Members.First(m => m.UserId == player.Id);
			return guild;
		}

		/// <summary>The guild's rank by the points it gathered (1 is the first).</summary>
		List<GuildState> Ranked()
		{
			return Guilds.OrderByDescending(g => g.AccrueGuildPoint).ThenBy(g => g.Id).ToList();
		}

		int GuildLevel(GuildState guild)
		{
			return _tables.GuildLevelExps.Where(l => l.Value <= guild.Exp).Select(l => l.Key).DefaultIfEmpty(1).Max();
		}

		JsonObject GuildJson(GuildState guild)
		{
			var master = guild.Members.First(m => m.Position == Master);
			return new JsonObject
			{
				["id"] = guild.Id,
				["master_id"] = master.UserId,
				["master_nickname"] = Nickname(master.UserId),
				["name"] = guild.Name,
				["level"] = GuildLevel(guild),
				["join_condition"] = guild.JoinCondition,
				["join_approve"] = guild.JoinApprove,
				["exp"] = guild.Exp,
				["guild_point"] = guild.GuildPoint,
				["accrue_guild_point"] = guild.AccrueGuildPoint,
				["intro_text"] = guild.IntroText,
				["notice_text"] = guild.NoticeText,
				["member_count"] = guild.Members.Count,
				["ranking"] = Ranked().IndexOf(guild) + 1,
				["mark"] = guild.Mark,
				["joinin_ids"] = new JsonArray(guild.Joinins.Select(j => (JsonNode)j.UserId).ToArray()),
			};
		}

		string Nickname(long userId)
		{
			var player = _players.All.FirstOrDefault(p => p.Id == userId);
			return player == null || player.Nickname == null ? "" : player.Nickname;
		}

		/// <summary>A member or applicant as GuildMemberDataBase reads it; a member with its place in the guild too.</summary>
		JsonObject MemberJson(GuildMemberState member, bool signedUp)
		{
			var player = _players.All.First(p => p.Id == member.UserId);
			var hero = player.Heroes.FirstOrDefault(h => h.Id == member.LeadHeroId);
			var json = new JsonObject
			{
				["user_id"] = member.UserId,
				["nickname"] = Nickname(member.UserId),
				["accrue_rune_stone"] = AccruedRuneStone(player),
				["lead_hero"] = new JsonObject
				{
					["hero_metadata_id"] = hero == null ? 0 : hero.MetadataId,
					["enchant_level"] = hero == null ? 0 : hero.EnchantLevel,
				},
			};
			if (!signedUp) return json;
			json["position"] = member.Position;
			json["accrue_guild_point"] = member.AccrueGuildPoint;
			json["joinin_date"] = Time(member.JoininDate);
			json["last_attend_date"] = member.LastAttendDate.HasValue ? Time(member.LastAttendDate.Value) : null;
			json["is_get_attend_reward"] = member.IsGetAttendReward;
			return json;
		}

		/// <summary>The guild as guild/init answers it: the guild, its members and its artifacts; {} without a guild.</summary>
		JsonObject GuildResult(GuildState guild)
		{
			if (guild == null) return new JsonObject();
			return new JsonObject
			{
				["guild"] = GuildJson(guild),
				["guild_members"] = new JsonArray(guild.Members.Select(m => (JsonNode)MemberJson(m, true)).ToArray()),
				["guild_artifact"] = new JsonArray(guild.Artifacts.Select(a => (JsonNode)new JsonObject { ["metadata_id"] = a.Key, ["level"] = a.Value }).ToArray()),
			};
		}

		/// <summary>The last time the day's attendance was renewed (guild_attend_renewal_time, local).</summary>
		DateTime AttendRenewedTime()
		{
			var now = DateTime.Now;
			var renewal = now.Date + TimeSpan.Parse(_tables.Constant("guild_attend_renewal_time"), System.Globalization.CultureInfo.InvariantCulture);
			return (now < renewal ? renewal.AddDays(-1) : renewal).ToUniversalTime();
		}

		/// <summary>GET guild/init: the player's guild. The first call of a day is the player's attendance (GuildAttend).</summary>
		JsonObject GuildInit(PlayerState player, Server.Request request)
		{
			var guild = GuildOf(player);
			if (guild != null) GuildAttend(guild, guild.Members.First(m => m.UserId == player.Id));
			return new JsonObject { ["result"] = GuildResult(guild) };
		}

		/// <summary>The member's attendance, the first of the day: the guild gains guild_attend_point points and
		/// guild_attend_exp exp, and the member's attendance reward waits.</summary>
		void GuildAttend(GuildState guild, GuildMemberState me)
		{
			if (me.LastAttendDate.HasValue && me.LastAttendDate.Value >= AttendRenewedTime()) return;
			me.LastAttendDate = Players.Now();
			me.IsGetAttendReward = true;
			var point = _tables.ConstantInt("guild_attend_point");
			me.AccrueGuildPoint += point;
			guild.GuildPoint += point;
			guild.AccrueGuildPoint += point;
			guild.Exp += _tables.ConstantInt("guild_attend_exp");
		}

		/// <summary>GET guild/list: the guilds open to the player (not full, not the player's), the ranking's page, the
		/// guilds the player applied to, or those whose name holds the searched text; guild_max_list_count a list.</summary>
		JsonObject GuildList(PlayerState player, Server.Request request)
		{
			var size = _tables.ConstantInt("guild_max_list_count");
			var ranked = Ranked();
			IEnumerable<GuildState> guilds;
			string search;
			if (request.Query.ContainsKey("joinin")) guilds = ranked.Where(g => g.Joinins.Any(j => j.UserId == player.Id));
			else if (request.Query.ContainsKey("ranking_page"))
			{
				var page = QueryInt(request, "ranking_page");
				if (page < 1) throw new ApiError(InvalidRequest, "no page " + page);
				guilds = ranked.Take(_tables.ConstantInt("guild_ranking_list_limit")).Skip((page - 1) * size);
			}
			else if (request.Query.TryGetValue("search", out search))
			{
				if (string.IsNullOrWhiteSpace(search)) throw new ApiError(InvalidRequest, "no search");
				guilds = ranked.Where(g => g.Name.IndexOf(search.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
			}
			else
			{
				var mine = GuildOf(player);
				guilds = ranked.Where(g => g != mine && g.Members.Count < _tables.ConstantInt("guild_member_max_amount"));
			}
			return new JsonObject { ["result"] = new JsonObject { ["guilds"] = new JsonArray(guilds.Take(size).Select(g => (JsonNode)GuildJson(g)).ToArray()) } };
		}

		/// <summary>Refuses an empty name, a forbidden one or one another guild has.</summary>
		void CheckName(string name, GuildState renamed = null)
		{
			if (string.IsNullOrWhiteSpace(name)) throw new ApiError(InvalidRequest, "no guild name");
			if (_tables.ForbiddenWords.Any(w => name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)) throw new ApiError(IsForbiddenWord, "the name holds a forbidden word");
			if (Guilds.Any(g => g != renamed && string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase))) throw new ApiError(AlreadyExistsName, "a guild has this name");
		}

		/// <summary>GET guild/name-check?guild_name=BASE64: whether the name may be taken.</summary>
		JsonObject GuildNameCheck(PlayerState player, Server.Request request)
		{
			string encoded;
			request.Query.TryGetValue("guild_name", out encoded);
			string name;
			try
			{
				// the query's decoding made the base64's '+' a space
				name = Encoding.UTF8.GetString(Convert.FromBase64String((encoded ?? "").Replace(' ', '+')));
			}
			catch (FormatException)
			{
				throw new ApiError(InvalidRequest, "guild_name is not base64");
			}
			CheckName(name);
			return new JsonObject();
		}

		/// <summary>The player's hero of the id (HeroState.Id), or a refusal.</summary>
		static int OwnHero(PlayerState player, JsonObject body)
		{
			var id = (int)GetNumber(body, "lead_hero_id");
			if (!player.Heroes.Any(h => h.Id == id && h.IsHired)) throw new ApiError(InvalidRequest, "lead_hero_id is not a hero the player hired");
			return id;
		}

		static bool GetBool(JsonObject body, string key)
		{
			var value = body[key] as JsonValue;
			bool flag;
			if (value == null || !value.TryGetValue(out flag)) throw new ApiError(InvalidRequest, key + " is not true or false");
			return flag;
		}

		/// <summary>Reads a mark "icon,background,#rrggbb,#rrggbb" (GuildData.RefreshMark).</summary>
		static string GetMark(JsonObject body)
		{
			var mark = GetString(body, "mark");
			var parts = mark.Split(',');
			int id;
			if (parts.Length != 4 || !int.TryParse(parts[0], out id) || !int.TryParse(parts[1], out id)) throw new ApiError(InvalidRequest, "mark is not icon,background,colour,colour");
			return mark;
		}

		/// <summary>POST guild/create: the player founds a guild and is its master; costs guild_create_cost gems.</summary>
		JsonObject GuildCreate(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			if (GuildOf(player) != null) throw new ApiError(InvalidUserState, "the player is in a guild");
			if (player.FoundedGuild != null) throw new ApiError(NotMeetingTheRequirements, "the player's founded guild still stands");
			var name = GetString(body, "name").Trim();
			CheckName(name);
			var mark = GetMark(body);
			var leadHero = OwnHero(player, body);
			Charge(player, "gem", _tables.ConstantInt("guild_create_cost"));

			foreach (var other in Guilds) other.Joinins.RemoveAll(j => j.UserId == player.Id);
			player.FoundedGuild = new GuildState
			{
				Id = _players.NextId(),
				Name = name,
				Mark = mark,
				JoinCondition = Math.Max(0, (int)GetNumber(body, "join_condition")),
				JoinApprove = GetBool(body, "join_approve"),
				Members = { new GuildMemberState { UserId = player.Id, Position = Master, LeadHeroId = leadHero, JoininDate = Players.Now() } },
			};
			player.IsGuildMember = true;
			// the founding day is the founder's first attendance
			GuildAttend(player.FoundedGuild, player.FoundedGuild.Members[0]);
			return new JsonObject { ["result"] = GuildResult(player.FoundedGuild), ["currency"] = CurrencyJson(player) };
		}

		/// <summary>POST guild/modify: the master changes the notice, introduction, mark and joining rules.</summary>
		JsonObject GuildModify(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			GuildMemberState me;
			var guild = MyGuild(player, out me);
			if (me.Position != Master) throw new ApiError(NotMeetingTheRequirements, "only the master modifies the guild");
			var mark = GetMark(body);
			guild.NoticeText = body["notice_text"] == null ? "" : body["notice_text"].GetValue<string>();
			guild.IntroText = body["intro_text"] == null ? "" : body["intro_text"].GetValue<string>();
			guild.Mark = mark;
			guild.JoinCondition = Math.Max(0, (int)GetNumber(body, "join_condition"));
			guild.JoinApprove = GetBool(body, "join_approve");
			return new JsonObject();
		}

		GuildState GuildById(int id)
		{
			var guild = Guilds.FirstOrDefault(g => g.Id == id);
			if (guild == null) throw new ApiError(InvalidRequest, "no guild " + id);
			return guild;
		}

		/// <summary>POST guild/join/update: "in" applies to the guild (the player's best stage must reach its join
		/// condition), "out" withdraws the application.</summary>
		JsonObject GuildJoinUpdate(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			var guild = GuildById((int)GetNumber(body, "guild_id"));
			var join = GetString(body, "join");
			if (join == "in")
			{
				if (GuildOf(player) != null) throw new ApiError(InvalidUserState, "the player is in a guild");
				if (guild.Joinins.Any(j => j.UserId == player.Id)) throw new ApiError(AlreadyAcquired, "the player applied already");
				if (player.HighestStage < guild.JoinCondition) throw new ApiError(NotMeetingTheRequirements, "the player's stage is below the guild's join condition");
				guild.Joinins.Add(new GuildMemberState { UserId = player.Id, LeadHeroId = OwnHero(player, body), JoininDate = Players.Now() });
			}
			else if (join == "out")
			{
				if (guild.Joinins.RemoveAll(j => j.UserId == player.Id) == 0) throw new ApiError(InvalidRequest, "the player hasn't applied");
			}
			else throw new ApiError(InvalidRequest, "join is neither in nor out");
			return new JsonObject();
		}

		/// <summary>GET guild/joinin/list: the players who applied to the player's guild.</summary>
		JsonObject GuildJoininList(PlayerState player, Server.Request request)
		{
			GuildMemberState me;
			var guild = MyGuild(player, out me);
			return new JsonObject { ["result"] = new JsonObject { ["joinin_members"] = new JsonArray(guild.Joinins.Select(j => (JsonNode)MemberJson(j, false)).ToArray()) } };
		}

		/// <summary>POST guild/join/approve: the master or submaster takes the applicant in as a general member (while the
		/// guild has room: guild_member_max_amount) or turns the application down.</summary>
		JsonObject GuildJoinApprove(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			GuildMemberState me;
			var guild = MyGuild(player, out me);
			if (me.Position == General) throw new ApiError(NotMeetingTheRequirements, "a general member doesn't approve");
			var userId = (long)GetNumber(body, "joinin_user_id");
			var joinin = guild.Joinins.FirstOrDefault(j => j.UserId == userId);
			if (joinin == null) throw new ApiError(InvalidRequest, "no application of " + userId);
			var join = GetString(body, "join");
			if (join == "approve")
			{
				if (guild.Members.Count >= _tables.ConstantInt("guild_member_max_amount")) throw new ApiError(AlreadyMaxSlot, "the guild is full");
				var applicant = _players.All.First(p => p.Id == userId);
				if (GuildOf(applicant) != null)
				{
					guild.Joinins.Remove(joinin);
					throw new ApiError(InvalidUserState, "the applicant joined another guild");
				}
				foreach (var other in Guilds) other.Joinins.RemoveAll(j => j.UserId == userId);
				joinin.Position = General;
				joinin.JoininDate = Players.Now();
				guild.Members.Add(joinin);
				applicant.IsGuildMember = true;
			}
			else if (join == "reject") guild.Joinins.Remove(joinin);
			else throw new ApiError(InvalidRequest, "join is neither approve nor reject");
			return new JsonObject();
		}

		/// <summary>
		/// POST guild/member/update: kick_out (the master any member, the submaster a general one; not oneself), position
		/// (the master: handing over MASTER makes the master general; the guild has one submaster, the former one becomes
		/// general) or lead_hero_id (a member's own lead hero).
		/// </summary>
		JsonObject GuildMemberUpdate(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			GuildMemberState me;
			var guild = MyGuild(player, out me);
			var memberId = (long)GetNumber(body, "member_id");
			var member = guild.Members.FirstOrDefault(m => m.UserId == memberId);
			if (member == null) throw new ApiError(InvalidRequest, memberId + " is not a member");

			if (body.ContainsKey("kick_out"))
			{
				if (member == me || me.Position == General || (me.Position == SubMaster && member.Position != General))
					throw new ApiError(NotMeetingTheRequirements, "the player may not put this member out");
				guild.Members.Remove(member);
				_players.All.First(p => p.Id == memberId).IsGuildMember = false;
			}
			else if (body.ContainsKey("position"))
			{
				var position = (int)GetNumber(body, "position");
				if (me.Position != Master || member == me) throw new ApiError(NotMeetingTheRequirements, "only the master gives another member a position");
				if (position < Master || position > General) throw new ApiError(InvalidRequest, "no position " + position);
				if (position != General)
					foreach (var other in guild.Members.Where(m => m != member && m.Position == position)) other.Position = General;
				member.Position = position;
			}
			else if (body.ContainsKey("lead_hero_id"))
			{
				if (member != me) throw new ApiError(NotMeetingTheRequirements, "a member sets only its own lead hero");
				me.LeadHeroId = OwnHero(player, body);
			}
			else throw new ApiError(InvalidRequest, "nothing to update");
			return new JsonObject();
		}

		/// <summary>POST guild/signout: the player leaves the guild. A leaving master hands the guild to the submaster,
		/// else to the longest member; a guild left empty is gone.</summary>
		JsonObject GuildSignOut(PlayerState player, Server.Request request)
		{
			GuildMemberState me;
			var guild = MyGuild(player, out me);
			guild.Members.Remove(me);
			player.IsGuildMember = false;
			if (guild.Members.Count == 0)
			{
				_players.All.First(p => p.FoundedGuild == guild).FoundedGuild = null;
			}
			else if (me.Position == Master)
			{
				guild.Members.OrderBy(m => m.Position).ThenBy(m => m.JoininDate).First().Position = Master;
			}
			return new JsonObject();
		}

		/// <summary>GET guild/attend/get_reward: the day's attendance reward (reward.csv reward_guild_attend), once.</summary>
		JsonObject GuildAttendGetReward(PlayerState player, Server.Request request)
		{
			GuildMemberState me;
			MyGuild(player, out me);
			if (!me.IsGetAttendReward) throw new ApiError(AlreadyRewardTaken, "no attendance reward waits");
			me.IsGetAttendReward = false;
			return new JsonObject
			{
				["result"] = new JsonObject { ["rewards"] = new JsonArray(Give(player, GuildAttendReward).ToArray()) },
				["currency"] = CurrencyJson(player),
			};
		}

		/// <summary>POST guild/artifact/upgrade {id}: the master raises the guild artifact a level (opening it at 1) once the
		/// guild's level reaches its open level; the cost (guild_artifact.csv) comes from the guild's points.</summary>
		JsonObject GuildArtifactUpgrade(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			GuildMemberState me;
			var guild = MyGuild(player, out me);
			if (me.Position != Master) throw new ApiError(NotMeetingTheRequirements, "only the master upgrades the guild's artifacts");
			var id = (int)GetNumber(body, "id");
			Tables.GuildArtifact artifact;
			if (!_tables.GuildArtifacts.TryGetValue(id, out artifact)) throw new ApiError(InvalidRequest, "no guild artifact " + id);
			if (artifact.OpenLevel < 0 || GuildLevel(guild) < artifact.OpenLevel) throw new ApiError(NotMeetingTheRequirements, "the guild's level doesn't open the artifact");
			int level;
			guild.Artifacts.TryGetValue(id, out level);
			if (level >= artifact.MaxLevel) throw new ApiError(ArtifactAlreadyMaxLevel, "the artifact is at its top level");
			var cost = artifact.GetCost(level + 1);
			if (guild.GuildPoint < cost) throw new ApiError(NotMeetingTheRequirements, "not enough guild points");
			guild.GuildPoint -= cost;
			guild.Artifacts[id] = level + 1;
			return new JsonObject { ["guild_point"] = guild.GuildPoint };
		}

		/// <summary>The chat lines after the date the client had (all of the last ChatListSize when none), and the date of
		/// the last line.</summary>
		JsonObject ChatResult(GuildState guild, string lastChatDate)
		{
			DateTime after;
			var lines = guild.Chats.AsEnumerable();
			if (!string.IsNullOrEmpty(lastChatDate))
			{
				if (!DateTime.TryParse(lastChatDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out after))
					throw new ApiError(InvalidRequest, "last_chat_date is not a time");
				// the times the client has are to the second
				var since = Time(after);
				lines = lines.Where(c => string.CompareOrdinal(Time(c.Date), since) > 0);
			}
			var list = lines.Skip(Math.Max(0, lines.Count() - ChatListSize)).ToList();
			return new JsonObject
			{
				["result"] = new JsonObject
				{
					["last_chat_date"] = guild.Chats.Count == 0 ? (lastChatDate ?? "") : Time(guild.Chats.Last().Date),
					["chatting_list"] = new JsonArray(list.Select(c => (JsonNode)new JsonObject
					{
						["member_id"] = c.MemberId, ["date"] = Time(c.Date), ["content"] = c.Content,
					}).ToArray()),
				},
			};
		}

		/// <summary>GET guild/chatting/update?last_chat_date=: the guild's chat lines since the date.</summary>
		JsonObject GuildChatList(PlayerState player, Server.Request request)
		{
			GuildMemberState me;
			var guild = MyGuild(player, out me);
			string last;
			request.Query.TryGetValue("last_chat_date", out last);
			return ChatResult(guild, last);
		}

		/// <summary>POST guild/chatting/update {last_chat_date, chat_content}: a line of the player, then the lines since the date.</summary>
		JsonObject GuildChatSend(PlayerState player, Server.Request request)
		{
			var body = Body(request);
			GuildMemberState me;
			var guild = MyGuild(player, out me);
			guild.Chats.Add(new GuildChatState { MemberId = player.Id, Date = Players.Now(), Content = GetString(body, "chat_content") });
			var last = body["last_chat_date"] as JsonValue;
			string lastDate;
			return ChatResult(guild, last != null && last.TryGetValue(out lastDate) ? lastDate : null);
		}
	}
}
