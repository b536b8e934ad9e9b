// The prefabs whose content the game's code relies on, as the prefab files would hold it: Resources.Load of their
// path gives these (a prefab not listed here is blank: it gets whatever component it is asked for).
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Player.Scenes;

namespace Player
{
	public static partial class Prefabs
	{
		public static void Register()
		{
			Engine.RegisterPrefab("prefabs/bg_control/bg_controller", BackGround);
			Engine.RegisterPrefab("prefabs/model/", Character);
			Engine.RegisterPrefab("prefabs/dialog/DialogCutsceneEvent", CutScene);
			Engine.RegisterPrefab("prefabs/dialog/DialogOverlayTutorial", OverlayTutorial);
			RegisterHeroes();
			RegisterItems();
			RegisterArtifacts();
			RegisterQuestsMail();
			RegisterBattle();
			RegisterDungeon();
			RegisterLeague();
			RegisterAdventure();
			RegisterGuild();
			RegisterShop();
			RegisterOptions();
		}

		// each area's prefabs, in its own file (Prefabs.Heroes.cs, ...)
		static partial void RegisterHeroes();
		static partial void RegisterItems();
		static partial void RegisterArtifacts();
		static partial void RegisterQuestsMail();
		static partial void RegisterBattle();
		static partial void RegisterDungeon();
		static partial void RegisterLeague();
		static partial void RegisterAdventure();
		static partial void RegisterGuild();
		static partial void RegisterShop();
		static partial void RegisterOptions();


		/// <summary>A script put on a prefab in the editor: its Reset message wires it to the prefab's parts, so the parts
		/// the loader made for its fields and nothing points at are dropped.</summary>
		static T Authored<T>(GameObject go) where T : Component
		{
			var before = go.transform.Cast<Transform>().ToList();
			var c = go.AddComponent<T>();
			typeof(T).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(c, null);
			var used = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.Select(f => f.GetValue(c)).Select(v => v is Component ? ((Component)v).gameObject : v as GameObject).ToList();
			foreach (Transform child in go.transform.Cast<Transform>().ToList())
				if (!before.Contains(child) && !used.Contains(child.gameObject)) Object.DestroyImmediate(child.gameObject);
			return c;
		}

		/// <summary>The cut scene: its conversation (two portraits and the line), and the skip button wired to the controller.</summary>
		static void CutScene(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerCutScene>();
			// the portraits, the line being typed and the mark that it is whole, shown with their conversation
			controller.PortraitImages = Children<UnityEngine.UI.Image>(controller.ConversationSet, "Portrait", 2);
			controller.ConversationText.transform.SetParent(controller.ConversationSet.transform, false);
			controller.NextButton.transform.SetParent(controller.ConversationSet.transform, false);
			UnityEditor.Events.UnityEventTools.AddPersistentListener(Add<UnityEngine.UI.Button>(Child(prefab, "SkipButton")).onClick, controller.OnClickSkipButton);
		}

		/// <summary>The overlay tutorial: a panel a tutorial, in the order of its types, each of pages whose Next button
		/// is wired to the panel (the quest's and the thunder's two, the others one).</summary>
		static void OverlayTutorial(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerOverlayTutorial>();
			var types = System.Enum.GetNames(typeof(DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE)).Where(n => n != "NUM").ToArray();
			controller.OverlayPanelPrefabs = types.Select(type =>
			{
				var panel = Child(prefab, "Overlay_" + type);
				var controllerOfPanel = panel.AddComponent<OverLayPanelController>();
				controllerOfPanel.PanelFadeinTime = controllerOfPanel.PanelFadeOutTIme = controllerOfPanel.TextFadeInTime = 0.5f;
				// the pages, each a localized text ("overlay_tutorial_quest_1", ...) and its Next button
				controllerOfPanel.OverlayPages = Enumerable.Range(1, type == "QUEST" || type == "LIGHTINING" ? 2 : 1).Select(n =>
				{
					var page = Child(panel, "Page" + (n - 1));
					page.AddComponent<UnityEngine.UI.Image>();
					var text = Add<UnityEngine.UI.Text>(Child(page, "Text"));
					Add<OverlayLocalizedTextController>(text.gameObject, c => c.LocalizedStringKey = "overlay_tutorial_" + type.ToLowerInvariant() + "_" + n);
					page.AddComponent<OverLayPageController>().Texts = new[] { text };
					UnityEditor.Events.UnityEventTools.AddPersistentListener(Add<UnityEngine.UI.Button>(Child(page, "NextButton")).onClick, controllerOfPanel.OnClickeNextButton);
					return page;
				}).ToArray();
				panel.SetActive(false);
				return controllerOfPanel;
			}).ToArray();
		}

		/// <summary>A character model: its Spine skeleton with the weapon's sprite attacher, the anchors effects and numbers
		/// come out of (one child a CharacterBase.AnchorPos), its shadow and its hp bar.</summary>
		static void Character(GameObject prefab)
		{
			prefab.AddComponent<Spine.Unity.SkeletonAnimation>();
			prefab.AddComponent<Spine.Unity.Modules.SpriteAttacher>();
			foreach (CharacterBase.AnchorPos anchor in System.Enum.GetValues(typeof(CharacterBase.AnchorPos)))
				if (anchor != CharacterBase.AnchorPos.NONE && anchor != CharacterBase.AnchorPos.LAST) Child(prefab, anchor.ToString());
			Child(prefab, "shadow");
			var hpBar = Child(prefab, "hp_bar");
			Child(hpBar, "fore_image").AddComponent<SpriteRenderer>();
			Authored<CharacterHpBarContorl>(hpBar);
			Authored<CharacterBase>(prefab);
		}

		/// <summary>The battle's background: two far layers and two focus layers that scroll in turns, and the middle layer's props.</summary>
		static void BackGround(GameObject prefab)
		{
			var control = prefab.AddComponent<BackGroundControl>();
			control._bgLayerRenderer = Children<SpriteRenderer>(prefab, "bg_layer", 2);
			control._midLayerRenderer = Children<SpriteRenderer>(prefab, "mid_layer", 3);
			control._focusLayerRenderer = Children<SpriteRenderer>(prefab, "focus_layer", 2);
			control._bgLayerTransform = control._bgLayerRenderer.Select(r => r.transform).ToArray();
			control._midLayerTransform = control._midLayerRenderer.Select(r => r.transform).ToArray();
			control._focusLayerTrasnform = control._focusLayerRenderer.Select(r => r.transform).ToArray();
		}
	}
}
