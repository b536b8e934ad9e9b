// Boots the engine as the Player does, with a fresh data folder: the same scene builders, frames stepped by the test.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public static class Boot
	{
		/// <summary>A fresh player: no objects, no saved prefs; loads the scene if one is named.</summary>
		public static void Start(string scene = null)
		{
			Engine.Reset();
			var data = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
			Player.Scenes.Register(Player.Scenes.FindRoot(), data);
			if (scene != null)
			{
				SceneManager.LoadScene(scene);
				Frames(1);
			}
		}

		/// <summary>Runs n frames of a thirtieth of a second.</summary>
		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) Engine.Step(1f / 30f);
		}
	}
}
