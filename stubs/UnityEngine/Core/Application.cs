// Stand-in for UnityEngine's Application: the data folder (set by EngineHost.Reset, else a new temp folder) and what the game asks of the player.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application {
		internal static string dp;
		public static string persistentDataPath {
			get {
				if (dp == null) Directory.CreateDirectory(dp = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N")));
				return dp;
			}
		}
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => false;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		// The machine's UI language, by its English name.
		public static SystemLanguage systemLanguage => Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.Unknown;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static void OpenURL(string url) { EngineHost.openedURLs.Add(url); }
		public static void Quit() { EngineHost.quitRequested = true; }
	}
}
