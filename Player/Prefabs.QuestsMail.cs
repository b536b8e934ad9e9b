// The prefabs of the achievement and mail dialogs: their lists' rows and their buttons' and tabs' wiring.
using UnityEngine;
using static Player.Scenes;
using static UnityEditor.Events.UnityEventTools;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void RegisterQuestsMail()
		{
			Engine.RegisterPrefab("prefabs/dialog/DialogAchievement", Achievement);
			Engine.RegisterPrefab("prefabs/dialog/DialogMailBox", MailBox);
			Engine.RegisterPrefab("prefabs/dialog/DialogMailDetail", MailDetail);
			Engine.RegisterPrefab("prefabs/dialog/DialogDailyAttendance", DailyAttendance);
		}

		/// <summary>The daily attendance: the tab menu (on its own bar, with the monthly grid's toggle) and the monthly grid, a
		/// day a row, each with the mark of a day taken.</summary>
		static void DailyAttendance(GameObject prefab)
		{
			var dialog = prefab.AddComponent<DialogControllerDailyAttendance>();
			dialog.TabMenu.transform.SetParent(Child(prefab, "TabBar").transform, false);
			Label(Add<UnityEngine.UI.Toggle>(Child(dialog.TabMenu, "Monthly")));
			for (int day = 0; day < 31; day++)
				Child(Add<DailyRewardListItem>(Child(dialog.Monthly, "Day" + (day + 1))).RewardedItemPanel, "CheckImage");
		}

		/// <summary>The achievements: the three tabs' toggles wired to their callbacks (one tab bar), a row in each tab's list.</summary>
		static void Achievement(GameObject prefab)
		{
			var dialog = prefab.AddComponent<DialogControllerAchievement>();
			AddPersistentListener(dialog.AchievementToggle.onValueChanged, dialog.AchievementToggleCallback);
			AddPersistentListener(dialog.DailyMissionToggle.onValueChanged, dialog.DailyMissionToggleCallback);
			AddPersistentListener(dialog.WeeklyMissionToggle.onValueChanged, dialog.WeeklyMissionToggleCallback);
			TabBar(dialog.AchievementToggle, dialog.DailyMissionToggle, dialog.WeeklyMissionToggle);
			Add<AchievementListItem>(Child(dialog.AchievementScroll.content.gameObject, "AchievementListItem"));
			Add<MissionListItem>(Child(dialog.DailyMissionScroll.content.gameObject, "MissionListItem"));
			Add<MissionListItem>(Child(dialog.WeeklyMissionScroll.content.gameObject, "MissionListItem"));
		}

		/// <summary>The mailbox: a row in its list, and "receive all" wired.</summary>
		static void MailBox(GameObject prefab)
		{
			var dialog = prefab.AddComponent<DialogControllerMailBox>();
			Add<MailBoxListItem>(Child(dialog.MailListScroll.content.gameObject, "MailBoxListItem"));
			AddPersistentListener(dialog.RecieveAllButton.onClick, dialog.RecieveAllCallback);
		}

		/// <summary>A mail's detail: its claim button wired.</summary>
		static void MailDetail(GameObject prefab)
		{
			var dialog = prefab.AddComponent<DialogControllerMailDetail>();
			AddPersistentListener(dialog.GetRewardButton.onClick, dialog.OnClickGetReward);
		}
	}
}
