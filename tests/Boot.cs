// Boots the engine as the Player does, with a fresh data folder: the same scene builders, frames stepped by the test,
// and the game server stand-in in-process on 127.0.0.1:5000 (the address Config gives the local server).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public static class Boot
	{
		/// <summary>
		/// Worked out again on each access by Player.Scenes.FindRoot.
		/// </summary>
		public static string Root { get { return Player.Scenes.FindRoot(); } }

		/// <summary>A new data folder for a player's device: PlayerPrefs, caches.</summary>
		public static string NewFolder()
		{
			// A fresh GUID name under the temp folder keeps each device's data apart; the folders
			// are not removed here.
			var dir = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>A fresh player on the device whose data is in the folder (a new one when null): no objects, and the
		/// scene loaded if one is named.</summary>
		public static void Start(string scene = null, string data = null)
		{
			// The reset comes first, so nothing of the previous player is left before the new data
			// folder is registered and a scene loads.
			Engine.Reset();
			Player.Scenes.Register(Root, data ?? NewFolder());
			if (scene != null)
			{
				SceneManager.LoadScene(scene);
				// One frame lets the loaded scene's objects exist before the caller looks for
				// them.
				Frames(1);
			}
		}

		/// <summary>Runs n frames of a thirtieth of a second.</summary>
		public static void Frames(int n)
		{
			// A fixed step of 1/30 s: 30 frames are one game second.
			for (int i = 0; i < n; i++) Engine.Step(1f / 30f);
		}

		/// <summary>Runs frames until the condition holds, for at most the given game seconds: as fast as they go, but in
		/// real time while a request waits for the server's reply.</summary>
		public static bool Until(Func<bool> condition, float seconds)
		{
			// Each game second is 30 checks; the condition is checked once more after the last
			// step, so a condition met on the final frame still counts.
			for (int i = 0; i < seconds * 30; i++)
			{
				if (condition()) return true;
				// While a request is out, each frame also waits 33 ms of real time so the server's
				// reply can come before the game time runs out.
				if (Engine.NetworkBusy) Thread.Sleep(33);
				Engine.Step(1f / 30f);
			}
			return condition();
		}

		/// <summary>Runs the Player program on the device's data folder with the input lines, as run.sh does (the server
		/// answering in this process): for the jobs that end the process, as quitting does. Gives what it printed.</summary>
		public static string RunPlayer(string device, params string[] lines)
		{
			// The paths are quoted so spaces in them survive.
			var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" --data \"" + device + "\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
				WorkingDirectory = Root,
			};
			using (var process = Process.Start(start))
			{
				foreach (var line in lines) process.StandardInput.WriteLine(line);
				// Closing the input gives the program its end of input.
				process.StandardInput.Close();
				// The output is read to the end before the wait, so a full output pipe cannot hold
				// the process up.
				var output = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(60000));
				return output;
			}
		}

		/// <summary>The game server stand-in, answering in this process.</summary>
		public static GameServer.Server Server(string stateFile = null)
		{
			var server = new GameServer.Server(Path.Combine(Root, "src", "Assets", "Resources"), stateFile);
			// Each server takes this same fixed address, which is why the assembly attribute above
			// runs the tests one at a time.
			server.Start("http://127.0.0.1:5000/");
			return server;
		}

		const string Skip = "Main/Canvas/DialogCutsceneEvent/SkipButton";
		const string Stage = "Main/Canvas/StageProcessivity/ProcessivityText";

		/// <summary>The game scene is up, with its stage shown.</summary>
		public static bool InGame()
		{
			// A non-null stage text means the stage label exists.
			return SceneManager.GetActiveScene().name == "game" && Text(Stage) != null;
		}

		/// <summary>Plays on until the condition holds: the intro is skipped and each overlay tutorial is tapped through,
		/// as a player would.</summary>
		public static bool Play(Func<bool> condition, float seconds)
		{
			return Until(() =>
			{
				// Both Skip and NextButton may be tapped in the same frame.
				if (GameObject.Find(Skip) != null) Player.Program.Tap(Skip);
				if (GameObject.Find("NextButton") != null) Player.Program.Tap("NextButton");
				return condition();
			}, seconds);
		}

		/// <summary>Starts the device's player (a new device when null) from the loading scene into the game scene, past
		/// the intro and its tutorials (the quest tutorial comes at the first fight below stage 3); gives the device's
		/// data folder.</summary>
		public static string Game(string device = null)
		{
			device = device ?? NewFolder();
			Start("loading", device);
			Assert.True(Until(InGame, 120));
			// Done when nothing is left to tap, the stage reads "Stage …", and either the quest
			// tutorial is past or the player is at stage 3 or beyond, where it does not come.
			Assert.True(Play(() => GameObject.Find(Skip) == null && GameObject.Find("NextButton") == null && Text(Stage).StartsWith("Stage ")
				&& (PlayerPrefsX.GetBool("OverlayTutorial_QUEST", false) || Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AccrueStage >= 3), 120));
			return device;
		}

		/// <summary>Changes the stored player (the only one) and signs the device's player in again.</summary>
		public static void Change(GameServer.Server server, string device, Action<GameServer.PlayerState> change)
		{
			// Single throws unless the server holds exactly one player.
			change(server.Players.All.Single());
			Game(device);
		}

		/// <summary>A new player in the game; before it signs in again, its stored state is changed. Gives that state.</summary>
		public static GameServer.PlayerState SignIn(GameServer.Server server, Action<GameServer.PlayerState> change)
		{
			var device = Game();
			Change(server, device, change);
			return server.Players.All.Single();
		}

		/// <summary>The dialog on top, if any.</summary>
		public static DialogType? Dialog
		{
			get
			{
				var dialog = Singleton.Normal<DialogManager>.Instance.CurrentDialog;
				return dialog == null ? (DialogType?)null : dialog.DialogType;
			}
		}

		public static string Text(string path)
		{
			var go = Player.Program.Find(path);
			// Null when the object is not found; the object must carry a UI Text.
			return go == null ? null : go.GetComponent<UnityEngine.UI.Text>().text;
		}
	}
}
