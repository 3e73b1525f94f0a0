// Stand-in for the Play Games plugin's NativeClient: a local Play Games service with no network. It signs in
// the local player and keeps achievements and saved games in playgames.json in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using MiniJSON;
using UnityEngine;

namespace GooglePlayGames.Native {
	public class NativeClient : IPlayGamesClient, ISavedGameClient {
		readonly PlayGamesClientConfiguration config;
		readonly IClientImpl clientImpl;
		bool authenticated;

		internal NativeClient(PlayGamesClientConfiguration config, IClientImpl clientImpl) {
			this.config = config;
			this.clientImpl = clientImpl;
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playgames.json"); } }

		internal static Dictionary<string, object> Load() {
			return File.Exists(FilePath) ? (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
		}

		static void Save(Dictionary<string, object> d) { File.WriteAllText(FilePath, Json.Serialize(d)); }

		static Dictionary<string, object> Section(Dictionary<string, object> d, string key) {
			object s;
			if (!d.TryGetValue(key, out s))
				d[key] = s = new Dictionary<string, object>();
			return (Dictionary<string, object>)s;
		}

		// The local player always accepts the sign-in; the player id is made once and kept.
		public void Authenticate(Action<bool> callback) {
			var d = Load();
			if (!d.ContainsKey("playerId"))
				d["playerId"] = Guid.NewGuid().ToString("N");
			// Each sign-in adds one to the stored session count, which the Android client reports
			// as NumberOfSessions, whereas the plugin gets player stats from the Play Games
			// service.
			d["sessions"] = (d.ContainsKey("sessions") ? Convert.ToInt64(d["sessions"]) : 0) + 1;
			Save(d);
			authenticated = true;
			OurUtils.Logger.d("Signed in local player " + d["playerId"]);
			callback(true);
		}

		public bool IsAuthenticated() { return authenticated; }

		public void SignOut() { authenticated = false; }


		// Progress is a percentage; the highest reported value is kept and 100 or more means unlocked.
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			if (authenticated) {
				var d = Load();
				var a = Section(d, "achievements");
				a[achievementID] = Math.Max(progress, a.ContainsKey(achievementID) ? Convert.ToDouble(a[achievementID]) : 0);
				Save(d);
			}
			callback?.Invoke(authenticated);
		}

		/// <summary>
		/// Only logs each stored achievement's percentage to the Unity console, where the plugin
		/// opens the Play Games achievements screen.
		/// </summary>
		public void ShowAchievementsUI() {
			foreach (var p in Section(Load(), "achievements"))
				Debug.Log("Achievement " + p.Key + ": " + p.Value + "%" + (Convert.ToDouble(p.Value) >= 100 ? " unlocked" : ""));
		}

		public ISavedGameClient GetSavedGameClient() {
			if (!config.EnableSavedGames)
				throw new InvalidOperationException("Saved games are not enabled in the PlayGamesClientConfiguration");
			return this;
		}

		class Metadata : ISavedGameMetadata {
			public bool IsOpen { get; set; }
			public string Filename { get; set; }
			public TimeSpan TotalTimePlayed { get; set; }
		}

		static Metadata Meta(string filename, Dictionary<string, object> slot, bool open) {
			return new Metadata { IsOpen = open, Filename = filename, TotalTimePlayed = TimeSpan.FromSeconds(slot.ContainsKey("played") ? Convert.ToDouble(slot["played"]) : 0) };
		}

		// One copy per name is kept here, so no conflicts arise and the strategy is never needed.
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback) {
			if (!authenticated) {
				callback(SavedGameRequestStatus.AuthenticationError, null);
				return;
			}
			// The data source is ignored and every slot comes from the one local file, whereas the
			// plugin reads from its cache or the network as the source asks.
			var d = Load();
			var slot = Section(Section(d, "saves"), filename);
			Save(d);
			callback(SavedGameRequestStatus.Success, Meta(filename, slot, true));
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback) {
			if (!metadata.IsOpen) {
				completedCallback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			var slot = Section(Section(Load(), "saves"), metadata.Filename);
			completedCallback(SavedGameRequestStatus.Success, slot.ContainsKey("data") ? Convert.FromBase64String((string)slot["data"]) : new byte[0]);
		}

		// Committing closes the opened metadata and answers with the new, closed metadata.
		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback) {
			if (!metadata.IsOpen || !authenticated) {
				callback(authenticated ? SavedGameRequestStatus.BadInputError : SavedGameRequestStatus.AuthenticationError, null);
				return;
			}
			var d = Load();
			var slot = Section(Section(d, "saves"), metadata.Filename);
			slot["data"] = Convert.ToBase64String(updatedBinaryData);
			if (updateForMetadata.UpdatedDescription != null)
				slot["description"] = updateForMetadata.UpdatedDescription;
			if (updateForMetadata.UpdatedPlayedTime.HasValue)
				slot["played"] = updateForMetadata.UpdatedPlayedTime.Value.TotalSeconds;
			if (updateForMetadata.UpdatedPngCoverImage != null)
				slot["cover"] = Convert.ToBase64String(updateForMetadata.UpdatedPngCoverImage);
			Save(d);
			((Metadata)metadata).IsOpen = false;
			callback(SavedGameRequestStatus.Success, Meta(metadata.Filename, slot, false));
		}
	}
}

namespace GooglePlayGames.Native.PInvoke {
	internal class PlatformConfiguration { }
}

namespace GooglePlayGames.OurUtils {
	public static class Logger {
		public static bool DebugLogEnabled;
		public static void d(string msg) { if (DebugLogEnabled) Debug.Log(" [Play Games Plugin] " + msg); }
	}
}
