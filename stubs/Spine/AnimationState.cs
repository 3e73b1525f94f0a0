// Stand-in for the Spine runtime's AnimationState: tracks of playing animations that advance with
// time, apply to a skeleton, and raise completion and keyed events.
namespace Spine {
	public class AnimationStateData {
		public SkeletonData SkeletonData { get; private set; }
		public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
	}

	public class TrackEntry {
		public Animation Animation;
		public bool Loop;
		public float TimeScale = 1f, Time, EndTime;
		internal float lastTime = -1f;
	}

	/// <summary>
	/// Only keyed and completion events are raised here, while Spine's AnimationState also raises
	/// Start and End for each entry.
	/// </summary>
	public class AnimationState {
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
		public event EventDelegate Event;
		// Raised when a track passes the end of its animation (each loop, for looping tracks).
		public event CompleteDelegate Complete;

		public AnimationStateData Data { get; private set; }
		public ExposedList<TrackEntry> Tracks = new ExposedList<TrackEntry>();
		public float TimeScale = 1f;
		readonly ExposedList<Event> events = new ExposedList<Event>();

		public AnimationState(AnimationStateData data) { Data = data; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop, float timeScale = 1f) {
			while (Tracks.Count <= trackIndex) Tracks.Add(null);
			var animation = Data.SkeletonData.FindAnimation(animationName);
			var entry = new TrackEntry { Animation = animation, Loop = loop, TimeScale = timeScale, EndTime = animation.Duration };
			// The new entry replaces the old one at once, with no mixing from the previous
			// animation, which Spine's AnimationState does when a mix duration is set.
			Tracks.Items[trackIndex] = entry;
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex) => trackIndex < Tracks.Count ? Tracks.Items[trackIndex] : null;

		public void ClearTrack(int trackIndex) { if (trackIndex < Tracks.Count) Tracks.Items[trackIndex] = null; }

		public void ClearTracks() { for (int i = 0; i < Tracks.Count; i++) Tracks.Items[i] = null; }

		// A non-looping track that was already at its end is cleared; the others advance.
		public void Update(float delta) {
			delta *= TimeScale;
			for (int i = 0; i < Tracks.Count; i++) {
				TrackEntry entry = Tracks.Items[i];
				if (entry == null) continue;
				float before = entry.Time, end = entry.EndTime;
				if (!entry.Loop && before >= end) { ClearTrack(i); continue; }
				entry.Time += delta * entry.TimeScale;
				bool completed = entry.Loop ? end > 0f && (int)(entry.Time / end) > (int)(before / end) : entry.Time >= end;
				if (completed && Complete != null) Complete(this, i, end > 0f ? (int)(entry.Time / end) : 1);
			}
		}

		public void Apply(Skeleton skeleton) {
			for (int i = 0; i < Tracks.Count; i++) {
				TrackEntry entry = Tracks.Items[i];
				if (entry == null) continue;
				events.Count = 0;
				entry.Animation.Apply(skeleton, entry.lastTime, entry.Time, entry.Loop, events);
				entry.lastTime = entry.Time;
				for (int e = 0; e < events.Count; e++)
					if (Event != null) Event(this, i, events.Items[e]);
			}
		}
	}
}
