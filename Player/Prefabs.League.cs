// The league's dialogs, as their prefab files hold them: the templates of their lists (hero slots, rows) are hidden
// parts of the prefab that the dialog's code copies; the arrays the dialogs index.
using UnityEngine;
using static Player.Scenes;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void RegisterLeague()
		{
			Engine.RegisterPrefab("prefabs/dialog/DialogSelectedLeagueInfo", SelectedLeagueInfo);
			Engine.RegisterPrefab("prefabs/dialog/DialogLeagueBattle", LeagueBattle);
			Engine.RegisterPrefab("prefabs/dialog/DialogShowLeagueBattleResult", LeagueBattleResult);
			Engine.RegisterPrefab("prefabs/dialog/DialogShowLeagueRanking", LeagueRanking);
			Engine.RegisterPrefab("prefabs/dialog/DialogShowLeagueHistory", LeagueHistory);
			Engine.RegisterPrefab("prefabs/dialog/DialogShowLeagueReward", LeagueReward);
			Engine.RegisterPrefab("prefabs/dialog/DialogPartyInfo", PartyInfo);
		}

		/// <summary>A list's row template: a hidden part of the prefab carrying the row's script.</summary>
		static T Template<T>(GameObject template) where T : Component
		{
			// Reuses the script when the prefab already has one, so a second call never adds a
			// duplicate component.
			var row = template.GetComponent<T>();
			if (row == null)
				row = template.AddComponent<T>();
			// Hidden so that only the dialog's copies show; the template itself never appears.
			template.SetActive(false);
			return row;
		}

		/// <summary>The duel lobby: the hero slot both parties' panels copy (with its hidden check mark).</summary>
		static void SelectedLeagueInfo(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerSelectedLeagueInfo>();
			// The slot comes from the controller's own field, so the prefab must already reference
			// it.
			var slot = Template<HeroSlotBetter>(controller.HeroSlotPrefab);
			// The check mark is a template of its own, hidden in the slot until a copy shows it.
			Template<UnityEngine.UI.Image>(slot.CheckImagePrefab);
		}
	
		/// <summary>The duel's HUD: the damage meter rows of both sides.</summary>
		static void LeagueBattle(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerLeagueBattleInfo>();
			Template<LeagueBattleDamageMeterList>(controller.PlayerDamagePrefab.gameObject);
			Template<LeagueBattleDamageMeterList>(controller.EnemyDamagePrefab.gameObject);
		}

		/// <summary>The duel's result: the damage rows of both sides.</summary>
		static void LeagueBattleResult(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerLeagueBattleResult>();
			Template<LeagueBattleDamageResult>(controller.PlayerDamagePrefab.gameObject);
			Template<LeagueBattleDamageResult>(controller.EnemyDamagePrefab.gameObject);
			// The colours the controller uses for a rise and for a fall.
			controller.diffUpColor = Color.green;
			controller.diffDownColor = Color.red;
			// the chest: waiting to be opened, then open
			controller.rewardWait.transform.SetParent(controller.rewardNode.transform, false);
			controller.rewardOpen.transform.SetParent(controller.rewardNode.transform, false);
			// Both chest states sit under rewardNode, so hiding the node hides both until the
			// result shows it.
			controller.rewardNode.SetActive(false);
		}

		/// <summary>A scrolled list's row, the first of its content: the row's script, its button wired to the tap method.</summary>
		static void Row<T>(UIScrollRect scroll, System.Func<T, UnityEngine.Events.UnityAction> tap) where T : Component
		{
			// The row is named after its script's type, e.g. LeagueRankingListItem.
			var row = Child(scroll.content.gameObject, typeof(T).Name);
			var button = row.AddComponent<UnityEngine.UI.Button>();
			// The tap delegate gets this row's script, so the saved listener calls that instance's
			// method.
			UnityEditor.Events.UnityEventTools.AddPersistentListener(button.onClick, tap(Add<T>(row)));
		}

		/// <summary>The ranking and hall of fame: its rows, each opening the player's party.</summary>
		static void LeagueRanking(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerLeagueRankingInfo>();
			// the player's own row, which the hall of fame hides
			foreach (var text in new[] { controller.UserRankingText, controller.UserNickNameText, controller.UserELOText, controller.UserRecordText })
				text.transform.SetParent(controller.UserInfo.transform, false);
			Row<LeagueRankingListItem>(controller.RankingScrollRect, row => row.OnClickRanker);
		}

		/// <summary>The duel history: its rows, each opening the opponent's party.</summary>
		static void LeagueHistory(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerShowLeagueBattleHistory>();
			Row<LeagueBattleHistoryListItem>(controller.HistoryScroll, row => row.OnClickRanker);
		}

		/// <summary>The league's rewards: a row a rank reward.</summary>
		static void LeagueReward(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerShowLeagueReward>();
			// The dialog indexes RewardLists, so this count is how many reward rows it has.
			controller.RewardLists = Children<LeagueRewardListItem>(prefab, "RewardList", 5);
		}

		/// <summary>A league player's party: a slot a hero of the largest party.</summary>
		static void PartyInfo(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerPartyInfo>();
			// Five slots, indexed by the dialog as HeroSlots[i].
			controller.HeroSlots = Children<HeroSlot>(prefab, "HeroSlot", 5);
		}
	}
}
