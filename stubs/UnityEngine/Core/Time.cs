// Stand-in for UnityEngine's Time: a virtual clock advanced by the host's frames (EngineHost.frameTime each).
using System;

namespace UnityEngine {
	public static class Time {
		internal static double t, ut, ft, rt, levelT;
		internal static float dt, udt;
		internal static bool fixedStep;
		internal static double timeD => fixedStep ? ft : t;
		public static float time => (float)timeD;
		public static float deltaTime => fixedStep ? fixedDeltaTime : dt;
		public static float unscaledTime => (float)ut;
		public static float unscaledDeltaTime => udt;
		public static float fixedTime => (float)ft;
		/// <summary>
		/// Sums host frame times, whereas Unity reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup => (float)rt;
		public static float timeSinceLevelLoad => (float)(timeD - levelT);
		/// <summary>
		/// Unity smooths this over frames, but here it is the last deltaTime.
		/// </summary>
		public static float smoothDeltaTime => dt;
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		internal static void Advance(float f) {
			frameCount++;
			udt = f; dt = Math.Min(f, maximumDeltaTime) * timeScale;
			t += dt; ut += f; rt += f;
		}
		internal static void Reset() {
			t = ut = ft = rt = levelT = 0; dt = udt = 0f; fixedStep = false; frameCount = 0;
			timeScale = 1f; fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f;
		}
	}
}
