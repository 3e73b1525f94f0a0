// Stand-in for GoKit's easing: Robert Penner's curves, as a 0..1 progress mapped to a factor.
using UnityEngine;

public static class GoEase {
	public static float Evaluate(GoEaseType type, float t) {
		if (type == GoEaseType.Linear) return t;
		if (type == GoEaseType.LinearClampOvershoot) return Mathf.Clamp01(t);
		if (type == GoEaseType.BackEaseIn) type = GoEaseType.BackIn;
		if (type == GoEaseType.BackEaseOut) type = GoEaseType.BackOut;
		int family = ((int)type - 2) / 3, mode = ((int)type - 2) % 3;
		if (mode == 0) return In(family, t);
		if (mode == 1) return 1f - In(family, 1f - t);
		return t < 0.5f ? In(family, t * 2f) * 0.5f : 1f - In(family, 2f - t * 2f) * 0.5f;
	}

	// The "in" curve of each family; "out" and "in-out" are its mirror images.
	static float In(int family, float t) {
		switch (family) {
			case 0: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case 1: return t * t;
			case 2: return t * t * t;
			case 3: return t * t * t * t;
			case 4: return t * t * t * t * t;
			case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case 6: return 1f - Mathf.Sqrt(1f - t * t);
			case 7:
				if (t <= 0f || t >= 1f) return t;
				return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
			case 8: return t * t * (2.70158f * t - 1.70158f);
			default: return 1f - BounceOut(1f - t);
		}
	}

	static float BounceOut(float t) {
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
