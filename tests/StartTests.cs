using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The program's start: the loading scene signs the device's player up or in, and the game scene's idle
	/// battle runs.</summary>
	public class StartTests
	{
		const string Stage = "Main/Canvas/StageProcessivity/ProcessivityText";

		/// <summary>Stage and step as the screen shows them ("Stage 3\n2 / 5"); 0, 0 before the stages (the intro).</summary>
		static int[] Shown()
		{
			// "Stage 3\n2 / 5" becomes "3", "2 " and " 5", so the step needs trimming. Any other
			// text, such as the intro's, gives 0, 0.
			var parts = Boot.Text(Stage).Replace("Stage ", "").Replace("/", "\n").Split('\n');
			int stage, step;
			return parts.Length == 3 && int.TryParse(parts[0], out stage) && int.TryParse(parts[1].Trim(), out step) ? new[] { stage, step } : new[] { 0, 0 };
		}

		[Fact]
		public void NewPlayerSignsUpAndSignsInAgainAtTheStageReached()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.NewFolder();
				Boot.Start("loading", device);
				Assert.True(Boot.Until(Boot.InGame, 120));
				var player = server.Players.All.Single();
				// The uuid kept in the device's prefs is the one the server signed up.
				Assert.Equal(player.Uuid, PlayerPrefs.GetString("uuid"));
				Assert.True(Boot.Play(() => Shown()[0] >= 2, 600));
				// the game uploads its progress every minute
				Assert.True(Boot.Play(() => server.Players.All.Single().Stage >= 2, 120));
				var reached = server.Players.All.Single().Stage;
				var firstToken = player.AccessToken;

				// the player stops and starts again: the same device signs in
				Boot.Start("loading", device);
				Assert.True(Boot.Until(Boot.InGame, 120));
				Assert.Single(server.Players.All);
				// Signing in again gets a new access token, but it is still the same player.
				Assert.NotEqual(firstToken, server.Players.All.Single().AccessToken);
				Assert.Equal(reached, Shown()[0]);
			}
		}

		[Fact]
		public void ADeviceWhosePlayerTheServerDoesntKnowSignsUpAfresh()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.NewFolder();
				Boot.Start(null, device);
				// Before the loading scene runs, the device holds a uuid the server has no player
				// for.
				PlayerPrefs.SetString("uuid", "gone");
				PlayerPrefs.Save();
				Boot.Start("loading", device);
				Assert.True(Boot.Until(() => GameObject.Find("Canvas/DialogAlert/OkButton") != null, 60));
				// No player is signed up until the alert is dismissed.
				Assert.Empty(server.Players.All);
				Player.Program.Tap("Canvas/DialogAlert/OkButton");
				Assert.True(Boot.Until(Boot.InGame, 120));
				Assert.Equal(server.Players.All.Single().Uuid, PlayerPrefs.GetString("uuid"));
			}
		}

		[Fact]
		public void StagesAreWonAndLostAndEveryFifthStagePaysItsBossReward()
		{
			using (var server = Boot.Server())
			{
				Boot.Start("loading");
				Assert.True(Boot.Until(Boot.InGame, 120));
				var playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;

				// the lone starting hero wins the first stages, then loses a step and replays its stage
				Assert.True(Boot.Play(() => Shown()[0] >= 2, 600));
				int[] last = Shown();
				bool lost = false;
				Assert.True(Boot.Play(() =>
				{
					var now = Shown();
					// A lost step shows as the step going back within the same stage. Once set,
					// lost stays true.
					lost |= now[0] == last[0] && now[1] < last[1];
					last = now;
					return lost;
				}, 1200));
				// No rune stone is paid before the fifth stage's boss.
				Assert.Equal(0, playerData.RuneStone);

				// levelled up with the gold the battle brings, the party clears the fifth stage's boss
				Assert.True(Boot.Play(() =>
				{
					Player.Program.Tap("PartyMember0/OnClickLevelUp");
					return Shown()[0] >= 6;
				}, 1800));
				Assert.True(Boot.Until(() => playerData.RuneStone > 0, 30));
				var state = server.Players.All.Single();
				Assert.Equal(5, state.RewardedStage);
				Assert.Equal(state.Currencies["rune_stone"], playerData.RuneStone);
			}
		}

		[Fact]
		public void QuittingUploadsThePartyLevelsAndTheStageAndTheNextStartIsThere()
		{
			using (var server = Boot.Server())
			{
				// a party at level 100, at the first stage's boss
				var device = Boot.Game();
				Boot.Change(server, device, p => { p.HeroLevelStage[0] = 100; p.Currencies["gold"] = 1e9; });
				Assert.True(Boot.Until(() => Shown()[1] == 5, 300));
				// levelled up by 100 and a stage on, the player quits before the minute's upload: the quit's upload keeps it
				const string Member = "Main/Canvas/PartyTab/Layout/PartyMember0/";
				// Four single level-ups and one hundred-level-up on a level 100 hero: 100 + 4 +
				// 100 = 204.
				var level = Enumerable.Repeat("tap " + Member + "ButtonLevelUp", 4).Concat(new[] { "wait 1", "tap " + Member + "ButtonLevelUpHundred" });
				// Twelve seconds is well short of the minute's upload, so only the quit's upload
				// can carry the new level and stage.
				var output = Boot.RunPlayer(device, new[] { "wait 4" }.Concat(level).Concat(new[] { "wait 12", "show " + Stage, "show " + Member + "LevelText", "quit" }).ToArray());
				var state = server.Players.All.Single();
				Assert.Equal(204, state.HeroLevelStage.Single());
				Assert.Contains("LevelText \"Lv.204\"", output);
				Assert.True(state.Stage > 1);
				Assert.Contains("ProcessivityText \"Stage " + state.Stage + "\\n", output);

				Boot.Game(device);
				Assert.Equal(state.Stage, Shown()[0]);
				Assert.Equal("Lv.204", Boot.Text(Member + "LevelText"));
			}
		}

		[Fact]
		public void AnUnknownVersionShowsTheServersMessageAndQuitsThroughTheMarket()
		{
			using (var server = Boot.Server())
			{
				server.Bundles.ClientVersion = "2.0.0";
				var output = Boot.RunPlayer(Boot.NewFolder(), "wait 5", "show Canvas/DialogAlert", "tap Canvas/DialogAlert/OkButton", "wait 5", "show");
				Assert.Contains("A new version (2.0.0) is out. Please update the game.", output);
				Assert.Contains("OpenURL: market://details?id=com.ignite.talvotor", output);
				// The game scene never loads, and no player is signed up.
				Assert.DoesNotContain("scene game", output);
				Assert.Empty(server.Players.All);
			}
		}
	}
}
