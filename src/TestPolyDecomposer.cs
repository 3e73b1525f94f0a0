/*
 * Only exposes a polygon collider and a gizmo-outline toggle in the inspector.
 */
using UnityEngine;

public class TestPolyDecomposer : MonoBehaviour
{
    public PolygonCollider2D poly;
    public bool drawGizmoOutline = true;
}
