// Stand-in for Spine's Unity runtime component SkeletonAnimation (Spine.Unity.SkeletonAnimation): a skeleton and its
// AnimationState, advanced each frame by Update on the scaled frame clock (Time.deltaTime * timeScale); nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonAnimation : MonoBehaviour
	{
		public string initialSkinName;

		/// <summary>Speed of every track of this skeleton.</summary>
		public float timeScale = 1f;

		[System.NonSerialized] public Spine.AnimationState state = new Spine.AnimationState();

		Skeleton _skeleton = new Skeleton(new SkeletonData());

		public Skeleton Skeleton { get { return _skeleton; } }

		/// <summary>Builds the skeleton again (with initialSkinName) and clears the tracks, raising End for what was playing.
		/// The same AnimationState is kept, with its listeners.</summary>
		public void Initialize(bool overwrite)
		{
			if (!overwrite) return;
			_skeleton = new Skeleton(new SkeletonData());
			state.ClearTracks();
		}

		void Update()
		{
			state.Update(Time.deltaTime * timeScale);
		}
	}
}
