/*
 * Rebuilds a line mesh each frame that follows a rope's segment positions between two fractions of
 * its length. When useWirePower is set, those fractions come from a power wire. Start must run
 * first, because it creates the LineDrawer on the rope's transform and hands its mesh to the mesh
 * filter. LateUpdate clamps the range and picks a point count. DrawPowerSegment then samples
 * interpolated points, jitters the ones inside the rope, and feeds them to the drawer between
 * Begin and Finish.
 */
using System.Collections.Generic;

using UnityEngine;

public class ElectricityVisuals : MonoBehaviour
{
	public Rope rope;
	public PowerWire powerWire;

	public Vector3 jitter;
	public float zOffset;

	private LineDrawer lineDrawer;
	private MeshRenderer meshRenderer;
	private MeshFilter meshFilter;
	private Transform xform;

	public UVRect fillUVRect;

	public float drawStart;
	public Color32 lineColor;

	public int numLoops = 1;
	public float drawEnd = 1f;

	public bool useWirePower = true;
	[Tooltip("How many segments will be used for each length of 'power' from 0.0 to 1.0")]
	public float segmentsPerUnit = 20;
	public bool fixCorners = true;
	public float uvDeltaPerSegment = 1f;
	public float uvScaler = 1f;
	public float lineWidth = 1f;
	public float scrollSpeed = -6f;

	void Start()
	{
		// Replaces the inspector value with the rope's segment count.
		segmentsPerUnit = rope.numSegments;
		xform = transform;

		meshRenderer = GetComponent<MeshRenderer>();
		meshFilter = GetComponent<MeshFilter>();

		lineDrawer = new LineDrawer(rope.xform);
		lineDrawer.fillUVrect = fillUVRect;
		meshFilter.sharedMesh = lineDrawer.Mesh;
	}

	void LateUpdate()
	{
		if (useWirePower)
		{
			drawStart = powerWire.powerStart;
			drawEnd = powerWire.powerEnd;
		}

		drawStart = Mathf.Clamp01(drawStart);
		drawEnd = Mathf.Clamp01(drawEnd);

		lineDrawer.Begin();

		// At least three points are always drawn; with 20 per unit over 0.25 to 0.75, the count is
		// ceil(10) = 10.
		DrawPowerSegment(drawStart, drawEnd, rope.segments, Mathf.Max(3, Mathf.CeilToInt(segmentsPerUnit * (drawEnd - drawStart))));

		lineDrawer.Finish();
	}

	Vector3 GetPosAlongPath(List<Rope.RopeSegment> path, float pos)
	{
		// Maps 0..1 to a fractional segment index; with 6 segments, pos 0.48 gives 2.4, which
		// lerps 40% of the way from segment 2 to segment 3. Pos 1 lands on the last segment, which
		// is returned directly.
		float len = pos * (path.Count - 1);
		int s = Mathf.FloorToInt(len);
		float frac = len - s;

		Vector3 posA = path[s].Position;
		if (s >= path.Count - 1)
			return posA;

		Vector3 posB = path[s + 1].Position;

		return Vector3.Lerp(posA, posB, frac);
	}

	void DrawPowerSegment(float start, float end, List<Rope.RopeSegment> path, int numSegments)
	{
		start = Mathf.Clamp01(start);
		end = Mathf.Clamp01(end);

		lineDrawer.uvDeltaPerSegment = uvDeltaPerSegment;
		lineDrawer.uvStart = Time.time * scrollSpeed;
		lineDrawer.uvScaler = uvScaler;

		lineDrawer.width = lineWidth;
		lineDrawer.color = lineColor;

		for (int index = 0; index < numSegments; index++)
		{
			// Because numSegments is at least 3, the divisor is never zero; the first point falls
			// on start and the last on end.
			float pos = Mathf.Lerp(start, end, index / ((float)numSegments - 1f));
			Vector3 pt = GetPosAlongPath(path, pos);

			// Points exactly at either end of the rope get alphaScaler 0 and no jitter, while
			// points inside it get alpha 1 and random jitter.
			if (pos > 0 && pos < 1f)
			{
				pt += new Vector3(UnityEngine.Random.Range(-jitter.x, jitter.x), UnityEngine.Random.Range(-jitter.y, jitter.y), 0);
				lineDrawer.alphaScaler = 1f;
			}
			else
			{
				lineDrawer.alphaScaler = 0f;
			}

			pt.z += zOffset;
			pt = xform.InverseTransformPoint(pt);

			if (index > 0)
			{
				lineDrawer.AddPoint(pt, fixCorners);
			}
			else
			{
				// The first point starts a new line, and each later point extends it.
				lineDrawer.StartNewLine(pt);
			}
		}
	}
}
