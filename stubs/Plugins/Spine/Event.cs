// Stand-in for the Spine runtime's Event and EventData (Spine.Event, Spine.EventData): a named event keyed in an animation;
// never made here, since no animation keys one (AnimationState.Event is never raised).
namespace Spine
{
	public class Event
	{
		public EventData Data { get; private set; }
	}

	public class EventData
	{
		public string Name { get; private set; }
	}
}
