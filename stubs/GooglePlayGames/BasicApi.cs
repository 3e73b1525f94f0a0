// Stand-in for the Google Play Games plugin's BasicApi types that the project names.
using System;

namespace GooglePlayGames.BasicApi {
	/// <summary>
	/// Only three of the plugin's status codes are declared, each with the plugin's value.
	/// </summary>
	public enum CommonStatusCodes { Success = 0, SignInRequired = 4, InternalError = 8 }

	public enum ResponseStatus { Success = 1, InternalError = -2, NotAuthorized = -3 }

	public class PlayerStats {
		public int NumberOfSessions;
	}

	/// <summary>
	/// Only six of the plugin client's calls are declared.
	/// </summary>
	public interface IPlayGamesClient {
		void Authenticate(Action<bool> callback);
		bool IsAuthenticated();
		void SignOut();
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		SavedGame.ISavedGameClient GetSavedGameClient();
	}

	public struct PlayGamesClientConfiguration {
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();
		public bool EnableSavedGames;

		public class Builder {
			bool savedGames;
			public Builder EnableSavedGames() { savedGames = true; return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { EnableSavedGames = savedGames }; }
		}
	}

	// The client given where no Play Games service runs (the editor): every request fails.
	public class DummyClient : IPlayGamesClient {
		public void Authenticate(Action<bool> callback) { callback(false); }
		public bool IsAuthenticated() { return false; }
		public void SignOut() { }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
		public void ShowAchievementsUI() { }
		public SavedGame.ISavedGameClient GetSavedGameClient() { return null; }
	}
}

namespace GooglePlayGames.BasicApi.Events {
	public interface IEvent { }
}

namespace GooglePlayGames.BasicApi.Multiplayer {
	public class Invitation { }
	public class TurnBasedMatch { }
}

namespace GooglePlayGames.BasicApi.Nearby {
	public struct EndpointDetails { }
}
