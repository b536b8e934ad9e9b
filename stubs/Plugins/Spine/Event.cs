// Stand-in for the Spine runtime's Event and EventData (Spine.Event, Spine.EventData): a named event keyed in an animation.
namespace Spine
{
	public class Event
	{
		public Event(EventData data)
		{
			Data = data;
		}

		public EventData Data { get; private set; }
	}

	public class EventData
	{
		public EventData(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
