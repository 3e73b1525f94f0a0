/*
 * Keeps every achievement in a static list and reports progress on it through Unity's Social API.
 * Each public static field below builds one AchievementData, and that constructor adds the new
 * object to ACHIEVEMENT_LIST. GetByID later searches that same list, so an achievement can be
 * found only after it has been constructed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Achievements
{
	/// <summary>
	/// Only the AchievementData constructor fills this list, and it creates the list on first use.
	/// It holds one entry per constructed object.
	/// </summary>
	static List<AchievementData> ACHIEVEMENT_LIST;
	/// <summary>
	/// Scans the list in order and returns the first entry with a matching id, or null when none
	/// matches.
	/// </summary>
	public static AchievementData GetByID (AchievementID id)
	{
		foreach (var entry in ACHIEVEMENT_LIST)
		{
			if (entry.achievementID == id)
			{
				return entry;
			}
		}

		return null;
	}

	public static AchievementData COMPLETE_PLANET_ONE = new AchievementData(AchievementID.CompleteForestPlanet, "planet_1", "GPGS_ACHIEVEMENT_ID_PLANET_ONE", null);
	public static AchievementData COMPLETE_PLANET_LAVA = new AchievementData(AchievementID.CompleteLavaPlanet, "planet_lava", "GPGS_ACHIEVEMENT_ID_PLANET_LAVA", null);
	public static AchievementData COMPLETE_PLANET_WATER = new AchievementData(AchievementID.CompleteWaterPlanet, "planet_water", "GPGS_ACHIEVEMENT_ID_PLANET_WATER", null);
	public static AchievementData COMPLETE_PLANET_DESERT = new AchievementData(AchievementID.CompleteDesertPlanet, "planet_desert", "GPGS_ACHIEVEMENT_ID_PLANET_DESERT", null);
	public static AchievementData COMPLETE_PLANET_TECH = new AchievementData(AchievementID.CompleteTechPlanet, "planet_tech", "GPGS_ACHIEVEMENT_ID_PLANET_TECH", null);

	public static AchievementData CREDITS_GAME = new AchievementData(AchievementID.CreditsGame, "credits_game", "GPGS_ACHIEVEMENT_ID_CREDITS_GAME", null);

	public class AchievementData
	{
		public AchievementID achievementID;
		public string gamecenterID;
		public string gpgsID;
		public string steamID;

		public AchievementData (AchievementID achievementID, string gamecenterID, string gpgsID, string steamID)
		{
			this.achievementID = achievementID;
			this.gamecenterID = gamecenterID;
			this.gpgsID = gpgsID;
			this.steamID = steamID;

			// A null gpgsID is logged as an error, but the object is still added to the list
			// below.
			Validate();

			if (ACHIEVEMENT_LIST == null)
			{
				ACHIEVEMENT_LIST = new List<AchievementData>(8);
			}
			ACHIEVEMENT_LIST.Add(this);
		}

		/// <summary>
		/// Turns a count into a percentage: 3 of 4 gives 75, and 5 of 4 is clamped to 100.
		/// </summary>
		public void Progress (int current, int total)
		{
			Progress(Mathf.Clamp01(current / (float) total) * 100d);
		}

		/// <summary>
		/// Only gpgsID is reported. If the local user is not authenticated, the call just logs a
		/// message and nothing is sent.
		/// </summary>
		public void Progress (double progress)
		{
			if (Social.localUser.authenticated)
			{
				Social.ReportProgress(this.gpgsID, progress, OnCallback);
			}
			else
			{
				Debug.Log("Achievement failed. localUser not authenticated.");
			}
		}

		void OnCallback (bool status)
		{
		}

		void Validate ()
		{
			if (this.gpgsID == null)
			{
				Debug.LogError("GPGS ID for Achievement '" + achievementID + "' is null!");
			}
		}
	}
}
