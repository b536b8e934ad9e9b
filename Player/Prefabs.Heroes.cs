// The hero dialogs' prefabs, as the prefab files hold them: the rows the dialogs instantiate and their buttons' wiring.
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
