using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress and settings. Everything lives in the UserProfile's data and is written
/// through it; the levels and planets come from Globals.
/// </summary>
public class GameModel
{
	/// <summary>
	/// Progress is kept as ints (1 = done) in nested dictionaries, so UserProfile.MergeData keeps
	/// whatever either side has reached when a cloud save is merged in.
	/// </summary>
	private const string LEVELS_KEY = "completedLevels";
	private const string BONUS_PLANETS_KEY = "revealedBonusPlanets";
	private const string BONUS_UNLOCKED_KEY = "bonusLevelsUnlocked";

	public static bool startedFromTitle;

	private static GameModel _instance;

	public static GameModel instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameModel();
			}
			return _instance;
		}
	}

	private GameModel()
	{
		// The setter creates and loads the profile when there is none yet; the value is ignored.
		UserProfile.instance = null;
	}

	public UserProfile UserProfile
	{
		get { return UserProfile.instance; }
	}

	private Dictionary<string, object> Data
	{
		get { return UserProfile.data.dictionary; }
	}

	private Dictionary<string, object> Table(string key)
	{
		object table;
		if (!Data.TryGetValue(key, out table))
		{
			table = new Dictionary<string, object>();
			Data[key] = table;
		}
		return (Dictionary<string, object>)table;
	}

	private bool GetFlag(string key)
	{
		object value;
		return Data.TryGetValue(key, out value) && Convert.ToBoolean(value);
	}

	#region Progress
	public void CompleteLevel(string levelID, bool saveNow)
	{
		Table(LEVELS_KEY)[levelID] = 1;
		CheckAllAchievements();
		if (saveNow)
		{
			ForceSave();
		}
	}

	public bool HasCompletedLevel(string levelID)
	{
		return Table(LEVELS_KEY).ContainsKey(levelID);
	}

	public bool HasCompletedFirstLevel
	{
		get { return HasCompletedLevel(Globals.instance.FirstLevel.levelID); }
	}

	public bool HasCompletedLastLevel
	{
		get { return HasCompletedLevel(Globals.instance.LastLevel.levelID); }
	}

	/// <summary>
	/// The main level with the highest index that is open but not completed. A level is open when
	/// the level select unlocks it: the first level, and the links of completed levels reached from
	/// it. With every open level done, the last level.
	/// </summary>
	public string FarthestUnlockedLevel()
	{
		LevelData farthest = null;
		List<LevelData> open = new List<LevelData> { Globals.instance.FirstLevel };
		for (int i = 0; i < open.Count; i++)
		{
			LevelData level = open[i];
			if (!HasCompletedLevel(level.levelID))
			{
				if (level.type == LevelData.LevelType.Main && (farthest == null || level.index > farthest.index))
				{
					farthest = level;
				}
				continue;
			}
			foreach (string levelID in level.links)
			{
				LevelData next = Globals.instance.GetLevelDataByID(levelID);
				if (next != null && !open.Contains(next))
				{
					open.Add(next);
				}
			}
		}
		return farthest != null ? farthest.levelID : Globals.instance.GetLastLevelID();
	}

	public int NumLevelsCompleted(int planetID)
	{
		int count = 0;
		foreach (string levelID in Globals.instance.GetPlanetByID(planetID).levelIDs)
		{
			if (HasCompletedLevel(levelID))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Critters of completed levels, as counted in each level's data.
	/// </summary>
	public int NumCrittersCollected()
	{
		int count = 0;
		foreach (LevelData level in Globals.instance.levelData)
		{
			if (HasCompletedLevel(level.levelID))
			{
				count += level.numCritters;
			}
		}
		return count;
	}

	public int NumCrittersCollectedOfType(WalkyDude.Type type)
	{
		int count = 0;
		foreach (LevelData level in Globals.instance.levelData)
		{
			if (!HasCompletedLevel(level.levelID))
			{
				continue;
			}
			if (type == WalkyDude.Type.Blue)
			{
				count += level.numBlueCritters;
			}
			else if (type == WalkyDude.Type.Orange)
			{
				count += level.numOrangeCritters;
			}
			else if (type == WalkyDude.Type.Red)
			{
				count += level.numRedCritters;
			}
		}
		return count;
	}

	public bool HasUnlockedBonusLevels
	{
		get { return GetFlag(BONUS_UNLOCKED_KEY); }
		set { Data[BONUS_UNLOCKED_KEY] = value ? 1 : 0; }
	}

	public bool IsBonusPlanetRevealed(int planetID)
	{
		return Table(BONUS_PLANETS_KEY).ContainsKey(planetID.ToString());
	}

	public void MarkBonusPlanetRevealed(int planetID, bool revealed)
	{
		if (revealed)
		{
			Table(BONUS_PLANETS_KEY)[planetID.ToString()] = 1;
		}
		else
		{
			Table(BONUS_PLANETS_KEY).Remove(planetID.ToString());
		}
	}
	#endregion

	#region Settings
	public bool MuteMusic
	{
		get { return GetFlag("muteMusic"); }
		set { Data["muteMusic"] = value; }
	}

	public bool MuteSFX
	{
		get { return GetFlag("muteSFX"); }
		set { Data["muteSFX"] = value; }
	}

	public bool BatterySaver
	{
		get { return GetFlag("batterySaver"); }
		set { Data["batterySaver"] = value; }
	}

	public bool AllowRecording
	{
		get { return GetFlag("allowRecording"); }
		set { Data["allowRecording"] = value; }
	}

	/// <summary>
	/// Set when the player signs out or a sign-in fails, so the title stops signing in silently.
	/// </summary>
	public bool SignedOut
	{
		get { return GetFlag("signedOut"); }
		set { Data["signedOut"] = value; }
	}

	public string TwitchChannel
	{
		get
		{
			object value;
			return Data.TryGetValue("twitchChannel", out value) ? (string)value : string.Empty;
		}
		set { Data["twitchChannel"] = value; }
	}
	#endregion

	public void ForceSave()
	{
		UserProfile.Save();
	}

	/// <summary>
	/// Wipes the progress and saves at once; the settings stay.
	/// </summary>
	public void ResetData()
	{
		Data.Remove(LEVELS_KEY);
		Data.Remove(BONUS_PLANETS_KEY);
		Data.Remove(BONUS_UNLOCKED_KEY);
		ForceSave();
	}

	/// <summary>
	/// A session starts from what is saved on disk.
	/// </summary>
	public void OnTitleStart()
	{
		UserProfile.Load();
	}

	/// <summary>
	/// Reports each planet's share of completed levels, and the game's credits once the last level
	/// is done. Only a signed-in player can be credited.
	/// </summary>
	public void CheckAllAchievements()
	{
		if (!Social.localUser.authenticated)
		{
			return;
		}
		foreach (PlanetData planet in Globals.instance.planetData)
		{
			if (planet.hasAchievement)
			{
				Achievements.GetByID(planet.completeAchievement).Progress(NumLevelsCompleted(planet.id), planet.levelIDs.Length);
			}
		}
		if (HasCompletedLastLevel)
		{
			Achievements.CREDITS_GAME.Progress(100d);
		}
	}
}
