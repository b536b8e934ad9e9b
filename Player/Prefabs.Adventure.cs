// The adventure prefabs: the adventure tab's row, and the dispatch, info and reward dialogs with their buttons' wiring,
// the dispatch's hero list row and the reward dialog's reward slot.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static Player.Scenes;

namespace Player
{
	public static partial class Prefabs
	{
		/// <summary>The adventure tab's row prefab (the tab's PrefabAdventureListItem).</summary>
		internal const string AdventureListItemPath = "prefabs/ui/AdventureListItem";

		static partial void RegisterAdventure()
		{
			// The row goes under the path constant so that the adventure tab and this registration
			// name the same prefab.
			Engine.RegisterPrefab(AdventureListItemPath, AdventureRow);
			Engine.RegisterPrefab("prefabs/dialog/DialogAdventureDispatch", AdventureDispatch);
			Engine.RegisterPrefab("prefabs/dialog/DialogAdventureInfo", AdventureInfo);
			Engine.RegisterPrefab("prefabs/dialog/DialogAdventureReward", AdventureReward);
		}

		/// <summary>A row: its button wired to the row.</summary>
		static void AdventureRow(GameObject prefab)
		{
			var row = prefab.AddComponent<AdventureListItem>();
			// A persistent listener is saved into the prefab asset, so every copy of the row comes
			// with its click already wired.
			UnityEventTools.AddPersistentListener(row.AdventureBtn.onClick, row.OnClickBtn);
		}

		/// <summary>The dispatch dialog: the hero selector's list holds a hero slot row; the close button.</summary>
		static void AdventureDispatch(GameObject prefab)
		{
			var dialog = prefab.AddComponent<DialogControllerAdventureDispatch>();
			// The path must exist in the prefab: if Find returns null, reading gameObject throws.
			Add<HeroSlotBetter>(Child(prefab.transform.Find("_selector/_scroll/content").gameObject, "HeroSlot"));
			UnityEventTools.AddPersistentListener(Add<Button>(Child(prefab, "CloseButton")).onClick, dialog.OnClickCloseButton);
		}

		/// <summary>The info dialog: the finish-now and close buttons.</summary>
		static void AdventureInfo(GameObject prefab)
		{
			var dialog = prefab.AddComponent<DialogControllerAdventureInfo>();
			UnityEventTools.AddPersistentListener(Add<Button>(Child(prefab, "CompleteNowButton")).onClick, dialog.AdventureCompleteNowBtn);
			UnityEventTools.AddPersistentListener(Add<Button>(Child(prefab, "CloseButton")).onClick, dialog.OnClickCloseButton);
		}

		/// <summary>The reward dialog: the main and the final reward's slots, each with its icon; the confirm button.</summary>
		static void AdventureReward(GameObject prefab)
		{
			var dialog = prefab.AddComponent<DialogControllerAdventureReward>();
			// Index 0 is the main reward and index 1 the final one; the dialog indexes the slots
			// in this order.
			dialog.Rewards = new[] { Child(prefab, "Reward0"), Child(prefab, "Reward1") };
			// ConvertAll keeps the order, so IconImage[i] is always the icon of Rewards[i].
			dialog.IconImage = System.Array.ConvertAll(dialog.Rewards, reward => Add<Image>(Child(reward, "Icon")));
			// Confirm only closes the dialog, through the same handler as a close button.
			UnityEventTools.AddPersistentListener(Add<Button>(Child(prefab, "ConfirmButton")).onClick, dialog.OnClickCloseButton);
		}
	}
}
