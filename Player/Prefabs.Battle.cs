// The battle's dialogs: the player-skill info and the angel's offer, their texts and their buttons' wiring.
using UnityEngine;
using UnityEngine.UI;
using static Player.Scenes;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void RegisterBattle()
		{
			Engine.RegisterPrefab("prefabs/dialog/DialogPlayerSkillInfo", PlayerSkillInfo);
			Engine.RegisterPrefab("prefabs/dialog/DialogAngelReward", AngelReward);
		}

		/// <summary>The player-skill info: a name and a description a skill, and the close button.</summary>
		static void PlayerSkillInfo(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerPlayerSkillInfo>();
			controller.PlayerSkillNameTexts = Children<Text>(prefab, "PlayerSkillName", 3);
			controller.PlayerSkillDescriptionTexts = Children<Text>(prefab, "PlayerSkillDescription", 3);
			controller.CloseButtonText = ButtonWithLabel(prefab, controller.CloseButtonText, "CloseButton", controller.OnClickButton);
		}

		/// <summary>The angel's offer: its texts, and the confirm and cancel buttons with their labels.</summary>
		static void AngelReward(GameObject prefab)
		{
			var controller = prefab.AddComponent<DialogControllerAngelRewardAdvertisement>();
			controller.ConfirmText = ButtonWithLabel(prefab, controller.ConfirmText, "ConfirmButton", controller.OnClickConfirm);
			controller.CancelText = ButtonWithLabel(prefab, controller.CancelText, "CancelButton", controller.OnClickCancel);
		}

		/// <summary>A button wired to the method, and its label (in place of the label the loader made for the field).</summary>
		static Text ButtonWithLabel(GameObject prefab, Text loaderMade, string name, UnityEngine.Events.UnityAction method)
		{
			Object.DestroyImmediate(loaderMade.gameObject);
			var button = Add<Button>(Child(prefab, name));
			UnityEditor.Events.UnityEventTools.AddPersistentListener(button.onClick, method);
			return Add<Text>(Child(button.gameObject, "Text"));
		}
	}
}
