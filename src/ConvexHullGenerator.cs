using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Convex hull of a mesh's vertices, or of the given points when there are any (monotone chain,
/// counter-clockwise, no collinear points).
/// </summary>
public class ConvexHullGenerator
{
	public static void Compute(Mesh mesh, List<Vector2> verts, List<Vector2> hull)
	{
		List<Vector2> points = new List<Vector2>();
		if (verts != null)
			points.AddRange(verts);
		else
			foreach (Vector3 v in mesh.vertices)
				points.Add(v);

		hull.Clear();
		if (points.Count < 3)
		{
			hull.AddRange(points);
			return;
		}

		points.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));

		// The lower chain runs left to right and the upper chain back; each drops its last point,
		// which starts the other chain.
		for (int pass = 0; pass < 2; pass++)
		{
			int chainStart = hull.Count;
			for (int i = 0; i < points.Count; i++)
			{
				Vector2 p = points[pass == 0 ? i : points.Count - 1 - i];
				while (hull.Count >= chainStart + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
					hull.RemoveAt(hull.Count - 1);
				hull.Add(p);
			}
			hull.RemoveAt(hull.Count - 1);
		}
	}

	static float Cross(Vector2 o, Vector2 a, Vector2 b)
	{
		return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
	}
}
