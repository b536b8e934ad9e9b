// The options' dialogs: the recommender code dialog's reward slots.
using UnityEngine;
using static Player.Scenes;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void RegisterOptions()
		{
			Engine.RegisterPrefab("prefabs/dialog/DialogShowRecommenderCode", ShowRecommenderCode);
		}

		/// <summary>The recommender code dialog: a reward slot for each recommender reward (recommender_reward.csv has three),
		/// which its Awake collects.</summary>
		static void ShowRecommenderCode(GameObject prefab)
		{
			Children<RecommendedRewardSlot>(prefab, "RewardSlot", 3);
			prefab.AddComponent<DialogControllerShowRecommenderCode>();
		}
	}
}
