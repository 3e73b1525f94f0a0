/*
 * Turns a Ferr2D path into two things: a rectangle of camera bounds and an edge-collider outline
 * that wraps the path in a padded frame. Start uses the game controller's camera controller when
 * none is assigned, passes it the rectangle, and disables the component when no controller is
 * found. Rebuild, which Build also calls, writes the frame followed by the path into
 * boundsCollider.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[SelectionBase]
public class CameraBoundsHelper : MonoBehaviour, Ferr2D_IPath
{
	public Ferr2D_Path path;
	public float padding = 30f;
	public Vector2 boundsInsetSize = new Vector2(10f, 10f);
	public EdgeCollider2D boundsCollider;
	public bool reverse;
	public CameraController cameraController;

	void Start()
	{
		if (cameraController == null && GameController.instance != null && GameController.instance.cameraController != null)
			cameraController = GameController.instance.cameraController;

		if (cameraController != null)
		{
			cameraController.SetCameraBoundsRect(GetBoundsRect());
		}
		else
		{
			enabled = false;
		}
	}

	/// <summary>
	/// Scans every path vertex in world space for the min and max, then shrinks each side by
	/// boundsInsetSize; for example, x from 0 to 100 with an inset of 10 becomes 10 to 90. An empty
	/// path throws at verts[0].
	/// </summary>
	public Rect GetBoundsRect()
	{
		Transform xform = transform;
		List<Vector2> verts = path.pathVerts;
		Vector2 first = xform.TransformPoint(verts[0]);
		float minX = first.x;
		float minY = first.y;

		float maxX = minX;
		float maxY = minY;

		for (int index = 0; index < verts.Count; index++)
		{
			float x = xform.TransformPoint(verts[index]).x, y = xform.TransformPoint(verts[index]).y;
			if (x < minX)
				minX = x;
			else if (x > maxX)
				maxX = x;

			if (y < minY)
				minY = y;
			else if (y > maxY)
				maxY = y;
		}

		// center and halfSize are used only by the debug line below.
		Vector2 center = xform.TransformPoint(new Vector2((minX + maxX) * 0.5f, (minY + maxY) * 0.5f));
		Vector2 halfSize = xform.TransformVector(new Vector2((maxX - minX), (maxY - minY)) * 0.5f);

		Debug.DrawLine(center - (halfSize * 0.5f), center + (halfSize * 0.5f), Color.magenta, 3f);

		minX += boundsInsetSize.x;
		maxX -= boundsInsetSize.x;

		minY += boundsInsetSize.y;
		maxY -= boundsInsetSize.y;

		return Rect.MinMaxRect(minX, minY, maxX, maxY);
	}

	public void Build(bool aFullRebuild)
	{
		Rebuild();
	}

	[ContextMenu("Rebuild")]
	public void Rebuild()
	{
		// Puts the first frame point and the last path point 0.001 lower in y than the points they
		// would otherwise repeat exactly.
		float zeWidth = -0.001f;

		Rect bounds = path.GetBounds();

		List<Vector2> newVerts = new List<Vector2>(path.pathVerts.Count + 5);

		// The frame's corners sit padding outside the path bounds horizontally but padding inside
		// them vertically.
		newVerts.Add(new Vector2(bounds.xMin - padding, bounds.yMin + padding + zeWidth));
		newVerts.Add(new Vector2(bounds.xMin - padding, bounds.yMax - padding));
		newVerts.Add(new Vector2(bounds.xMax + padding, bounds.yMax - padding));
		newVerts.Add(new Vector2(bounds.xMax + padding, bounds.yMin + padding));
		newVerts.Add(new Vector2(bounds.xMin - padding, bounds.yMin + padding));

		// Finds the path vertex nearest the bottom-left of the bounds, so the path part of the
		// outline starts there.
		int closestIndex = 0;
		Vector2 bottomLeftCorner = new Vector2(bounds.xMin, bounds.yMin);
		for (int index = 0; index < path.pathVerts.Count; index++)
		{
			if (Vector2.SqrMagnitude(path.pathVerts[index] - bottomLeftCorner) < Vector2.SqrMagnitude(path.pathVerts[closestIndex] - bottomLeftCorner))
				closestIndex = index;
		}

		int len = path.pathVerts.Count;
		for (int index = 0; index < len; index++)
			newVerts.Add(path.pathVerts[(index + (len * 2) + closestIndex) % len]);

		newVerts.Add(path.pathVerts[closestIndex].AddY(zeWidth));

		for (int index = 0; index < newVerts.Count; index++)
			newVerts[index] = boundsCollider.transform.InverseTransformPoint(path.transform.TransformPoint(newVerts[index]));

		if (reverse)
			newVerts.Reverse();

		boundsCollider.points = newVerts.ToArray();
	}
}
