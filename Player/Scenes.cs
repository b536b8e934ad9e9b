// The scenes, as the engine would load them from the scene files: each builder makes the scene's objects and gives
// the scripts the values the scene file would (the rest come from the engine's serialized-field rule).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>Points the engine at the project's folders and registers every scene.</summary>
		public static void Register(string root, string dataFolder)
		{
			Engine.ResourcesPath = Path.Combine(root, "src", "Assets", "Resources");
			Engine.PersistentDataPath = Path.Combine(dataFolder, "persistent");
			Engine.DataPath = Path.Combine(dataFolder, "data");
			Engine.PlayerPrefsPath = Path.Combine(dataFolder, "prefs.json");
			Engine.RegisterScene("loading", BuildLoading);
			Engine.RegisterScene(LoadingSceneController.GameSceneName, BuildGame);
			Prefabs.Register();
		}

		/// <summary>The repository's root: the folder above this program that holds src/.</summary>
		public static string FindRoot()
		{
			foreach (var start in new[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					if (File.Exists(Path.Combine(dir.FullName, "src", "Assembly-CSharp.csproj"))) return dir.FullName;
			return Environment.CurrentDirectory;
		}

		/// <summary>Adds a script with the scene's values: they are set before its Awake, as the loader sets them.</summary>
		internal static T Add<T>(GameObject go, Action<T> values = null) where T : Component
		{
			bool active = go.activeSelf;
			go.SetActive(false);
			var c = go.AddComponent<T>();
			if (values != null) values(c);
			go.SetActive(active);
			return c;
		}

		internal static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.AddComponent<RectTransform>();
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		/// <summary>Count children of the parent, named after it and numbered, each carrying T: a scene's list of elements.</summary>
		internal static T[] Children<T>(GameObject parent, string name, int count) where T : Component
		{
			var items = new T[count];
			for (int i = 0; i < count; i++) items[i] = Add<T>(Child(parent, name + i));
			return items;
		}

		/// <summary>The label a button's prefab holds as its child.</summary>
		internal static void Label(Component button)
		{
			Child(button.gameObject, "Text").AddComponent<UnityEngine.UI.Text>();
		}

		/// <summary>A tab bar: its toggles in one ToggleGroup, on their parent, as the scene's tab bars are.</summary>
		internal static void TabBar(params UnityEngine.UI.Toggle[] toggles)
		{
			var group = toggles[0].transform.parent.gameObject.AddComponent<UnityEngine.UI.ToggleGroup>();
			foreach (var toggle in toggles) toggle.group = group;
		}

		/// <summary>The camera tagged MainCamera and the event system, which every scene has; gives the camera.</summary>
		static GameObject BuildCommon()
		{
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			new GameObject("EventSystem").AddComponent<EventSystem>();
			return camera;
		}

		static void BuildLoading()
		{
			BuildCommon();
			var canvas = new GameObject("Canvas");
			canvas.AddComponent<RectTransform>();
			canvas.AddComponent<Canvas>();
			Add<Config>(new GameObject("Config"), config =>
			{
				config.Server = Config.ServerType.Local;
				config.Store = Config.StoreType.Google;
				config.Version = new[] { "1.0.0", "1.0.0", "1.0.0" };
				config.BundleVersionCode = new[] { 1, 1, 1 };
				config.BundleIdentifiers = new[] { "com.ignite.talvotor", "com.ignite.talvotor", "com.ignite.talvotor" };
				config.Guild = config.Talent = config.Coupon = config.Recommander = config.SpecialShop = true;
			});
			Add<LoadingSceneController>(Child(canvas, "SceneController"));
		}

		/// <summary>The game scene: the tabs under Main/Canvas, the scene controller wired to them, the battle's camera,
		/// the angel and the damage numbers.</summary>
		static void BuildGame()
		{
			var camera = BuildCommon();
			camera.AddComponent<UnityEngine.UI.Image>();
			camera.AddComponent<FadeControll>();
			camera.AddComponent<CameraController>();
			var main = new GameObject("Main");
			var canvas = Child(main, "Canvas");
			canvas.AddComponent<Canvas>();

			var dungeon = Add<UIComponentDungeonTab>(Child(canvas, "DungeonTab"));
			var quest = Add<UIComponentQuestTab>(Child(canvas, "QuestTab"), tab =>
			{
				// the quest list's rows, one a quest of the first world
				for (int i = 0; i < 6; i++)
					Add<QuestListItem>(Child(tab._scrollRect.content.gameObject, "QuestListItem" + i), row => Child(row._questImg.gameObject, "fx_quest_levelup"));
			});
			var party = Add<UIComponentPartyTab>(Child(canvas, "PartyTab"), tab =>
			{
				// the three player skills, each an image that glows, its text and its ring effect; five party slots
				tab.PlayerSkills = Children<UnityEngine.UI.Image>(tab.gameObject, "PlayerSkill", 3);
				foreach (var image in tab.PlayerSkills) image.gameObject.AddComponent<UIImageColorAnimator>();
				tab.PlayerSkillsInfo = Children<UnityEngine.UI.Text>(tab.gameObject, "PlayerSkillInfo", 3);
				tab.PlayerSkillActiveEffect = Children<ParticleRotater>(tab.gameObject, "PlayerSkillActiveEffect", 3);
				Label(tab.AllLevelUpBtn);
				Children<PartyMemberListItem>(tab.Layout.gameObject, "PartyMember", 5);
			});
			var hero = Add<UIComponentHeroTab>(Child(canvas, "HeroTab"));
			var artifact = Add<UIComponentArtifactTab>(Child(canvas, "ArtifactTab"));
			var shop = Add<UIComponentShopTab>(Child(canvas, "ShopTab"));
			var adventure = Add<UIComponentAdventureTab>(Child(canvas, "AdventureTab"));
			var league = Add<UIComponentLeagueTab>(Child(canvas, "LeagueTab"));
			var bottom = Add<UIComponentBottomNavigation>(Child(canvas, "BottomNavigation"));
			var properties = Add<UIComponentPlayerProperties>(Child(canvas, "PlayerProperty"));
			var top = Add<UIComponentTopNavigation>(Child(canvas, "TopNavigation"));
			var stage = Add<StageProcessivityController>(Child(canvas, "StageProcessivity"));
			Add<UIAngelMove>(Child(canvas, "Angel")).gameObject.tag = "Angel";
			Add<DamageFontGenerator>(Child(canvas, "DamageFontGenerator")).gameObject.tag = "DamageFontGenerator";

			Add<GameSceneController>(new GameObject("SceneController"), scene =>
			{
				// the scene file points the fields at the tabs above: drop the loader's own children for them
				foreach (var filled in new Component[] { scene.DungeonUI, scene.QuestUI, scene.PartyUI, scene.HeroUI, scene.ArtifactUI, scene.ShopUI,
					scene.AdventureUI, scene.LeagueUI, scene.BottomNavigation, scene.PlayerProperty, scene.topNavigation, scene.StageProcessivity })
					UnityEngine.Object.DestroyImmediate(filled.gameObject);
				scene.DungeonUI = dungeon;
				scene.QuestUI = quest;
				scene.PartyUI = party;
				scene.HeroUI = hero;
				scene.ArtifactUI = artifact;
				scene.ShopUI = shop;
				scene.AdventureUI = adventure;
				scene.LeagueUI = league;
				scene.BottomNavigation = bottom;
				scene.PlayerProperty = properties;
				scene.topNavigation = top;
				scene.StageProcessivity = stage;
			});
			BuildHeroes(canvas);
			BuildItems(canvas);
			BuildArtifacts(canvas);
			BuildQuestsMail(canvas);
			BuildBattle(canvas);
			BuildDungeon(canvas);
			BuildLeague(canvas);
			BuildAdventure(canvas);
			BuildGuild(canvas);
			BuildShop(canvas);
			BuildOptions(canvas);
		}

		// each area's part of the game scene, in its own file (Scenes.Heroes.cs, ...), built after the scene controller
		static partial void BuildHeroes(GameObject canvas);
		static partial void BuildItems(GameObject canvas);
		static partial void BuildArtifacts(GameObject canvas);
		static partial void BuildQuestsMail(GameObject canvas);
		static partial void BuildBattle(GameObject canvas);
		static partial void BuildDungeon(GameObject canvas);
		static partial void BuildLeague(GameObject canvas);
		static partial void BuildAdventure(GameObject canvas);
		static partial void BuildGuild(GameObject canvas);
		static partial void BuildShop(GameObject canvas);
		static partial void BuildOptions(GameObject canvas);
	}
}
