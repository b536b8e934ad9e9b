// The game scene's hero parts, as the scene file holds them: the party tab's rows and buttons wired to their scripts.
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEditor.Events.UnityEventTools;

namespace Player
{
	public static partial class Scenes
	{
		static partial void BuildHeroes(GameObject canvas)
		{
			var party = canvas.transform.Find("PartyTab").GetComponent<UIComponentPartyTab>();
			foreach (var row in party.Layout.GetComponentsInChildren<PartyMemberListItem>(true))
			{
				// each row points at the tab it sits in, not at a part of its own
				Object.DestroyImmediate(row._partytab.gameObject);
				row._partytab = party;
				AddPersistentListener(row.ButtonHeroIcon.onClick, row.OnClickHero);
				AddPersistentListener(row.ButtonLevelUp.onClick, row.OnClickLevelUp);
				AddPersistentListener(row.ButtonLevelUpTen.onClick, row.OnClickLevelUpTen);
				AddPersistentListener(row.ButtonLevelUpHundred.onClick, row.OnClickLevelUpHundred);
				// the locked slot is the button that adds a hero
				AddPersistentListener(Add<Button>(row._lockPanel).onClick, row.OnClickSummon);
			}
			AddPersistentListener(party.AllLevelUpBtn.onClick, party.OnClickAllLevelUpBtn);
			// holding "Level Up All" repeats it: pressed and released by its event trigger
			var hold = party.AllLevelUpBtn.gameObject.AddComponent<EventTrigger>();
			hold.triggers.Add(Trigger(EventTriggerType.PointerDown, party.OnClickDownAllLevelUpButton));
			hold.triggers.Add(Trigger(EventTriggerType.PointerUp, party.OnClickUpAllLevelUpButton));
			AddPersistentListener(party.RebirthButton.onClick, party.OnClickRebirthButton);

			// the hero tab's view binds to the HUD's context; its roster is a list of rows, one a HeroDataContext
			var heroTab = canvas.transform.Find("HeroTab").gameObject;
			Add<ContextHolder>(heroTab).Context = new Ignite.DataBind.HUD.HUDContext();
			Prefabs.Rows(heroTab, "HeroTab.Party.Heroes");
		}

		static EventTrigger.Entry Trigger(EventTriggerType type, UnityEngine.Events.UnityAction call)
		{
			var entry = new EventTrigger.Entry { eventID = type };
			entry.callback.AddListener(data => call());
			return entry;
		}
	}
}
