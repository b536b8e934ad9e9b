// The scenes, as the engine would load them from the scene files: each builder makes the scene's objects.
// Scripts are named by their class, as a scene file names them, and get the inspector values the scene gives them.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
	public static class Scenes
	{
		/// <summary>Points the engine at the project's folders and registers every scene.</summary>
		public static void Register(string root, string dataFolder)
		{
			Engine.ResourcesPath = System.IO.Path.Combine(root, "src", "Assets", "Resources");
			Engine.PersistentDataPath = System.IO.Path.Combine(dataFolder, "persistent");
			Engine.DataPath = System.IO.Path.Combine(dataFolder, "data");
			Engine.PlayerPrefsPath = System.IO.Path.Combine(dataFolder, "prefs.json");
			Engine.RegisterScene("loading", BuildLoading);
		}

		/// <summary>The repository's root: the folder above this program that holds src/.</summary>
		public static string FindRoot()
		{
			foreach (var start in new[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
				for (var dir = new System.IO.DirectoryInfo(start); dir != null; dir = dir.Parent)
					if (System.IO.File.Exists(System.IO.Path.Combine(dir.FullName, "src", "Assembly-CSharp.csproj"))) return dir.FullName;
			return Environment.CurrentDirectory;
		}

		static void BuildLoading()
		{
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			var canvas = new GameObject("Canvas");
			canvas.AddComponent<RectTransform>();
			canvas.AddComponent<Canvas>();
			new GameObject("EventSystem").AddComponent<EventSystem>();
			var config = new GameObject("Config");
			AddScript(config, "Config",
				"Server", "Local",
				"Store", "Google",
				"Version", new[] { "1.0.0", "1.0.0", "1.0.0" },
				"BundleVersionCode", new[] { 1, 1, 1 },
				"BundleIdentifiers", new[] { "com.ignite.talvotor", "com.ignite.talvotor", "com.ignite.talvotor" });
		}

		/// <summary>Adds the game's script of that class name with the scene's values (name, value, ...); a class
		/// that isn't built yet is left out of the scene.</summary>
		static Component AddScript(GameObject go, string className, params object[] values)
		{
			var type = Game.GetType(className);
			if (type == null) return null;
			bool active = go.activeSelf;
			go.SetActive(false);
			var c = go.AddComponent(type);
			for (int i = 0; i + 1 < values.Length; i += 2)
			{
				var f = type.GetField((string)values[i]);
				var v = values[i + 1];
				f.SetValue(c, f.FieldType.IsEnum && v is string ? Enum.Parse(f.FieldType, (string)v) : v);
			}
			go.SetActive(active);
			return c;
		}

		/// <summary>The game's assembly (Assembly-CSharp).</summary>
		static readonly System.Reflection.Assembly Game = typeof(UIToggleColorController).Assembly;
	}
}
