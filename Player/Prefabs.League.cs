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
		}

		/// <summary>A list's row template: a hidden part of the prefab carrying the row's script.</summary>
		static T Template<T>(GameObject template) where T : Component
		{
			var row = template.GetComponent<T>() ?? template.AddComponent<T>();
			template.SetActive(false);
			return row;
		}

		/// <summary>The duel lobby: the hero slot both parties' panels copy.</summary>
		static void SelectedLeagueInfo(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerSelectedLeagueInfo>();
			Template<HeroSlotBetter>(controller.HeroSlotPrefab);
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
		}
	}
}
