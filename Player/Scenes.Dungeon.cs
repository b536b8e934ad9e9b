// The game scene's dungeon tab: its buttons and its auto-entry toggle, wired in the inspector to the tab's methods.
using UnityEngine;
using UnityEngine.UI;
using static UnityEditor.Events.UnityEventTools;

namespace Player
{
	public static partial class Scenes
	{
		static partial void BuildDungeon(GameObject canvas)
		{
			var tab = canvas.transform.Find("DungeonTab").GetComponent<UIComponentDungeonTab>();
			AddPersistentListener(Add<Button>(Child(tab.gameObject, "DungeonEnterButton")).onClick, tab.OnClickDungeonEnter);
			AddPersistentListener(Add<Button>(Child(tab.gameObject, "MakePartyButton")).onClick, tab.OnClickPartyMakeBtn);
			AddPersistentListener(Add<Button>(Child(tab.gameObject, "CautionButton")).onClick, tab.OnClickShowCaution);
			var toggle = tab.transform.Find("AutoEnterToggle").GetComponent<Toggle>();
			AddObjectPersistentListener<Toggle>(toggle.onValueChanged, tab.PressAutoEnterToggleButton, toggle);
		}
	}
}
