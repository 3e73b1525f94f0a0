// Stand-in for the Spine runtime's animations and timelines: keyed bone values with linear,
// stepped or Bezier curves between keys, and keyed events.
using System;

namespace Spine {
	public interface Timeline {
		void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);
	}

	public class Animation {
		public string Name { get; private set; }
		public float Duration { get; set; }
		public ExposedList<Timeline> Timelines { get; private set; }

		public Animation(string name, ExposedList<Timeline> timelines, float duration) {
			Name = name;
			Timelines = timelines;
			Duration = duration;
		}

		// Poses the skeleton at time; a looping animation wraps time into its duration.
		public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events, float alpha = 1f) {
			if (loop && Duration != 0f) {
				time %= Duration;
				if (lastTime > 0f) lastTime %= Duration;
			}
			foreach (var timeline in Timelines) timeline.Apply(skeleton, lastTime, time, events, alpha);
		}

		// Index of the first key (keys are step floats apart) whose time is after target.
		internal static int binarySearch(float[] values, float target, int step) {
			int low = 0, high = values.Length / step - 1;
			while (low < high) {
				int mid = (low + high) / 2;
				if (values[mid * step] <= target) low = mid + 1; else high = mid;
			}
			return low * step;
		}
	}

	public abstract class CurveTimeline : Timeline {
		const float LINEAR = 0f, STEPPED = 1f, BEZIER = 2f;
		// Per segment between two keys: type, then Bezier control points cx1, cy1, cx2, cy2.
		readonly float[] curves;

		protected CurveTimeline(int frameCount) { curves = new float[Math.Max(0, frameCount - 1) * 5]; }

		public void SetLinear(int frameIndex) { curves[frameIndex * 5] = LINEAR; }
		public void SetStepped(int frameIndex) { curves[frameIndex * 5] = STEPPED; }

		// A Bezier from (0,0) to (1,1) with the two control points given, each in 0..1.
		public void SetCurve(int frameIndex, float cx1, float cy1, float cx2, float cy2) {
			int i = frameIndex * 5;
			curves[i] = BEZIER;
			curves[i + 1] = cx1; curves[i + 2] = cy1; curves[i + 3] = cx2; curves[i + 4] = cy2;
		}

		public float GetCurvePercent(int frameIndex, float percent) {
			percent = Math.Clamp(percent, 0f, 1f);
			int i = frameIndex * 5;
			if (curves[i] == LINEAR) return percent;
			if (curves[i] == STEPPED) return 0f;
			// Finds the curve parameter whose x is percent (x rises with it), then returns its y.
			float lo = 0f, hi = 1f, s = percent;
			for (int n = 0; n < 24; n++) {
				s = (lo + hi) * 0.5f;
				if (Bezier(s, curves[i + 1], curves[i + 3]) < percent) lo = s; else hi = s;
			}
			return Bezier(s, curves[i + 2], curves[i + 4]);
		}

		static float Bezier(float s, float c1, float c2) {
			float u = 1f - s;
			return 3f * u * u * s * c1 + 3f * u * s * s * c2 + s * s * s;
		}

		public abstract void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);
	}

	// Keys of time, x, y; x and y are added to the bone's setup position.
	public class TranslateTimeline : CurveTimeline {
		public const int ENTRIES = 3;
		protected const int PREV_TIME = -3, PREV_X = -2, PREV_Y = -1;
		protected const int X = 1, Y = 2;
		internal int boneIndex;
		internal float[] frames;

		public int BoneIndex { get { return boneIndex; } set { boneIndex = value; } }
		public float[] Frames => frames;

		public TranslateTimeline(int frameCount) : base(frameCount) { frames = new float[frameCount * ENTRIES]; }

		public void SetFrame(int frameIndex, float time, float x, float y) {
			frameIndex *= ENTRIES;
			frames[frameIndex] = time;
			frames[frameIndex + X] = x;
			frames[frameIndex + Y] = y;
		}

		override public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			if (time < frames[0]) return;
			Bone bone = skeleton.bones.Items[boneIndex];
			int i = time >= frames[frames.Length - ENTRIES] ? frames.Length - ENTRIES : Animation.binarySearch(frames, time, ENTRIES);
			float x = frames[i + X], y = frames[i + Y];
			if (i > 0 && time < frames[i]) {
				float prevTime = frames[i + PREV_TIME];
				float percent = GetCurvePercent(i / ENTRIES - 1, (time - prevTime) / (frames[i] - prevTime));
				x = frames[i + PREV_X] + (x - frames[i + PREV_X]) * percent;
				y = frames[i + PREV_Y] + (y - frames[i + PREV_Y]) * percent;
			}
			bone.x += (bone.data.x + x - bone.x) * alpha;
			bone.y += (bone.data.y + y - bone.y) * alpha;
		}
	}

	public class EventData {
		public string Name { get; private set; }
		public EventData(string name) { Name = name; }
	}

	public class Event {
		public EventData Data { get; private set; }
		public float Time { get; private set; }
		public Event(float time, EventData data) { Time = time; Data = data; }
	}

	// Fires each keyed event whose time is in (lastTime, time], across the wrap of a loop.
	public class EventTimeline : Timeline {
		readonly Event[] events;

		public EventTimeline(int frameCount) { events = new Event[frameCount]; }

		public void SetFrame(int frameIndex, Event e) { events[frameIndex] = e; }

		public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			if (lastTime > time) {
				Apply(skeleton, lastTime, float.MaxValue, firedEvents, alpha);
				lastTime = -1f;
			}
			foreach (var e in events)
				if (e.Time > lastTime && e.Time <= time) firedEvents.Add(e);
		}
	}
}
