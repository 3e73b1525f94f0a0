/*
 * Static helpers that set the enabled flag on every SplittableMesh in a list; they keep no state.
 */
using UnityEngine;

public class MeshDeactivationManager : MonoBehaviour {
	public static void ReactivateList(FastList<SplittableMesh> meshes) {
		for (int i = 0; i < meshes.Count; i++) {
			meshes[i].enabled = true;
		}
	}
	public static void DeactivateList(FastList<SplittableMesh> meshes) {
		for (int i = 0; i < meshes.Count; i++) {
			meshes[i].enabled = false;
		}
	}
}
