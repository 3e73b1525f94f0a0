// Stand-in for the Google Play Games plugin's saved game API (GooglePlayGames.BasicApi.SavedGame).
using System;

namespace GooglePlayGames.BasicApi.SavedGame {
	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

	public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

	public interface ISavedGameMetadata {
		bool IsOpen { get; }
		string Filename { get; }
		TimeSpan TotalTimePlayed { get; }
	}

	public struct SavedGameMetadataUpdate {
		public string UpdatedDescription;
		public TimeSpan? UpdatedPlayedTime;
		public byte[] UpdatedPngCoverImage;

		public class Builder {
			SavedGameMetadataUpdate u;
			public Builder WithUpdatedDescription(string description) { u.UpdatedDescription = description; return this; }
			public Builder WithUpdatedPlayedTime(TimeSpan playedTime) { u.UpdatedPlayedTime = playedTime; return this; }
			public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage) { u.UpdatedPngCoverImage = newPngCoverImage; return this; }
			public SavedGameMetadataUpdate Build() { return u; }
		}
	}

	/// <summary>
	/// Declares only three of the plugin's saved game calls, whereas the plugin's client can also
	/// list and delete saved games and let the player pick one.
	/// </summary>
	public interface ISavedGameClient {
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}
}
