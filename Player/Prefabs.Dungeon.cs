// The dungeon's dialogs: the caution popup's trait rows and its close button.
using UnityEngine;
using UnityEngine.UI;
using static Player.Scenes;
using static UnityEditor.Events.UnityEventTools;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void RegisterDungeon()
		{
			Engine.RegisterPrefab("prefabs/dialog/DialogDungeonCaution", DungeonCaution);
		}

		/// <summary>The caution popup: three trait rows (icon, name, description) and the confirm button wired to close it.</summary>
		static void DungeonCaution(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerDungeonCaution>();
			const int Rows = 3;
			controller.SkillSet = new GameObject[Rows];
			controller.SkillIconImages = new Image[Rows];
			controller.SkillNameTexts = new Text[Rows];
			controller.SkillDescriptionTexts = new Text[Rows];
			for (int i = 0; i < Rows; i++)
			{
				var row = controller.SkillSet[i] = Child(prefab, "Skill" + i);
				controller.SkillIconImages[i] = Add<Image>(Child(row, "Icon"));
				controller.SkillNameTexts[i] = Add<Text>(Child(row, "Name"));
				controller.SkillDescriptionTexts[i] = Add<Text>(Child(row, "Description"));
			}
			AddPersistentListener(Add<Button>(Child(prefab, "ConfirmButton")).onClick, controller.OnClickClose);
		}
	}
}
