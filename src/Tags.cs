/*
 * Tag names kept as constants. Each must equal a tag defined in the project, since Unity matches
 * tag strings exactly.
 */
using UnityEngine;

public class Tags {
	public const string UNTAGGED = "Untagged";
	public const string RESPAWN = "Respawn";
	public const string FINISH = "Finish";
	public const string EDITOR_ONLY = "EditorOnly";
	public const string MAIN_CAMERA = "MainCamera";
	public const string PLAYER = "Player";
	public const string GAME_CONTROLLER = "GameController";
	public const string SHADED_TERRAIN = "ShadedTerrain";
	public const string PAN_START = "PanStart";
	public const string SHADED_TERRAIN_DECAL = "ShadedTerrainDecal";
}
