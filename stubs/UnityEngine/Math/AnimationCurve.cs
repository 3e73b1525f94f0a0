// Stand-in for UnityEngine's AnimationCurve and Keyframe: keyed curves with Hermite evaluation, clamped at the ends.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct Keyframe {
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve {
		List<Keyframe> k = new List<Keyframe>();
		public AnimationCurve() {}
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys { get => k.ToArray(); set { k = new List<Keyframe>(value); k.Sort((a, b) => a.time.CompareTo(b.time)); } }
		public float Evaluate(float time) {
			int n = k.Count;
			if (n == 0) return 0f;
			// Always clamps outside the keys, whereas Unity follows preWrapMode and postWrapMode,
			// which clamp by default.
			if (time <= k[0].time) return k[0].value;
			if (time >= k[n - 1].time) return k[n - 1].value;
			int i = 1;
			while (k[i].time < time) i++;
			Keyframe a = k[i - 1], b = k[i];
			float dt = b.time - a.time;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float u = (time - a.time) / dt, u2 = u * u, u3 = u2 * u;
			return (2f * u3 - 3f * u2 + 1f) * a.value + (u3 - 2f * u2 + u) * a.outTangent * dt
				+ (-2f * u3 + 3f * u2) * b.value + (u3 - u2) * b.inTangent * dt;
		}
		/// <summary>
		/// Equal times give a non-finite slope here, whereas Unity returns a one-key curve.
		/// </summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			float s = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) =>
			new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
	}
}
