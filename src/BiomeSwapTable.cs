/*
 * Defines an empty ScriptableObject asset type, created from the editor menu, with its expected
 * asset path.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BiomeSwapTable", menuName = "SplitterCritters/BiomeSwapTable", order = 1)]
public class BiomeSwapTable : ScriptableObject {
	public static string ASSET_LOCATION = "Assets/Prefabs/Biome Swap Table.asset";
}
