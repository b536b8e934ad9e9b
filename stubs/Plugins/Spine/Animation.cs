// Stand-in for the Spine runtime's Animation (Spine.Animation): an animation known by its name only, since no skeleton data is loaded.
namespace Spine
{
	/// <summary>
	/// Spine's constructor also takes the timelines and duration; here only the name is given.
	/// </summary>
	public class Animation
	{
		/// <summary>The fixed length of every animation: 1 second at timeScale 1 (the skeleton's timeScale and the entry's TimeScale scale it).</summary>
		internal const float Length = 1f;

		internal Animation(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
