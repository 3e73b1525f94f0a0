// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: the active social platform and its local user.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
	/// <summary>
	/// Unity's ILocalUser also has userName, friends, underage and an Authenticate overload that
	/// passes a message; this stub keeps only authenticated and Authenticate(Action&lt;bool&gt;).
	/// </summary>
	public interface ILocalUser {
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
	}

	// Unity's default platform: a local user that signs in at once; achievement progress kept in memory.
	public class Local : ISocialPlatform, ILocalUser {
		public readonly Dictionary<string, double> progress = new Dictionary<string, double>();
		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback) {
			authenticated = true;
			callback(true);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			double old;
			if (authenticated)
				this.progress[achievementID] = Math.Max(progress, this.progress.TryGetValue(achievementID, out old) ? old : 0);
			callback?.Invoke(authenticated);
		}

		public void ShowAchievementsUI() {
			foreach (var p in progress)
				Debug.Log("Achievement " + p.Key + ": " + p.Value + "%");
		}
	}
}

namespace UnityEngine {
	public static class Social {
		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}
