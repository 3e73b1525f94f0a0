/*
 * Snaps each child's local position onto angle steps and/or a fixed radius around this object; it
 * runs from the context menu or by ticking doSnap in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RadialSnapUtil : MonoBehaviour
{
	public float snapAngle;
	public float snapOffset;
    public float radius;
    
	public bool doSnap;

	void Update()
	{
		if(doSnap)
		{
			// doSnap is cleared before snapping, so it acts as a one-shot button.
			doSnap = false;
			Snap();
		}
	}

	[ContextMenu("Snap")]
	public void Snap()
	{
		foreach(Transform child in this.transform)
		{
            if(snapAngle != 0)
            {
                Vector2 localPos = child.localPosition;
                float cAngle = localPos.VectorToRad() * Mathf.Rad2Deg;
                // Rounds to the nearest step shifted by snapOffset, e.g. snapAngle 90 and
                // snapOffset 0 turn 100° into 90°; the distance from the centre is kept.
                cAngle = Mathf.Round((cAngle + snapOffset) / snapAngle) * snapAngle - snapOffset;
                child.localPosition = localPos.magnitude * cAngle.DegToVector();
            }
            if(radius != 0)
            {
                // Radius snapping keeps the child's z; a child at the origin normalizes to zero
                // and stays there.
                Vector2 localPos = child.localPosition;
                localPos = localPos.normalized * radius;
                child.localPosition = new Vector3(localPos.x, localPos.y, child.localPosition.z);
            }
		}
	}
}
