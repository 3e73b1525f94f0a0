/*
 * Names and index numbers of the project's layers, kept as constants so code can refer to a layer
 * without retyping its string.
 */
using UnityEngine;

public class Layers {
	/// <summary>
	/// Each string must match a layer name in the project settings exactly, since Unity looks
	/// layers up by name.
	/// </summary>
	public const string DEFAULT = "Default";
	public const string TRANSPARENT_FX = "TransparentFX";
	public const string IGNORE_RAYCAST = "Ignore Raycast";
	public const string WATER = "Water";
	public const string UI = "UI";
	public const string INVISIBLE = "INVISIBLE";
	public const string WORLD = "World";
	public const string CRITTER = "Critter";
	public const string WORLD_DECOR = "WorldDecor";
	public const string BACKGROUND_DECOR = "BackgroundDecor";
	public const string TERRAIN_DECOR = "TerrainDecor";
	public const string CAMERA_BOUNDS = "CameraBounds";
	public const string WORLD_UI = "WorldUI";
	public const string UNSPLIT_WORLD = "UnsplitWorld";
	public const string UNSPLIT_CAMERA_BOUNDS = "UnsplitCameraBounds";
	public const string TRANSITION_CAMERA = "TransitionCamera";
	public const string SHIP_BRIDGESCREEN = "ShipBridge_Screen";
	public const string POST_EFFECT = "PostEffect";
	public const string CRITTER_FOREGROUND = "CritterForeground";

	/// <summary>
	/// Each index pairs with the string of the same prefix, and indices 3, 6 and 7 have no entry
	/// here. To build a mask for a raycast, shift by the index: 1 &lt;&lt; CRITTER_INT is 1024.
	/// </summary>
	public const int DEFAULT_INT = 0;
	public const int TRANSPARENT_FX_INT = 1;
	public const int IGNORE_RAYCAST_INT = 2;
	public const int WATER_INT = 4;
	public const int UI_INT = 5;
	public const int INVISIBLE_INT = 8;
	public const int WORLD_INT = 9;
	public const int CRITTER_INT = 10;
	public const int WORLD_DECOR_INT = 11;
	public const int BACKGROUND_DECOR_INT = 12;
	public const int TERRAIN_DECOR_INT = 13;
	public const int CAMERA_BOUNDS_INT = 14;
	public const int WORLD_UI_INT = 15;
	public const int UNSPLIT_WORLD_INT = 16;
	public const int UNSPLIT_CAMERA_BOUNDS_INT = 17;
	public const int TRANSITION_CAMERA_INT = 18;
	public const int SHIP_BRIDGESCREEN_INT = 19;
	public const int POST_EFFECT_INT = 20;
	public const int CRITTER_FOREGROUND_INT = 21;
}
