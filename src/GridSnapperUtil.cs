/*
 * Rounds each direct child's world position to the nearest multiple of snap, run from the context
 * menu or by ticking doSnap in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GridSnapperUtil : MonoBehaviour {

    public Vector3 snap;
    public bool doSnap;

    private void Update()
    {
        if (doSnap) {
            // Cleared first so ticking the box snaps exactly once.
            doSnap = false;
            Snap();
        }
    }

    [ContextMenu("Snap")]
    public void Snap() {
        foreach (Transform child in transform)
        {
            Vector3 pos = child.position;
            // With snap.x 0.5 and x 1.3, 2.6 rounds to 3, giving 1.5; a zero snap.z leaves z
            // unchanged.
            pos.x = Mathf.Round(pos.x / snap.x) * snap.x;
            pos.y = Mathf.Round(pos.y / snap.y) * snap.y;
            if (snap.z != 0)
                pos.z = Mathf.Round(pos.z / snap.z) * snap.z;
            child.position = pos;
        }
    }
}
