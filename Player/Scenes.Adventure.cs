// The adventure tab's part of the game scene: its list scrolls (the grid is a scroll view's content), its rows are the
// adventure row prefab, and its refresh and add-slot buttons are wired to the tab.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static partial void BuildAdventure(GameObject canvas)
		{
			var tab = canvas.transform.Find("AdventureTab").GetComponent<UIComponentAdventureTab>();
			var scroll = Add<ScrollRect>(Child(tab.gameObject, "AdventureScroll"));
			tab.AdventureListGrid.SetParent(scroll.transform, false);
			scroll.content = tab.AdventureListGrid;
			Object.DestroyImmediate(tab.PrefabAdventureListItem);
			tab.PrefabAdventureListItem = Resources.Load<GameObject>(Prefabs.AdventureListItemPath);
			UnityEventTools.AddPersistentListener(tab.ListRefreshBtn.onClick, tab.OnClickListRefresh);
			UnityEventTools.AddPersistentListener(tab.AddMaxSlotBtn.onClick, tab.OnClickAddSlotBtn);
		}
	}
}
