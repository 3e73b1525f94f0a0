/*
 * Static helpers that draw shapes as line segments, through Debug.DrawLine or, for the gizmo mesh
 * variant, through Gizmos. Circles lie in the xy plane around a centre, and rects sit at a given
 * z. Outlines and meshes go through a transform from local to world space. Every mesh overload
 * passes its vertex and index lists to one routine that traces triangle edges.
 */
using System.Collections.Generic;
using UnityEngine;

// Debug drawing of circles, rects, outlines and mesh wireframes in world space.
public static class DebugUtil
{
	/// <summary>
	/// Number of straight edges in a circle; 16 gives one edge per 22.5 degrees.
	/// </summary>
	const int CircleSegments = 16;

	public static void DebugDrawCircle(Vector3 center, float radius, Color color, float duration = 0f, bool depthTest = true)
	{
		Vector3 prev = center + new Vector3(radius, 0f, 0f);
		// Starts at angle 0 and runs through i == CircleSegments, so the last point lands on 2π
		// and closes the circle.
		for (int i = 1; i <= CircleSegments; i++)
		{
			float angle = i * Mathf.PI * 2f / CircleSegments;
			Vector3 next = center + new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
			Debug.DrawLine(prev, next, color, duration, depthTest);
			prev = next;
		}
	}

	public static void DebugDrawRect(Rect rect, float z, Color color, float duration = 0f)
	{
		Vector3 a = new Vector3(rect.xMin, rect.yMin, z);
		Vector3 b = new Vector3(rect.xMax, rect.yMin, z);
		Vector3 c = new Vector3(rect.xMax, rect.yMax, z);
		Vector3 d = new Vector3(rect.xMin, rect.yMax, z);
		Debug.DrawLine(a, b, color, duration);
		Debug.DrawLine(b, c, color, duration);
		Debug.DrawLine(c, d, color, duration);
		Debug.DrawLine(d, a, color, duration);
	}

	public static void DebugDrawLineList(IList<Vector2> points, Transform xform)
	{
		DebugDrawLineList(points, xform, Color.white);
	}

	// Draws the closed outline through the local points, shifted by offset, in the transform's space.
	public static void DebugDrawLineList(IList<Vector2> points, Transform xform, Color color, float duration = 0f, Vector2 offset = default(Vector2))
	{
		for (int i = 0; i < points.Count; i++)
		{
			Vector3 a = xform.TransformPoint(points[i] + offset);
			// The modulo joins the last point back to the first, closing the outline; a single
			// point draws a zero-length line.
			Vector3 b = xform.TransformPoint(points[(i + 1) % points.Count] + offset);
			Debug.DrawLine(a, b, color, duration);
		}
	}

	public static void DebugDrawMesh(Mesh mesh, Transform xform, Color color)
	{
		DrawTriangles(mesh.vertices, mesh.triangles, xform, color, false);
	}

	public static void DebugDrawMesh(MeshBuilder builder, Transform xform, Color color)
	{
		DrawTriangles(builder.vertices, builder.indices, xform, color, false);
	}

	public static void DebugDrawMeshGizmo(Mesh mesh, Transform xform, Color color)
	{
		DrawTriangles(mesh.vertices, mesh.triangles, xform, color, true);
	}

	static void DrawTriangles(IList<Vector3> vertices, IList<int> indices, Transform xform, Color color, bool gizmo)
	{
		// Gizmos take one shared colour set here, while Debug.DrawLine takes the colour on each
		// call.
		if (gizmo)
			Gizmos.color = color;
		// Indices are read in groups of three, and trailing indices that do not fill a triangle
		// are skipped.
		for (int i = 0; i + 2 < indices.Count; i += 3)
		{
			for (int k = 0; k < 3; k++)
			{
				Vector3 a = xform.TransformPoint(vertices[indices[i + k]]);
				// (k + 1) % 3 pairs the third vertex with the first, closing each triangle; an
				// edge shared by two triangles is drawn twice.
				Vector3 b = xform.TransformPoint(vertices[indices[i + (k + 1) % 3]]);
				if (gizmo)
					Gizmos.DrawLine(a, b);
				else
					Debug.DrawLine(a, b, color);
			}
		}
	}
}
