// Stand-in for the Play Games plugin's PlayGamesPlatform: the social platform over the client that the
// project's PlayGamesClientFactory picks, with its local user.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
	public class PlayGamesPlatform : ISocialPlatform {
		static PlayGamesPlatform sInstance;
		readonly IPlayGamesClient client;
		readonly PlayGamesLocalUser user;

		PlayGamesPlatform(IPlayGamesClient client) {
			this.client = client;
			user = new PlayGamesLocalUser(this);
		}

		public static bool DebugLogEnabled {
			get { return OurUtils.Logger.DebugLogEnabled; }
			set { OurUtils.Logger.DebugLogEnabled = value; }
		}

		public static PlayGamesPlatform Instance {
			get {
				if (sInstance == null)
					InitializeInstance(PlayGamesClientConfiguration.DefaultConfiguration);
				return sInstance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) {
			if (sInstance == null)
				sInstance = new PlayGamesPlatform(PlayGamesClientFactory.GetPlatformPlayGamesClient(configuration));
		}

		public static PlayGamesPlatform Activate() {
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }
		public ISavedGameClient SavedGame { get { return client.GetSavedGameClient(); } }
		public void Authenticate(Action<bool> callback) { client.Authenticate(callback); }
		public bool IsAuthenticated() { return client.IsAuthenticated(); }
		public void SignOut() { client.SignOut(); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { client.ReportProgress(achievementID, progress, callback); }
		public void ShowAchievementsUI() { client.ShowAchievementsUI(); }
	}

	public class PlayGamesLocalUser : ILocalUser {
		readonly PlayGamesPlatform platform;
		internal PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; }
		public bool authenticated { get { return platform.IsAuthenticated(); } }
		public void Authenticate(Action<bool> callback) { platform.Authenticate(callback); }
	}
}
