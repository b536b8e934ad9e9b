// The artifact prefabs: the artifact tab's row, the buy window with its rows, and the destroy dialog, each with its
// buttons wired as the prefab file wires them.
using UnityEngine;
using UnityEngine.UI;
using static Player.Scenes;
using static UnityEditor.Events.UnityEventTools;

namespace Player
{
	public static partial class Prefabs
	{
		/// <summary>The artifact tab's row prefab (the tab's PrefabArtifactListItem).</summary>
		internal const string ArtifactListItemPath = "prefabs/ui/ArtifactListItem";

		static partial void RegisterArtifacts()
		{
			Engine.RegisterPrefab(ArtifactListItemPath, ArtifactListItem);
			Engine.RegisterPrefab("prefabs/dialog/DialogArtifactBuy", ArtifactBuy);
			Engine.RegisterPrefab("prefabs/dialog/DialogArtifactDestroyPopUp", ArtifactDestroyPopUp);
		}

		/// <summary>An owned artifact's row: a tap on it opens its detail, its level-up button levels it up.</summary>
		static void ArtifactListItem(GameObject prefab)
		{
			var row = prefab.AddComponent<ArtifactListItem>();
			AddPersistentListener(prefab.AddComponent<Button>().onClick, row.ArtifactItemCallback);
			AddBoolPersistentListener(row.LevelUpBtn.onClick, row.OnClickLevelUpBtn, false);
		}

		/// <summary>The buy window: a row for each artifact on show (the controller finds them in its children), each
		/// with its buy button; the refresh buttons and the close button.</summary>
		static void ArtifactBuy(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerArtifactBuy>();
			foreach (var row in Children<DialogArtifactListItem>(controller.ArtifactGrid.gameObject, "DialogArtifactListItem", 3))
				AddPersistentListener(row.transform.Find("ArtifactBuyButton").GetComponent<Button>().onClick, row.OnClickArtifactBuy);
			AddPersistentListener(controller.RefrashGem.onClick, controller.OnClickArtifactListRefrashBtnGem);
			AddPersistentListener(controller.RefrashTime.onClick, controller.OnClickArtifactListRefrashBtnTime);
			AddPersistentListener(Add<Button>(Child(prefab, "CloseButton")).onClick, controller.OnClickCloseButton);
		}

		/// <summary>The destroy dialog: its first child holds the information panel; the destroy, cancel and close buttons.</summary>
		static void ArtifactDestroyPopUp(GameObject prefab)
		{
			var panel = Child(prefab, "Panel");
			panel.transform.SetAsFirstSibling();
			panel.AddComponent<ArtifactDestroyInformationPanel>();
			var controller = prefab.AddComponent<DialogControllerArtifactDestroyPopUp>();
			AddPersistentListener(Add<Button>(Child(prefab, "DestroyButton")).onClick, controller.DestroyButtonCallBack);
			AddPersistentListener(Add<Button>(Child(prefab, "CancelButton")).onClick, controller.CancleButtonCallBack);
			AddPersistentListener(Add<Button>(Child(prefab, "CloseButton")).onClick, controller.CloseButtonCallBack);
		}
	}
}
