using System;
using System.Linq;
using GameServer;
using Ignite.DataBind.Data;
using Ignite.DataBind.Dialog;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The guild: its list, founding, applying, main window, members, artifacts and chat, from the top
	/// navigation's guild button. Other players are players of other devices the server holds.</summary>
	public class GuildTests
	{
		const string GuildButton = "Main/Canvas/TopNavigation/GuildButton";
		const string List = "Main/Canvas/DialogGuildList";
		const string Row = List + "/Guilds/GuildsRow(Clone)";

		static PlayerData Data
		{
			get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
		}

		static T ContextAt<T>(string path) where T : class
		{
			var go = GameObject.Find(path);
			return go == null ? null : ContextHolder.Of(go).Context as T;
		}

		static void Tap(string path)
		{
			Assert.True(Player.Program.Tap(path), path);
		}

		/// <summary>Taps and lets the frames run until the condition holds (the server answered).</summary>
		static void TapUntil(string path, Func<bool> condition)
		{
			Tap(path);
			Assert.True(Boot.Until(condition, 30), path);
		}

		/// <summary>The open dialogs' types, the most recent first.</summary>
		static bool Open(DialogType type)
		{
			var current = Singleton.Normal<DialogManager>.Instance.CurrentDialog;
			return current != null && current.DialogType == type;
		}

		/// <summary>The player of the device (in the order they signed up) as the server keeps it.</summary>
		static PlayerState Stored(Server server, int index)
		{
			return server.Players.All[index];
		}

		/// <summary>The player founds a guild in the server's stored state, as a guild/create would leave it.</summary>
		static GuildState Found(PlayerState master, string name, int joinCondition = 0)
		{
			master.FoundedGuild = new GuildState
			{
				Id = 100000 + (int)master.Id,
				Name = name,
				Mark = "1,101,#FFFFFF,#404040",
				JoinCondition = joinCondition,
				Members = { new GuildMemberState { UserId = master.Id, Position = 0, LeadHeroId = master.Heroes[0].Id, JoininDate = DateTime.UtcNow } },
			};
			master.IsGuildMember = true;
			return master.FoundedGuild;
		}

		[Fact]
		public void TheGuildListShowsTheGuildsToJoinRanksThemAndFindsThemByName()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				var guild = Found(Stored(server, 0), "Dragons");
				Boot.Game();

				TapUntil(GuildButton, () => Open(DialogType.GuildList));
				var list = ContextAt<DialogGuildListContext>(List);
				// the guild, then the refresh row
				Assert.Equal(2, list.Guilds.Count);
				var row = ContextAt<GuildContext>(Row);
				Assert.Equal("Dragons", row.Name);
				Assert.Equal("Apply", row.ButtonText);
				Assert.True(row.ButtonInteractable);

				// a join condition above the player's best stage disables the guild
				guild.JoinCondition = 50;
				TapUntil(List + "/AvailableSortButtonCallback", () => ContextAt<GuildContext>(Row) != null && !ContextAt<GuildContext>(Row).ButtonInteractable);
				Assert.Equal(GuildContext.GuildState.NotAvailiableSignup, ContextAt<GuildContext>(Row).State);

				TapUntil(List + "/RankingSortButtonCallback", () => list.Guilds.Count == 2 && list.Guilds[1].RefreshText == "1~10");
				Assert.Equal("Dragons", list.Guilds[0].Name);
				TapUntil(List + "/SignUpSortButtonCallback", () => list.IsEmpty);

				Assert.True(Player.Program.Type(List + "/SearchField", "drag"));
				TapUntil(List + "/SearchButtonCallback", () => list.Guilds.Count == 1);
				Assert.Equal("Dragons", list.Guilds[0].Name);
				Assert.True(Player.Program.Type(List + "/SearchField", "nobody"));
				TapUntil(List + "/SearchButtonCallback", () => list.IsEmpty);
			}
		}
	}
}
