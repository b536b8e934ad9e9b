using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using Ignite.DataBind.Data;

namespace Ignite.DataBind
{
	/// <summary>
	/// The guild's server calls (APIHelper guild/...) and what their replies change in the player's guild: PlayerData.UpdateGuild and
	/// the mutators of GuildData, GuildSignupMemberData and GuildArtifactData, then the guild's notifications.
	///
	/// Every reply is GameHTTPHandler's whole object {"success": true, ...}. The keys read here:
	///   guild/init, guild/create   "result": {"guild": {...}, "guild_members": [...], "guild_artifact": [{"metadata_id", "level"}]}
	///                              (PlayerData.UpdateGuild; a "result" without "guild" means the player has no guild).
	///                              guild/create also "currency" (the gem left after the creation cost).
	///   guild/list                 "result": {"guilds": [guild, ...]} (DeSerializeGuildCollection).
	///   guild/attend/get_reward    "result": a reward, "currency" optional (MainGameManager.ApplyRewardReply).
	///   guild/artifact/upgrade     "guild_point": the guild's points after the upgrade (without it the cost is taken here).
	///   the others                 nothing beyond "success".
	/// A failure goes to the caller's fail callback where it has one (GameHTTPHandler already showed its error).
	/// </summary>
	public static class GuildService
	{
		private const string ResultKey = "result";
		private const string GuildListKey = "guilds";
		private const string CurrencyKey = "currency";
		private const string GuildPointKey = "guild_point";

		private const string AttendRewardReasonKey = "guild_attend_reward";
		private const string NameAvailableKey = "guild_name_available";

		private static PlayerData PlayerData
		{
			get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
		}

		/// <summary>Loads the player's guild (members and artifacts too) into PlayerData, then calls onSuccess.</summary>
		public static void Init(Action onSuccess)
		{
			APIHelper.GuildInit((json) =>
			{
				PlayerData.UpdateGuild(json.GetObject(ResultKey));

				if (onSuccess != null)
					onSuccess();
			}, null);
		}

		/// <summary>The rows of a guild list reply's "result": one GuildContext per guild, in the server's order.</summary>
		public static List<GuildContext> DeSerializeGuildCollection(JSONObject result)
		{
			List<GuildContext> guilds = new List<GuildContext>();
			if (result == null)
				return guilds;

			JSONArray guildList = result.GetArray(GuildListKey);
			if (guildList == null)
				return guilds;

			foreach (JSONValue guild in guildList)
			{
				guilds.Add(new GuildContext(new GuildData(guild.Obj)));
			}

			return guilds;
		}

		/// <summary>
		/// Creates a guild led by the player (the server takes guild_create_cost gems); the new guild becomes the player's.
		/// mark is "iconId,backgroundId,#iconColor,#shadowColor".
		/// </summary>
		public static void CreateGuild(string name, string mark, int joinCondition, bool joinApprove, int leadHeroId, Action onSuccess)
		{
			JSONObject body = new JSONObject();
			body.Add("name", name);
			body.Add("mark", mark);
			body.Add("join_condition", (double)joinCondition);
			body.Add("join_approve", joinApprove);
			body.Add("lead_hero_id", (double)leadHeroId);

			APIHelper.CreateGuild(body, (json) =>
			{
				if (json.ContainsKey(CurrencyKey))
					PlayerData.SetCurrencyLegacyWay(json.GetObject(CurrencyKey));

				PlayerData.UpdateGuild(json.GetObject(ResultKey));

				if (onSuccess != null)
					onSuccess();
			}, null);
		}

		/// <summary>The master changes the guild's notice, introduction, mark and joining rules (notice and introduction in their JSON form).</summary>
		public static void ModifyGuild(string notice, string introduction, string mark, int joinCondition, bool joinApprove, Action onSuccess)
		{
			JSONObject body = new JSONObject();
			body.Add("notice_text", notice);
			body.Add("intro_text", introduction);
			body.Add("mark", mark);
			body.Add("join_condition", (double)joinCondition);
			body.Add("join_approve", joinApprove);

			APIHelper.ModifyGuild(body, (json) =>
			{
				PlayerData.GuildData.Modify(notice, introduction, mark, joinCondition, joinApprove);
				Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.UpdateGuild);

				if (onSuccess != null)
					onSuccess();
			}, null);
		}

		/// <summary>
		/// Asks the server whether the name is free: onAlert gets the text key to show and onSuccess is called when it is;
		/// onFail when it isn't (the server answers with its error, already shown).
		/// </summary>
		public static void CheckGuildName(string name, Action<string> onAlert, Action onSuccess, Action onFail)
		{
			APIHelper.CheckGuildName(name, (json) =>
			{
				if (onAlert != null)
					onAlert(NameAvailableKey);

				if (onSuccess != null)
					onSuccess();
			}, IgnoringReply(onFail));
		}

		/// <summary>Applies to join the guild, with the player's best hero as lead hero; the guild's master approves or rejects it.</summary>
		public static void JoininGuild(int guildId, Action onSuccess, Action onFail)
		{
			JoinGuild(guildId, true, onSuccess, onFail);
		}

		/// <summary>Withdraws the player's application to the guild.</summary>
		public static void JoinoutGuild(int guildId, Action onSuccess, Action onFail)
		{
			JoinGuild(guildId, false, onSuccess, onFail);
		}

