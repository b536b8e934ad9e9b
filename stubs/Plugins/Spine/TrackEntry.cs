// Stand-in for the Spine runtime's TrackEntry (Spine.TrackEntry): one animation playing on a track of an AnimationState.
namespace Spine
{
	public class TrackEntry
	{
		internal readonly int _trackIndex;
		internal readonly bool _loop;
		internal float _trackTime;
		internal int _completions;

		internal TrackEntry(int trackIndex, Animation animation, bool loop)
		{
			_trackIndex = trackIndex;
			Animation = animation;
			_loop = loop;
			animationEnd = Animation.Length;
		}

		public Animation Animation { get; private set; }

		/// <summary>Seconds from the animation's start to its end (unscaled): every animation lasts Animation.Length.</summary>
		public float animationEnd;

		/// <summary>Speed of this entry, on top of the skeleton's timeScale.</summary>
		public float TimeScale { get; set; } = 1f;
	}
}
