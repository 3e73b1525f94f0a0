/*
 * Holds star prefabs, a spawn range and a star count.
 */
using UnityEngine;

public class Starfield : MonoBehaviour {

	public GameObject[] starPrefabs;
	public Vector3 spawnRange;
	public int numStars=100;

}
