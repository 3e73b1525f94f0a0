/*
 * Serializable description of one level: its scene, ID, links to following levels, backlinks, lock
 * state and critter counts. NextLevelDisplayName resolves the first link through Globals and
 * yields an empty string when there are no links or the ID is unknown.
 */
using UnityEngine;

[System.Serializable]
public class LevelData {

	public enum LevelType {
		Main,
		Bonus
	}

	public string sceneName;
	public string levelID;
	public string[] links;
	public string[] backlinks;
	public bool locked;
	public int index;
	public int bonusIndex;
	public int planetID;
	public LevelType type;
	public string displayName;
	public int numCritters;
	public int numBlueCritters;
	public int numOrangeCritters;
	public int numRedCritters;

	public string NextLevelDisplayName {
		get {
			if(links.Length > 0) {
				LevelData nextLevel = Globals.instance.GetLevelDataByID(links[0]);

				if(nextLevel != null) {
					return nextLevel.displayName;
				}
				
			} 
			return string.Empty;
		}
	}

	/// <summary>
	/// Appends by copying into a new array one element longer; duplicates are not checked.
	/// </summary>
	public void AddBacklink(string levelID) {
		if(backlinks == null) {
			backlinks = new string[]{levelID};
		} else {
			string[] origBacklinks = backlinks;
			backlinks = new string[origBacklinks.Length+1];
			System.Array.Copy(origBacklinks, backlinks, origBacklinks.Length);
			backlinks[origBacklinks.Length] = levelID;
		}
	}

}
