using UnityEngine;

/// <summary>
/// Answers whether a point lies inside solid level geometry on layerMask: inside a closed edge loop
/// or inside any other non-trigger collider shape.
/// </summary>
public class ColliderQuerySystem : MonoBehaviour
{
	public LayerMask layerMask = 1 << Layers.WORLD_INT;

	public bool QuerySplitPoint(Vector2 pos)
	{
		foreach (Collider2D col in FindObjectsOfType<Collider2D>())
		{
			if (!col.enabled || col.isTrigger || (layerMask & 1 << col.gameObject.layer) == 0)
				continue;
			EdgeCollider2D edge = col as EdgeCollider2D;
			if (edge != null ? IsInsideLoop(edge, pos) : col.OverlapPoint(pos))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Even-odd test against the edge's points; only a loop whose last point repeats the first has
	/// an inside.
	/// </summary>
	static bool IsInsideLoop(EdgeCollider2D edge, Vector2 pos)
	{
		Vector2[] points = edge.points;
		if (points.Length < 4 || points[0] != points[points.Length - 1])
			return false;

		Vector2 p = (Vector2)edge.transform.InverseTransformPoint(pos) - edge.offset;
		bool inside = false;
		for (int i = 1; i < points.Length; i++)
		{
			Vector2 a = points[i - 1], b = points[i];
			if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y))
				inside = !inside;
		}
		return inside;
	}
}
