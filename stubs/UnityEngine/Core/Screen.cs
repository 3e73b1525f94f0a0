// Stand-in for UnityEngine's Screen and Resolution: a window size that the host may set (1920x1080 by default).
namespace UnityEngine {
	public struct Resolution {
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen {
		public static int width { get; set; }
		public static int height { get; set; }
		public static float dpi { get; set; }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static Resolution[] resolutions => new[] { currentResolution };
		/// <summary>
		/// The change takes effect at once and preferredRefreshRate is ignored, whereas Unity
		/// applies it when the frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0) {
			Screen.width = width; Screen.height = height; fullScreen = fullscreen;
		}
		static Screen() { Reset(); }
		internal static void Reset() { width = 1920; height = 1080; dpi = 96f; fullScreen = true; sleepTimeout = 0; }
	}
}
