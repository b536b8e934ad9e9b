// The game scene's part of the inventory: the hero tab's inventory sub-tab, as the scene file holds it.
using System.Linq;
using Ignite.DataBind.HUD;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>The inventory sub-tab under the hero tab: its view binds HUDContext's HeroTab.Inventory (the tabs'
		/// data-bound parts hang on HUDContext: the scene's holder of it, or the hero tab's own), with the grid of its
		/// slots, one row prefab a slot, and the buttons of the sort mode (a sort each) and of the select-all mode (a
		/// grade each).</summary>
		static partial void BuildItems(GameObject canvas)
		{
			var heroTab = canvas.transform.Find("HeroTab").gameObject;
			if (!canvas.GetComponentsInChildren<ContextHolder>(true).Any(h => h.Context is HUDContext))
				heroTab.AddComponent<ContextHolder>().Context = new HUDContext();
			var inventory = Prefabs.Part(heroTab, "HeroTab.Inventory", "Inventory");
			Prefabs.List(inventory, "Items", Prefabs.SlotRow);
			foreach (var sort in System.Enum.GetNames(typeof(SortType))) Prefabs.Command(inventory, "Sort" + sort, "OnSortButtonClicked", sort);
			for (int grade = 1; grade <= 6; grade++) Prefabs.Command(inventory, "SelectAllGrade" + grade, "OnSelectAllButtonClicked", grade.ToString());
		}
	}
}
