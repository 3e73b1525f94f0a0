/*
 * Serializable description of a planet: its names, id, the IDs of its levels, type, completion
 * achievement and line color.
 */
using UnityEngine;

[System.Serializable]
public class PlanetData {

	public enum PlanetType {
		Main,
		Bonus
	}

	public string name;
	public string realName;
	public int id;
	public string[] levelIDs;
	public PlanetType type;

	public bool hasAchievement = false;
	public AchievementID completeAchievement;

	public Color lineColor;
}
