// The hero dialogs' prefabs, as the prefab files hold them: the rows the dialogs instantiate and their buttons' wiring.
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;
using UnityEngine.UI;
using static Player.Scenes;
using static UnityEditor.Events.UnityEventTools;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void RegisterHeroes()
		{
			Engine.RegisterPrefab("prefabs/dialog/DialogAddPartyMember", AddPartyMember);
			Engine.RegisterPrefab("prefabs/ui/shared/NewPartyMemberListItem", NewPartyMember);
			Engine.RegisterPrefab("prefabs/dialog/DialogHeroDetail", HeroDetail);
			Engine.RegisterPrefab("prefabs/dialog/DialogEvolve", prefab =>
			{
				var evolve = prefab.AddComponent<DialogControllerEvolve>();
				AddPersistentListener(evolve.EvolveBtn.onClick, evolve.EvolveHero);
				AddPersistentListener(Add<Button>(Child(prefab, "CloseButton")).onClick, evolve.OnClickCloseButton);
			});
			Engine.RegisterPrefab("prefabs/dialog/DialogMaxGradeHero", prefab =>
			{
				var maxGrade = prefab.AddComponent<DialogControllerMaxGradeHero>();
				AddPersistentListener(Add<Button>(Child(prefab, "OkButton")).onClick, maxGrade.OnClickButton);
			});
			Engine.RegisterPrefab("prefabs/dialog/DialogTalentAdd", prefab => TalentSlots<DialogControllerTalentAdd>(prefab));
			Engine.RegisterPrefab("prefabs/dialog/DialogTalentChange", prefab => TalentSlots<DialogControllerTalentChange>(prefab));
			Engine.RegisterPrefab("prefabs/dialog/DialogRebirth", Rebirth);
			Engine.RegisterPrefab("prefabs/dialog/DialogRebirthAnimation", RebirthAnimation);
			Engine.RegisterPrefab("prefabs/dialog/DialogOrganizeParty", OrganizeParty);
			Engine.RegisterPrefab("prefabs/ui/shared/HeroSlotBetter", prefab => prefab.AddComponent<HeroSlotBetter>());
			Engine.RegisterPrefab("prefabs/dialog/DialogChangeEquipment", prefab =>
			{
				// the view binds to the dialog's context: the grid of the equipment that fits, one row a slot
				prefab.AddComponent<ContextHolder>();
				prefab.AddComponent<DialogControllerChangeEquipment>();
				Rows(prefab, "Equipments");
			});
		}

		/// <summary>The rebirth: the five slots of the party it starts with and its buttons wired to the controller.</summary>
		static void Rebirth(GameObject prefab)
		{
			var rebirth = Add<DialogControllerRebirth>(prefab, d => d.CurrentPartyMembers = Children<HeroSlot>(prefab, "PartyMember", 5));
			AddPersistentListener(rebirth.RebirthButton.onClick, rebirth.OnClickRebirthNormal);
			AddPersistentListener(rebirth.BuffedRebirthBtn.onClick, rebirth.OnClickRebirthPlus100);
			AddPersistentListener(rebirth.BuffedPlus200RebirthBtn.onClick, rebirth.OnClickRebirthPlus200);
			AddPersistentListener(rebirth.MakePartyButton.onClick, rebirth.OnClickMakeParty);
			AddPersistentListener(Add<Button>(Child(prefab, "ExitButton")).onClick, rebirth.OnClickExit);
		}

		/// <summary>The rebirth's animation: its trigger "execute" plays a clip whose events start the fade, rebirth the
		/// battle at its height, end the animation and close the dialog.</summary>
		static void RebirthAnimation(GameObject prefab)
		{
			prefab.AddComponent<DialogControllerRebirthAniatmion>();
			var execute = new AnimationClip { name = "execute" };
			execute.events = new[]
			{
				new AnimationEvent { time = 0.1f, functionName = "OnAni_CallBackFadeinStart" },
				new AnimationEvent { time = 1f, functionName = "OnAni_CallbackFadeInMost" },
				new AnimationEvent { time = 1.9f, functionName = "OnAni_CallbackAfterAnimation" },
				new AnimationEvent { time = 2f, functionName = "OnAni_Disabler" },
			};
			prefab.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { execute } };
		}

		/// <summary>The organize-party dialog: the hero selector's list (rows made from its first), the panel of the chosen
		/// slots (copies of the slot prefab) and the exit button.</summary>
		static void OrganizeParty(GameObject prefab)
		{
			var organize = prefab.AddComponent<DialogControllerOrganizeParty>();
			var selector = organize._uiHeroSelector;
			var fields = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			var slot = typeof(UiHeroSelector).GetField("_heroSlotPrefab", fields);
			Object.DestroyImmediate(((GameObject)slot.GetValue(selector)));
			slot.SetValue(selector, Resources.Load<GameObject>("prefabs/ui/shared/HeroSlotBetter"));
			var scroll = (UIScrollRect)typeof(UiHeroSelector).GetField("_scroll", fields).GetValue(selector);
			Child(scroll.content.gameObject, "HeroSlot").AddComponent<HeroSlotBetter>();
			AddPersistentListener(Add<Button>(Child(prefab, "ExitButton")).onClick, organize.OnClickExit);
		}

		/// <summary>A talent dialog: its view binds to the dialog's context, one row a talent slot.</summary>
		static void TalentSlots<T>(GameObject prefab) where T : DialogController
		{
			prefab.AddComponent<ContextHolder>();
			prefab.AddComponent<T>();
			Rows(prefab, "Items");
		}

		/// <summary>A list bound to the collection at the path of the context above: one row (Item0, Item1, ...) an item.</summary>
		internal static void Rows(GameObject parent, string path)
		{
			var rows = Child(parent, path.Substring(path.LastIndexOf('.') + 1));
			Child(rows, "Item0");
			rows.AddComponent<ReusableContents>();
			Add<ReusableContentsItemsSetter>(rows, list => list.Data.Path = path);
		}

		/// <summary>The hero detail: the header, the four tabs in the order of DISPLAY_STATE (statistics, skills,
		/// equipment, talents), each with its toggle wired to the controller (the toggles one tab bar), and the close button;
		/// saved inactive.</summary>
		static void HeroDetail(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerHeroDetail>();
			var info = Add<HeroDetailInfo>(Child(prefab, "HeroDetailTab_Statistics"), tab =>
			{
				Object.DestroyImmediate(tab._heroDetailChild.gameObject);
				tab._heroDetailChild = controller._heroDetailChild;
				tab._enchantBtn.UpgradeButtons = new[] { tab._enchantBtnTen.gameObject, tab._enchantBtnHundred.gameObject };
			});
			var skill = Add<HeroDetailSkill>(Child(prefab, "HeroDetailTab_Skill"), tab => tab._skills = Children<UISkillListItems>(tab.gameObject, "Skill", 4));
			var equip = Add<HeroDetailEquip>(Child(prefab, "HeroDetailTab_Equipment"));
			// the talent tab is a list that makes its rows from its first one
			var talentTab = Child(prefab, "HeroDetailTab_Talent");
			Child(talentTab.AddComponent<UIScrollRect>().content.gameObject, "UiTalentListItem").AddComponent<UiTalentListItem>();
			var talent = Authored<HeroDetailTalent>(talentTab);
			controller._detailTabList = new HeroDetailTabBase[] { info, skill, equip, talent };

			TabBar(WireTab(controller, "HeroStatisticsToggle", controller.OnClickStatisticsTab),
				WireTab(controller, "HeroSkillToggle", controller.OnClickSkillTab),
				WireTab(controller, "HeroEquipToggle", controller.OnClickEquipmentTab),
				WireTab(controller, "HeroTalentToggle", controller.OnClickTalentTab));
			AddPersistentListener(Add<Button>(Child(prefab, "CloseButton")).onClick, controller.OnClickCloseDialog);
			// the file keeps the dialog off: its parts wake when the dialog manager shows the copy, before the child's Init
			prefab.SetActive(false);
		}

		/// <summary>A tab's toggle calls the controller with itself; gives the toggle.</summary>
		static Toggle WireTab(DialogControllerHeroDetail controller, string field, UnityEngine.Events.UnityAction<Toggle> call)
		{
			var toggle = (Toggle)typeof(DialogControllerHeroDetail).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(controller);
			AddObjectPersistentListener(toggle.onValueChanged, call, toggle);
			return toggle;
		}

		/// <summary>The field points at another prefab: the part the loader made for it goes.</summary>
		static T PrefabOf<T>(T made, string path) where T : Component
		{
			if (made != null) Object.DestroyImmediate(made.gameObject);
			return Resources.Load<GameObject>(path).GetComponent<T>();
		}

		/// <summary>The add-party-member dialog: the list its rows go into, the row prefab and the close button.</summary>
		static void AddPartyMember(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerAddPartyMember>();
			controller.PrefabNewPartyMemberListItem = PrefabOf(controller.PrefabNewPartyMemberListItem, "prefabs/ui/shared/NewPartyMemberListItem");
			AddPersistentListener(Add<Button>(Child(prefab, "CloseButton")).onClick, controller.OnClickCloseButton);
		}

		/// <summary>A hero the party may take: its "party_spawn" button, labelled by the row's button text.</summary>
		static void NewPartyMember(GameObject prefab)
		{
			var row = prefab.AddComponent<NewPartyMemberListItem>();
			var spawn = Add<Button>(Child(prefab, "SpawnButton"));
			row._buttonText.transform.SetParent(spawn.transform, false);
			AddPersistentListener(spawn.onClick, row.OnClickSummon);
		}
	}
}
