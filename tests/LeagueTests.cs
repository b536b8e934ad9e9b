using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The league tab: the nickname, the leagues, the duel lobby, the duel and its result, the rankings, the
	/// rewards, the history and the honor shop.</summary>
	public class LeagueTests
	{
		const string Tab = "Main/Canvas/LeagueTab";
		const string Input = "Main/Canvas/DialogInputField";

		static PlayerData Data
		{
			get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
		}

		static bool Open(DialogType type)
		{
			return Singleton.Normal<DialogManager>.Instance.IsActive(type);
		}

		/// <summary>Taps the league tab's button in the bottom navigation.</summary>
		static void EnterTab()
		{
			Assert.True(Player.Program.Tap("Main/Canvas/BottomNavigation/LeagueTabButton"));
			Boot.Frames(2);
		}

		/// <summary>Types the name into the nickname dialog and confirms it; waits for what follows.</summary>
		static void TypeNickname(string name)
		{
			Assert.True(Player.Program.Type(Input + "/InputText", name));
			Assert.True(Player.Program.Tap(Input + "/ConfirmButton"));
			Boot.Until(() => !Engine.NetworkBusy, 10);
			Boot.Frames(2);
		}

		/// <summary>Hires the hero of the table id for the stored player, wearing the first weapon and accessory.</summary>
		static void Hire(GameServer.Server server, GameServer.PlayerState player, int metadataId)
		{
			var hero = new GameServer.HeroState { Id = server.Players.NextId(), MetadataId = metadataId, IsHired = true };
			player.Heroes.Add(hero);
			player.Equipments.Add(new GameServer.EquipmentState { Id = server.Players.NextId(), MetadataId = 28, HeroId = hero.Id });
			player.Equipments.Add(new GameServer.EquipmentState { Id = server.Players.NextId(), MetadataId = 2001, HeroId = hero.Id });
		}

		/// <summary>A player of the device (a new one when null) with a nickname and a second hero (a swordman), in the game.</summary>
		static GameServer.PlayerState Named(GameServer.Server server, string nickname, string device = null)
		{
			device = Boot.Game(device);
			var player = server.Players.All.Last();
			player.Nickname = nickname;
			if (player.Heroes.Count < 2) Hire(server, player, 21);
			Boot.Game(device);
			return player;
		}

		static LeagueListItem Row(int league)
		{
			return Object.FindObjectsOfType<LeagueListItem>().Single(r => r.isActiveAndEnabled && r.LeagueID == league);
		}

		[Fact]
		public void TheFirstVisitToTheLeagueTabAsksForANickname()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				EnterTab();
				Assert.True(Open(DialogType.InputField));

				TypeNickname("Hunter");
				Assert.False(Open(DialogType.InputField));
				Assert.Equal("Hunter", server.Players.All.Single().Nickname);
				Assert.Equal("Hunter", Data.PlayerNickName);
				Assert.Equal("Hunter", Boot.Text(Tab + "/PlayerNickName"));
			}
		}

		[Fact]
		public void AnEmptyForbiddenOrTakenNicknameIsRefused()
		{
			using (var server = Boot.Server())
			{
				// another device's player has a name
				Boot.Game();
				server.Players.All.Single().Nickname = "Taken";
				Boot.Game();
				var player = server.Players.All.Last();
				EnterTab();

				TypeNickname("   ");
				Assert.Equal("Enter a nickname", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
				TypeNickname("Admin99");
				Assert.Contains("not allowed", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
				TypeNickname("taken");
				Assert.Equal("This name is already taken.", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
				Assert.Null(player.Nickname);
				Assert.True(Open(DialogType.InputField));
			}
		}
	
		[Fact]
		public void TheLeaguesAreListedAndThePlayerRegisters()
		{
			using (var server = Boot.Server())
			{
				var player = Named(server, "Hunter");
				EnterTab();
				Assert.True(Boot.Until(() => Object.FindObjectsOfType<LeagueListItem>().Count(r => r.isActiveAndEnabled) == 2, 10));
				var row = Row(1);
				Assert.Equal("Join", row.LeagueConfirmText.text);

				row.LeagueConfirm.onClick.Invoke();
				Assert.True(Boot.Until(() => Open(DialogType.Alert), 10));
				Assert.Equal(1, player.Leagues.Single().LeagueId);
				Assert.Equal(player.Heroes.Select(h => h.Id).ToList(), player.Leagues.Single().Party);
				Assert.Equal("Enter", row.LeagueConfirmText.text);
			}
		}
	}
}
