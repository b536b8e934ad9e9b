// Stand-in for the Spine runtime's AnimationState (Spine.AnimationState): the tracks of a skeleton, each playing one
// animation for a fixed length on the frame clock, raising Complete at each end (each loop) and End when replaced or cleared.
using System.Collections.Generic;

namespace Spine
{
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		// Frame steps add up in floats (ten steps of 0.1 make 0.99999994): an end this close counts as reached.
		const float Epsilon = 1e-4f;

		readonly List<TrackEntry> _tracks = new List<TrackEntry>();

		// No skeleton data is loaded, so no animation keys an event and Event is never raised (CS0067).
#pragma warning disable 0067
		/// <summary>An event keyed in the animation's timeline: never raised here (see above).</summary>
		public event TrackEntryEventDelegate Event;
#pragma warning restore 0067

		/// <summary>The animation reached its end: once for a one-shot track, at the end of each loop for a looping one.</summary>
		public event TrackEntryDelegate Complete;

		/// <summary>The entry left its track: replaced by SetAnimation, or cleared when the skeleton is initialized again.</summary>
		public event TrackEntryDelegate End;

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
		}

		/// <summary>Plays the named animation on the track from its start, ending the one that played there.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			while (_tracks.Count <= trackIndex) _tracks.Add(null);
			var previous = _tracks[trackIndex];
			var entry = new TrackEntry(trackIndex, new Animation(animationName), loop);
			_tracks[trackIndex] = entry;
			if (previous != null) RaiseEnd(previous);
			return entry;
		}

		/// <summary>Advances every track by delta seconds (already scaled by the skeleton's timeScale) times the entry's TimeScale.</summary>
		internal void Update(float delta)
		{
			foreach (var entry in _tracks.ToArray())
			{
				if (entry == null) continue;
				entry._trackTime += delta * entry.TimeScale;
				float end = entry.animationEnd;
				if (end <= 0f) continue;
				while (IsCurrent(entry) && (entry._loop || entry._completions == 0) && entry._trackTime + Epsilon >= end * (entry._completions + 1))
				{
					entry._completions++;
					var complete = Complete;
					if (complete != null) complete(entry);
				}
			}
		}

		/// <summary>Empties every track, raising End for each entry that was playing.</summary>
		internal void ClearTracks()
		{
			var ended = _tracks.ToArray();
			_tracks.Clear();
			foreach (var entry in ended)
				if (entry != null) RaiseEnd(entry);
		}

		bool IsCurrent(TrackEntry entry)
		{
			return entry._trackIndex < _tracks.Count && _tracks[entry._trackIndex] == entry;
		}

		void RaiseEnd(TrackEntry entry)
		{
			var end = End;
			if (end != null) end(entry);
		}
	}
}
