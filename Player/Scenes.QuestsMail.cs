// The game scene's quest tab, as the scene file wires it: its auto buttons (gold, gems) and its rows' buttons (collect,
// level up x1/x10/x100, the row itself for the detail popup). The top navigation wires its mailbox and achievement
// buttons itself (UIComponentTopNavigation.Initialize).
using UnityEngine;
using UnityEngine.UI;
using static UnityEditor.Events.UnityEventTools;

namespace Player
{
	public static partial class Scenes
	{
		static partial void BuildQuestsMail(GameObject canvas)
		{
			var quest = canvas.GetComponentInChildren<UIComponentQuestTab>(true);
			AddPersistentListener(quest._autoGoldBtn.onClick, quest.OnClickAutoButton);
			AddPersistentListener(quest._autoGemBtn.onClick, quest.OnClickAutoGemButton);
			foreach (var row in quest._scrollRect.content.GetComponentsInChildren<QuestListItem>(true))
			{
				AddPersistentListener(row._questBtn.onClick, row.OnClickQuestImg);
				AddPersistentListener(row._questUpgradeBtn.onClick, row.OnClickUpgradeBtn);
				AddPersistentListener(row._questUpgradeBtnTen.onClick, row.OnClickUpgradeTen);
				AddPersistentListener(row._questUpgradeBtnHundred.onClick, row.OnClickUpgradeHundred);
				AddPersistentListener(row.gameObject.AddComponent<Button>().onClick, row.QuestListItemTabCallBack);
			}
		}
	}
}
