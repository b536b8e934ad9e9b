// The battle's part of the game scene: the touch area over the battlefield, the party tab's player-skill sounds and
// info button, and the fade alert of its disabled "Level Up All" button.
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void BuildBattle(GameObject canvas)
		{
			// the battlefield behind the tabs takes the taps that thunderbolt turns into strikes
			var touchArea = Child(canvas, "TouchScreenGameArea");
			touchArea.transform.SetAsFirstSibling();
			touchArea.AddComponent<UnityEngine.UI.Image>();
			touchArea.AddComponent<TouchScreenGameArea>();

			var party = Object.FindObjectOfType<UIComponentPartyTab>();
			foreach (var image in party.PlayerSkills) image.gameObject.AddComponent<AudioSource>();
			var info = Add<UnityEngine.UI.Button>(Child(party.gameObject, "PlayerSkillInfoButton"));
			UnityEditor.Events.UnityEventTools.AddPersistentListener(info.onClick, party.OnClickShowPlayerSkillInfo);

			// pressed while it is off, "Level Up All" says why
			var alert = party.AllLevelUpBtn.gameObject.AddComponent<PointerDownEventFadeAlert>();
			typeof(PointerDownEventFadeAlert).GetField("key", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(alert, "err_not_enough_gold");
		}
	}
}
