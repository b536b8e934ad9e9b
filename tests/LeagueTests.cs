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
	}
}
