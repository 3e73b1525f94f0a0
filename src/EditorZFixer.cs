/*
 * Forces the object's local z to forceZ on start, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorZFixer : MonoBehaviour {
	public float forceZ = -0.025f;

	void Start() {
		transform.localPosition = transform.localPosition.SetZ(forceZ);
	}
}
