/*
 * Holds optional custom bounding-circle values and a convex-hull collider for a splittable mesh.
 */
using UnityEngine;

public class SplittableMeshBoundsData : MonoBehaviour
{
	public bool customBoundingCircle;
	public float boundingCircleRadius;
	public Vector2 boundingCircleCenter;

	public PolygonCollider2D convexHull;
}
