using System.Collections.Generic;

/// <summary>
/// The game scene's main tabs: which one is on screen, and the switch between them (the bottom navigation, tips).
/// Made by GameSceneController.Awake; Initialize (from GameSceneController.Start, after every tab's Initialize) shows the first tab.
/// </summary>
public class StateController
{
	/// <summary>
	/// Also the keys of UIComponentMap and OpenTabSubjects; QUEST has no open-tab subject.
	/// </summary>
	public enum UIComponentType
	{
		QUEST,
		PARTY,
		HERO,
		DUNGEON,
		ARTIFACT,
		ADVENTURE,
		SHOP,
		LEAGUE,
	}

	// The party (the heroes' battle, their skills and levels) is on screen when the game starts;
	// the quest tab is where the first quest's tutorial sends the player later.
	private const UIComponentType FirstUIComponentType = UIComponentType.PARTY;

	// Told once the tab is on screen (the currency HUD shows the tab's own currency).
	// The quest tab tells OpenQuestTab itself in its OnEnter.
	private static readonly Dictionary<UIComponentType, NotificationCenter.Subject> OpenTabSubjects = new Dictionary<UIComponentType, NotificationCenter.Subject>()
	{
		{ UIComponentType.PARTY, NotificationCenter.Subject.OpenPartyTab },
		{ UIComponentType.HERO, NotificationCenter.Subject.OpenHeroTab },
		{ UIComponentType.DUNGEON, NotificationCenter.Subject.OpenDungeonTab },
		{ UIComponentType.ARTIFACT, NotificationCenter.Subject.OpenArtifcatTab },
		{ UIComponentType.ADVENTURE, NotificationCenter.Subject.OpenAdventureTab },
		{ UIComponentType.SHOP, NotificationCenter.Subject.OpenShopTab },
		{ UIComponentType.LEAGUE, NotificationCenter.Subject.OpenLeagueTab },
	};

	private GameSceneController _gameSceneController;

	public Dictionary<UIComponentType, UIComponent> UIComponentMap { get; private set; }

	public UIComponentType CurrentUIComponentType { get; private set; }

	/// <summary>The stage name and progress shown over the battle.</summary>
	public StageProcessivityController StageProcessivity
	{
		get { return GameScene.StageProcessivity; }
	}

	private GameSceneController GameScene
	{
		get
		{
			// Looked up once and cached; the as cast gives null outside the game scene, and
			// UpdateByPlayerData checks for that.
			if (_gameSceneController == null)
			{
				_gameSceneController = SceneController.CurrentSceneController() as GameSceneController;
			}
			return _gameSceneController;
		}
	}

	/// <summary>Maps the scene's tabs, hides all of them but the first one and shows that.</summary>
	public void Initialize()
	{
		GameSceneController scene = GameScene;
		// Every enum value must be mapped: ChangeUITabState and EnterUITab index the map and throw
		// for a missing key.
		UIComponentMap = new Dictionary<UIComponentType, UIComponent>()
		{
			{ UIComponentType.QUEST, scene.QuestUI },
			{ UIComponentType.PARTY, scene.PartyUI },
			{ UIComponentType.HERO, scene.HeroUI },
			{ UIComponentType.DUNGEON, scene.DungeonUI },
			{ UIComponentType.ARTIFACT, scene.ArtifactUI },
			{ UIComponentType.ADVENTURE, scene.AdventureUI },
			{ UIComponentType.SHOP, scene.ShopUI },
			{ UIComponentType.LEAGUE, scene.LeagueUI },
		};

		foreach (KeyValuePair<UIComponentType, UIComponent> tab in UIComponentMap)
		{
			// Only the first tab stays active here.
			if (tab.Key != FirstUIComponentType)
			{
				tab.Value.gameObject.SetActive(false);
			}
		}

		// Entered directly, with no OnExit: until now CurrentUIComponentType holds the enum's
		// default, QUEST.
		EnterUITab(FirstUIComponentType);
	}

	/// <summary>Leaves the tab on screen (OnExit) and enters the given one (OnEnter); nothing when it is already on screen.</summary>
	public void ChangeUITabState(UIComponentType type)
	{
		// A null map means Initialize has not run; the same type would otherwise exit and re-enter
		// its own tab.
		if (UIComponentMap == null || type == CurrentUIComponentType)
		{
			return;
		}

		// The old tab exits before the new one's OnEnter.
		UIComponentMap[CurrentUIComponentType].OnExit();
		EnterUITab(type);
	}

	/// <summary>Player data changed (gold, ancient coin): the currency HUD and the party tab's level-up button follow.</summary>
	public void UpdateByPlayerData()
	{
		GameSceneController scene = GameScene;
		if (scene == null)
		{
			return;
		}

		UIComponentPlayerProperties playerProperties = scene.PlayerProperty as UIComponentPlayerProperties;
		if (playerProperties != null)
		{
			playerProperties.UpdateByPlayerData();
		}

		// The party tab prices its level-ups from the party's first hero: only with a party.
		UIComponentPartyTab partyTab = scene.PartyUI as UIComponentPartyTab;
		int[] partyMemberIDs = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList;
		if (partyTab != null && partyMemberIDs != null && partyMemberIDs.Length > 0)
		{
			partyTab.UpdateByPlayerData();
		}
	}

	private void EnterUITab(UIComponentType type)
	{
		// Set before ChangeTab is told, so listeners read the new tab.
		CurrentUIComponentType = type;
		Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.ChangeTab);

		// OnEnter runs before the open-tab subject, so the currency HUD sees the tab already
		// entered.
		UIComponentMap[type].OnEnter();

		NotificationCenter.Subject openTabSubject;
		// QUEST is absent from the map; the quest tab tells its own subject.
		if (OpenTabSubjects.TryGetValue(type, out openTabSubject))
		{
			Singleton.Normal<NotificationCenter>.Instance.Notify(openTabSubject);
		}
	}
}
