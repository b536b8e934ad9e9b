/*
 * Wires the eight tab buttons to StateController and keeps the on-screen tab's button disabled.
 * Initialize maps each tab type to its button, hooks every click to OnClickTab, and subscribes
 * RefreshTabButtons to the ChangeTab notification. A click only asks for the tab change; the
 * buttons' interactable state changes only in RefreshTabButtons, when that notification arrives.
 */
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// The bar of tab buttons under the game scene (GameSceneController.BottomNavigation): each button switches StateController to its tab;
/// the button of the tab on screen is the selected one (not interactable).
/// </summary>
public class UIComponentBottomNavigation : UIComponent
{
	public Button QuestTabButton;
	public Button PartyTabButton;
	public Button HeroTabButton;
	public Button DungeonTabButton;
	public Button ArtifactTabButton;
	public Button AdventureTabButton;
	public Button ShopTabButton;
	public Button LeagueTabButton;

	/// <summary>
	/// Keyed by tab type; a tab type missing here has no button to switch to it or to grey out.
	/// </summary>
	private Dictionary<StateController.UIComponentType, Button> _tabButtons;

	public override void Initialize()
	{
		base.Initialize();

		_tabButtons = new Dictionary<StateController.UIComponentType, Button>()
		{
			{ StateController.UIComponentType.QUEST, QuestTabButton },
			{ StateController.UIComponentType.PARTY, PartyTabButton },
			{ StateController.UIComponentType.HERO, HeroTabButton },
			{ StateController.UIComponentType.DUNGEON, DungeonTabButton },
			{ StateController.UIComponentType.ARTIFACT, ArtifactTabButton },
			{ StateController.UIComponentType.ADVENTURE, AdventureTabButton },
			{ StateController.UIComponentType.SHOP, ShopTabButton },
			{ StateController.UIComponentType.LEAGUE, LeagueTabButton },
		};

		foreach (KeyValuePair<StateController.UIComponentType, Button> tabButton in _tabButtons)
		{
			// Copied into a local so that each listener captures its own tab type.
			StateController.UIComponentType type = tabButton.Key;
			// Clears earlier listeners so that running Initialize again does not make one click
			// switch tabs twice.
			tabButton.Value.onClick.RemoveAllListeners();
			tabButton.Value.onClick.AddListener(() => OnClickTab(type));
		}

		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.ChangeTab, RefreshTabButtons);
	}

	public void OnClickTab(StateController.UIComponentType type)
	{
		UISoundController.Play(UISoundType.Tab);
		GameSceneController.StateController.ChangeUITabState(type);
	}

	private void RefreshTabButtons()
	{
		StateController.UIComponentType current = GameSceneController.StateController.CurrentUIComponentType;
		foreach (KeyValuePair<StateController.UIComponentType, Button> tabButton in _tabButtons)
		{
			// For example, with HERO current, HeroTabButton becomes non-interactable and the other
			// seven interactable; a current type not in the map leaves all eight interactable.
			tabButton.Value.interactable = tabButton.Key != current;
		}
	}
}
