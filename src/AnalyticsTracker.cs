/*
 * Collects per-attempt level statistics in static state and reports them through Analytics.gua
 * when a level is left. StartLevel opens an attempt, the On callbacks gather deaths, splits and
 * the win flag, and OnExitLevel sends one event plus timing hits and then deactivates until the
 * next StartLevel. Starting the same LevelData again counts as a retry and keeps the cumulative
 * timer and death table, while a new level, or any start after an abort, resets them. Hint, error
 * and credits events are sent directly and do not need an active level.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsTracker {
	private static bool LOG = false;
	
	//TIMING
	private static float levelStartTime; //if you are loading a level again, you will keep the timer
	private static float startTime;
	
	private static bool isReplay;

	private static int numRetries;

	private static int numSplits;
	private static int maxConcurrentSplits;

	private static bool didWin;

	private static string levelLabel;

	private static LevelData currentLevelData;

	private static bool critterHasDied;

	private static bool active;

	private static Dictionary<WalkyDude.DeathType, int> deathTable;

	public static void StartLevel(LevelData levelData, bool _isReplay)
	{
		startTime = Time.realtimeSinceStartup;
		active = true;
		// Reference comparison; because OnExitLevel clears currentLevelData on an abort,
		// restarting that same level afterwards begins fresh with zero retries.
		if ( levelData != currentLevelData )
		{
			if(LOG) Debug.Log(string.Format("AnalyticsTracker - Start New Level {0} {1} {2} {3}", levelData.sceneName, levelData.index, (_isReplay ? "(Replay)" : "(Not Replay)"), string.Empty));
			levelStartTime = startTime;
			numRetries = 0;
			deathTable = new Dictionary<WalkyDude.DeathType, int>();
		} else
			numRetries++;
		currentLevelData = levelData;
		isReplay = _isReplay;
		ResetStats();
		string levelNum = null;
		if (currentLevelData.bonusIndex >= 0) {
			levelNum = "B" + currentLevelData.bonusIndex;		  
		} else {
			levelNum = currentLevelData.index.ToString();
		}
		// For example bonusIndex 2 in scene "Forest" gives "Level_B2_Forest"; a negative
		// bonusIndex uses the regular index instead.
		levelLabel = "Level_" + levelNum + "_" + currentLevelData.sceneName;
	}

	private static void ResetStats()
	{
		critterHasDied = false;
		didWin = false;
		numSplits = 0;
		maxConcurrentSplits = 0;
	}

	public static void OnFriendlyCritterDeath(WalkyDude.DeathType type)
	{
		if (!active) return;
		// only track the first friendly critter death? we don't know how many tweens end up happening in a given level.
		if ( !critterHasDied )
		{
			if(LOG) Debug.Log("friendly critter died: " + type);

			// update the death table
			if (deathTable.ContainsKey(type))
				deathTable[type] = deathTable[type] + 1;
			else
				deathTable[type] = 1;

			// Only the first friendly death per attempt is recorded, so each death table entry
			// counts attempts whose first death was of that type.
			critterHasDied = true;
		}
	}

	public static void OnSplit(int concurrentSplits) {
		maxConcurrentSplits = Mathf.Max(concurrentSplits, maxConcurrentSplits);
		numSplits++;
	}

	public static void OnWinLevel() {
		didWin = true;
	}

	public static void OnExitLevel()
	{
		if (!active) return;
		if ( isReplay )
		{
			if(LOG) Debug.Log("Level was replayed, no analytics will be recorded.");
			return;
		}
		string category;

		// levelTime covers this attempt only; cumulativeLevelTime spans every retry since the
		// level was first started.
		float levelTime = Time.realtimeSinceStartup - startTime;
		float cumulativeLevelTime = Time.realtimeSinceStartup - levelStartTime;
		if (didWin)
			category = "LevelProgress";
		else
		{
			category = "LevelAbort";
			// Clearing this makes the next StartLevel treat even the same level as a new one.
			currentLevelData = null;
		}

		if(LOG) Debug.Log(string.Format("Category: {3} Level: {4} Time: {0:0.00}  TotalTIme: {1:0.00}  RetryCount: {2}", levelTime, cumulativeLevelTime, numRetries, category, levelLabel) );
		
		if (Analytics.gua != null) {
			Analytics.gua.sendEventHit(category, levelLabel);
			Analytics.gua.sendUserTimingHit(levelLabel, "WinTime", Mathf.RoundToInt(levelTime * 1000), levelLabel);
			Analytics.gua.sendUserTimingHit(levelLabel, "TotalTime", Mathf.RoundToInt(cumulativeLevelTime * 1000), levelLabel);
			// Counts are multiplied by 1000 so they travel in the millisecond timing field; 3
			// retries are sent as 3000.
			Analytics.gua.sendUserTimingHit(levelLabel, "RetryCount", numRetries * 1000, levelLabel);
			Analytics.gua.sendUserTimingHit(levelLabel, "NumSplits", numSplits * 1000, levelLabel);
			Analytics.gua.sendUserTimingHit(levelLabel, "MaxConcurrentSplits", maxConcurrentSplits * 1000, levelLabel);

			SubmitDeathStats(WalkyDude.DeathType.Squished);
			SubmitDeathStats(WalkyDude.DeathType.InTerrain);
		}
		
		// Later exits and friendly deaths are ignored until StartLevel runs again.
		active = false;
	}

	private static void SubmitDeathStats(WalkyDude.DeathType type)
	{
		int deathCount = 0;
		// Per-attempt average scaled by 1000: 2 squished deaths over 3 retries gives 2 / 4 * 1000
		// = 500.
		if (deathTable.ContainsKey(type))
			deathCount = deathTable[type];
		Analytics.gua.sendUserTimingHit(levelLabel, "Death_"+type.ToString(), Mathf.RoundToInt(deathCount / (numRetries+1f) * 1000), levelLabel);
	}

	public static void OnError(string errorType, bool isFatal=false)
	{
		if (Analytics.gua == null) return;
		Analytics.gua.sendExceptionHit(errorType, isFatal);
	}

	public static void OnUseHint(int hintNumber)
	{
		if (Analytics.gua == null) return;
		// Hint numbers are zero-based, so hint 0 is reported as "LevelHint_1" under the current
		// level label.
		Analytics.gua.sendEventHit(levelLabel, "LevelHint_"+( hintNumber + 1 ));
	}
	
	public static void OnStartEndCredits() {
		if (Analytics.gua == null) return;
		Analytics.gua.sendEventHit("Credits", "StartEndCredits");
	}
	
	public static void OnFinishEndCredits(bool didManualCuts) {
		if (Analytics.gua == null) return;
		if (didManualCuts)
			Analytics.gua.sendEventHit("Credits", "MadeCreditsCuts");
		Analytics.gua.sendEventHit("Credits", "FinishEndCredits");
	}
}
