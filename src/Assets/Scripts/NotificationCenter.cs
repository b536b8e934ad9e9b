using System;
using System.Collections.Generic;
using UnityEngine;

// Passes game events (Subject) on to their observers.
// Observe registers, Delete unregisters, Notify calls a subject's observers in the order they were added.
// SceneController.Awake calls Clear when a scene starts, dropping every observer.
public class NotificationCenter : Singleton.Normal<NotificationCenter>
{
	public enum Subject
	{
		// player currencies and properties
		PlayerProperty,
		GetGold,
		GamePropertyBuffChanged,
		UpdateNickName,
		IsRebirth,

		// heroes, party, inventory
		HeroProperty,
		GetNewHero,
		PartyProperty,
		InventoryChanged,

		// artifacts
		ArtifactAdd,
		ArtifactRemove,
		ArtifactPropertyChange,

		// tabs
		ChangeTab,
		OpenQuestTab,
		OpenPartyTab,
		OpenHeroTab,
		OpenDungeonTab,
		OpenArtifcatTab,
		OpenAdventureTab,
		OpenShopTab,
		OpenLeagueTab,

		// battle
		StageChange,
		PlayerFirstSkillShot,
		PlayerPartyEliminated,
		IntroBattleStart,
		IntroBattleEnd,
		CutsceneStarted,
		CutsceneEnded,

		// dungeon
		EnterDungeon,
		DungeonExit,
		FinishedGetDungeonReward,

		// league
		LeagueTicketChanged,
		LeagueMaintenence,
		LeagueBattleStart,
		LeagueBattleEnd,

		// adventure
		AdventureEnd,

		// shop
		BuyShopItem,
		RefreshShop,
		RevealSpecialPackage,

		// achievements, missions
		AccomplishedAchievement,
		AchievementFinish,
		AchievementDataChanged,
		CompleteDailyMission,
		CompleteWeeklyMission,
		ChangeDailyMissionData,
		ChangeWeeklyMissionData,

		// guild
		UpdateGuild,
		UpdateGuildPoint,
		UpdatedGuildMember,

		// dialogs, loading
		DialogPush,
		InGameLoadingStart,
	}

	public delegate void UpdateDelegator();

	private Dictionary<Subject, List<UpdateDelegator>> _observers = new Dictionary<Subject, List<UpdateDelegator>>();
	private Dictionary<Subject, List<Action<Vector2>>> _touchObservers = new Dictionary<Subject, List<Action<Vector2>>>();

	// Called with (kind, amount gained) when a currency grows; the currency HUD sets it for its effect.
	public Action<COST_TYPE, double> OnPropertyAdded;

	public void Observe(Subject subject, UpdateDelegator observer)
	{
		Add(_observers, subject, observer);
	}

	// An observer is registered once per subject.
	private static void Add<T>(Dictionary<Subject, List<T>> observers, Subject subject, T observer) where T : class
	{
		if (observer == null)
			return;

		List<T> list;
		if (!observers.TryGetValue(subject, out list))
		{
			list = new List<T>();
			observers[subject] = list;
		}

		if (!list.Contains(observer))
			list.Add(observer);
	}

	public void Delete(Subject subject, UpdateDelegator observer)
	{
		List<UpdateDelegator> list;
		if (observer == null || !_observers.TryGetValue(subject, out list))
			return;

		list.Remove(observer);
	}

	public void Notify(Subject subject)
	{
		List<UpdateDelegator> list;
		if (!_observers.TryGetValue(subject, out list) || list.Count == 0)
			return;

		// Walk a copy so that observers added or deleted while notifying don't break the loop;
		// an observer deleted meanwhile is not called.
		UpdateDelegator[] snapshot = list.ToArray();
		for (int i = 0; i < snapshot.Length; ++i)
		{
			if (list.Contains(snapshot[i]))
				snapshot[i]();
		}
	}

	public void ObserveTouch(Subject subject, Action<Vector2> observer)
	{
		Add(_touchObservers, subject, observer);
	}

	public void NotifyingTouch(Subject subject, Vector2 touchedPosition)
	{
		List<Action<Vector2>> list;
		if (!_touchObservers.TryGetValue(subject, out list) || list.Count == 0)
			return;

		Action<Vector2>[] snapshot = list.ToArray();
		for (int i = 0; i < snapshot.Length; ++i)
		{
			if (list.Contains(snapshot[i]))
				snapshot[i](touchedPosition);
		}
	}

	public void PropertyAdded(COST_TYPE type, double amount)
	{
		if (OnPropertyAdded != null)
			OnPropertyAdded(type, amount);
	}

	public void Clear()
	{
		_observers.Clear();
		_touchObservers.Clear();
		OnPropertyAdded = null;
	}
}