		/// <summary>The player leaves the guild: the guild's windows close and the player has no guild any more.</summary>
		public static void SignoutGuild()
		{
			APIHelper.SignOutGuild((json) =>
			{
				Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildSignupMemberDetail);
				Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildMain);

				PlayerData.UpdateGuild(null);
			}, null);
		}

		/// <summary>The master (or submaster) puts the member out of the guild.</summary>
		public static void KickoutMember(int userId, Action onSuccess)
		{
			APIHelper.KickoutMember(userId, (json) =>
			{
				GuildSignupMemberData member = FindMember(userId);
				if (member != null)
					PlayerData.GuildData.RemoveMember(member);

				Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.UpdatedGuildMember);

				if (onSuccess != null)
					onSuccess();
			}, null);
		}

		/// <summary>Takes the applicant into the guild as a general member.</summary>
		public static void ApproveJoininMember(GuildJoininMemberData data, Action onSuccess, Action onFail)
		{
			APIHelper.ApproveGuildJoinin(data.UserId, (json) =>
			{
				PlayerData.GuildData.AddMember(GuildSignupMemberData.ConvertByJoininMemberData(data));
				Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.UpdatedGuildMember);

				if (onSuccess != null)
					onSuccess();
			}, IgnoringReply(onFail));
		}

		/// <summary>Turns the application down.</summary>
		public static void RejectJoininMember(int userId, Action onSuccess, Action onFail)
		{
			APIHelper.RejectGuildJoinin(userId, (json) =>
			{
				PlayerData.GuildData.JoininIds.Remove(userId);

				if (onSuccess != null)
					onSuccess();
			}, IgnoringReply(onFail));
		}

		/// <summary>
		/// The master gives the member a position. Handing over MASTER makes the player a general member; a guild has one submaster,
		/// so naming a new one makes the former one a general member. The caller tells the member list (UpdatedGuildMember).
		/// </summary>
		public static void ChangeGuildMemberPosition(int userId, CSVData.GuildPositionData.PositionType position, Action onSuccess)
		{
			JSONObject body = new JSONObject();
			body.Add("member_id", (double)userId);
			body.Add("position", (double)(int)position);

			APIHelper.UpdateGuildMember(body, (json) =>
			{
				GuildSignupMemberData member = FindMember(userId);
				if (member != null)
				{
					foreach (GuildSignupMemberData other in PlayerData.GuildSignupMemberDatas.Where((data) => data != member && data.Position == position).ToList())
					{
						other.ChangePosition(CSVData.GuildPositionData.PositionType.GENERAL);
					}

					member.ChangePosition(position);
					PlayerData.GuildData.UpdateMasterId();
				}

				if (onSuccess != null)
					onSuccess();
			}, null);
		}

		/// <summary>The member (the player) shows another of the player's heroes (HirableHeroData.Id) as lead hero. The caller tells the member list.</summary>
		public static void ChangeGuildMemberLeadHero(int userId, int heroId, Action onSuccess, Action onFail)
		{
			JSONObject body = new JSONObject();
			body.Add("member_id", (double)userId);
			body.Add("lead_hero_id", (double)heroId);

			APIHelper.UpdateGuildMember(body, (json) =>
			{
				GuildSignupMemberData member = FindMember(userId);
				if (member != null)
					member.ChangeLeadHero(heroId);

				if (onSuccess != null)
					onSuccess();
			}, IgnoringReply(onFail));
		}

		/// <summary>Takes the player's attendance reward of the day: applied to the player and shown in the reward dialog.</summary>
		public static void GetAttendReward(Action onSuccess)
		{
			APIHelper.GetGuildAttendReward((json) =>
			{
				PlayerData.MyGuildMemberData.GetAttendReward();
				Singleton.MonoBehaviour<MainGameManager>.Instance.ApplyRewardReply(json, AttendRewardReasonKey);

				if (onSuccess != null)
					onSuccess();
			}, null);
		}

		/// <summary>The master raises the guild artifact one level (opening it at level 1), paying cost guild points.</summary>
		public static void UpgradeGuildArtifact(int metaDataId, double cost, Action onSuccess, Action onFail)
		{
			APIHelper.UpgradeGuildArtifact(metaDataId, (json) =>
			{
				GuildArtifactData artifact = PlayerData.GetGuildArtifactDataById(metaDataId);
				if (artifact == null)
					PlayerData.GuildArtifactDatas[metaDataId] = new GuildArtifactData(metaDataId, 1);
				else
					artifact.Upgrade();

				GuildData guild = PlayerData.GuildData;
				double guildPoint = json.ContainsKey(GuildPointKey) ? json.GetNumber(GuildPointKey) : guild.GuildPoint - cost;
				guild.SetGuildPoint(guildPoint);
				Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.UpdateGuildPoint);

				if (onSuccess != null)
					onSuccess();
			}, IgnoringReply(onFail));
		}

		private static void JoinGuild(int guildId, bool join, Action onSuccess, Action onFail)
		{
			APIHelper.JoinGuild(guildId, join, IgnoringReply(onSuccess), IgnoringReply(onFail));
		}

		// a reply callback that only calls the action (when there is one)
		private static Action<JSONObject> IgnoringReply(Action action)
		{
			return (json) =>
			{
				if (action != null)
					action();
			};
		}

		private static GuildSignupMemberData FindMember(int userId)
		{
			if (PlayerData.GuildSignupMemberDatas == null)
				return null;

			return PlayerData.GuildSignupMemberDatas.FirstOrDefault((data) => data.UserId == userId);
		}
	}
}
