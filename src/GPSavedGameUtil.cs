/*
 * Init opens the named save from the network, letting the Play Games client resolve conflicts by
 * longest playtime, caches the opened metadata and reads its bytes. Non-empty data is unwrapped,
 * parsed as JSON and merged into the local profile, which is then saved and reported to
 * CloudSaveUtil. Save writes through the cached metadata while it is still open and otherwise
 * reopens the save first. Each commit adds the real time elapsed since the previous commit to the
 * stored playtime, the value the conflict resolution compares.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.OurUtils;
using System;
using GooglePlayGames.BasicApi;
using System.Collections.Generic;
using MiniJSON;
using GooglePlayGames.BasicApi.SavedGame;

// This class mediates between a local savegame and a cloudsave from GPGS.
public class GPSavedGameUtil {
	/// <summary>
	/// Seconds since startup at the last commit; it starts at 0, so the first commit counts all
	/// time since launch.
	/// </summary>
	static float lastSaveTime = 0;
	const string SAVE_NAME = "splittercritters_save.png";
	private static byte[] saveTexturePNGBytes;
	private static ISavedGameMetadata currentSaveMetadata = null;
	private static bool PRINT_LOGS = false;

	public static void Init() {
		try {
			if(PRINT_LOGS) Debug.Log("Checking GPGS cloud save data...");
			PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(
				SAVE_NAME, 
				DataSource.ReadNetworkOnly,
				ConflictResolutionStrategy.UseLongestPlaytime,
				CompleteCallback
			);
		} catch (Exception e) {
			Debug.LogError("Error opening GPGS save: " + e);
		}
	}

	public static void SetSaveTexture(Texture2D tex) {
		// Only the first texture passed in is kept as the cover image.
		if(saveTexturePNGBytes != null)
			return; // just set it once, don't need to be setting a fresh one every screen change
		saveTexturePNGBytes = tex.EncodeToPNG();
	}
	public static void Save(byte[] bytes) {
		// Without an authenticated user nothing is opened or committed and these bytes are
		// dropped.
		if (!Social.localUser.authenticated) {
			Debug.LogError("GPGS cannot save to cloud. user not authenticated.");
			return;
		}
		if(currentSaveMetadata != null && currentSaveMetadata.IsOpen) {
			_Save(currentSaveMetadata, bytes);
		} else {
			try {
				PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(
					SAVE_NAME, 
					DataSource.ReadNetworkOnly,
					ConflictResolutionStrategy.UseLongestPlaytime,
					(status, metadata) => {
						if (status == SavedGameRequestStatus.Success) {
							_Save(metadata, bytes);
						} else {
							Debug.LogError("Error opening GPGS save: " + status);
						}
					});
			} catch (Exception e) {
				Debug.LogError("Error opening GPGS save: " + e);
			}
		}
	}
	private static void _Save(ISavedGameMetadata saveMeta, byte[] bytes) {
		// For example a stored total of 3600 seconds, a previous commit at 100 and now 160 gives a
		// new playtime of 3660 seconds.
		double timeDelta = Time.realtimeSinceStartup - lastSaveTime;
		lastSaveTime = Time.realtimeSinceStartup;
		if(PRINT_LOGS) Debug.Log("adding " + timeDelta + " seconds of playtime. total playtime=" + (timeDelta + saveMeta.TotalTimePlayed.TotalSeconds));
		TimeSpan playTime = TimeSpan.FromSeconds(timeDelta + saveMeta.TotalTimePlayed.TotalSeconds);
		byte[] imgBytes = bytes;
		// The cover image falls back to the save bytes when no texture was set.
		if(saveTexturePNGBytes != null)
			imgBytes = saveTexturePNGBytes;
		SavedGameMetadataUpdate.Builder bldr = new SavedGameMetadataUpdate.Builder();
		bldr = bldr
			.WithUpdatedDescription("Splitter Critters Progress")
			.WithUpdatedPlayedTime(playTime)
			.WithUpdatedPngCoverImage(imgBytes);
		
		PlayGamesPlatform.Instance.SavedGame.CommitUpdate(saveMeta, bldr.Build(), bytes, OnSaveCallback);
	}

	private static void OnSaveCallback(SavedGameRequestStatus status, ISavedGameMetadata metadata) {
		if (status == SavedGameRequestStatus.Success) {
			if(PRINT_LOGS) Debug.Log("GPGS cloud save success.");
		} else {
			Debug.LogError("GPGS could not save: " + status.ToString());
		}
	}

	private static void CompleteCallback(SavedGameRequestStatus status, ISavedGameMetadata metadata) {
		if (status == SavedGameRequestStatus.Success) {
			// Handle reading or writing of saved game.
			if(PRINT_LOGS) Debug.Log("GPGS open success.  total playtime=" + metadata.TotalTimePlayed);
			currentSaveMetadata = metadata;
			PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(metadata, OnReadBinaryData);
		} else {
			// Handle error
			Debug.LogError("GPGS could not load saved game: " + status.ToString());
		}
	}

	private static void OnReadBinaryData(SavedGameRequestStatus status, byte[] data) {
		if (status == SavedGameRequestStatus.Success) {
			if(PRINT_LOGS) Debug.Log("GPGS read success. ");
			// An empty cloud save is treated as a fresh start and the local profile is saved as it
			// stands.
			if(data == null || data.Length == 0) {
				if(PRINT_LOGS) Debug.Log("Empty or corrupt save detected - starting fresh.");
				GameModel.instance.ForceSave();
			} else {
				if(PRINT_LOGS) Debug.Log("size=" + data.Length);
				string dataString  = UserProfileWrapper.Unwrap(data);
				Dictionary<string, object> cloudDict = Json.Deserialize(dataString) as Dictionary<string, object>;
				Dictionary<string, object> localDict = GameModel.instance.UserProfile.data.dictionary;
				// Only when MergeData returns true is the profile saved and CloudSaveUtil
				// notified, which reinitializes level select on the first merge.
				if(UserProfile.MergeData(localDict, cloudDict)){
					Debug.Log("Successfully merged progress from GPGS cloud save.");
					GameModel.instance.ForceSave();
					CloudSaveUtil.OnMergeSuccess();
				}
			}
		} else {
			Debug.LogError("GPGS could not read: " + status.ToString());
		}
	}
}
