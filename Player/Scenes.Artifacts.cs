// The game scene's artifact tab, as the scene file holds it: the owned artifacts' list in its scroll view, with the row
// prefab it makes a row of each, and the buy and slot buttons wired to the tab.
using UnityEngine;
using UnityEngine.UI;
using static UnityEditor.Events.UnityEventTools;

namespace Player
{
	public static partial class Scenes
	{
		static partial void BuildArtifacts(GameObject canvas)
		{
			var tab = canvas.transform.Find("ArtifactTab").GetComponent<UIComponentArtifactTab>();
			// the list is the content of a scroll view, whose velocity the tab resets
			var scrollView = Child(tab.gameObject, "ArtifactScrollView");
			tab.ArtifactScroll.SetParent(scrollView.transform, false);
			scrollView.AddComponent<ScrollRect>().content = tab.ArtifactScroll;
			Object.DestroyImmediate(tab.PrefabArtifactListItem);
			tab.PrefabArtifactListItem = Resources.Load<GameObject>(Prefabs.ArtifactListItemPath);
			AddPersistentListener(tab.ArtifacBuyButton.onClick, tab.OnClickArtifactMakeBtn);
			AddPersistentListener(tab.ArtifactSlotIncreaseButton.onClick, tab.OnClickArtifactSlotIncrease);
		}
	}
}
