// The options' dialogs: the recommender code dialog's reward slots; the screen saver's panel and its drifting text.
using UnityEngine;
using static Player.Scenes;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void RegisterOptions()
		{
			Engine.RegisterPrefab("prefabs/dialog/DialogShowRecommenderCode", ShowRecommenderCode);
			Engine.RegisterPrefab("prefabs/dialog/DialogScreenSaverPopUp", ScreenSaverPopUp);
		}

		/// <summary>The recommender code dialog: a reward slot for each recommender reward (recommender_reward.csv has three),
		/// which its Awake collects.</summary>
		static void ShowRecommenderCode(GameObject prefab)
		{
			Children<RecommendedRewardSlot>(prefab, "RewardSlot", 3);
			prefab.AddComponent<DialogControllerShowRecommenderCode>();
		}

		/// <summary>The screen saver: its first child is the panel the text drifts over, and the text (the copies' original)
		/// lies in it.</summary>
		static void ScreenSaverPopUp(GameObject prefab)
		{
			var panel = Child(prefab, "ImagePanel");
			var text = Add<ScreenSaverPopText>(Child(panel, "ScreenSaverText"));
			var controller = prefab.AddComponent<DialogControllerScreenSaverPopUp>();
			Object.DestroyImmediate(controller.ScreenSaverText.gameObject);
			controller.ScreenSaverText = text;
		}
	}
}
