/*
 * Draws the rope with a LineRenderer by copying segment positions every LateUpdate, with a linear
 * width from startWidth to endWidth.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class SimpleRopeRenderer : RopeRenderer
{
	private LineRenderer lineRenderer;

	private Vector3[] positions;

	public int sortOrder;

	protected override void Awake()
	{
		this.Init();
	}

	/// <summary>
	/// Unlike the base Init, this always takes the Rope from this object and sizes the position
	/// buffer to it.
	/// </summary>
	public override void Init()
	{
		this.lineRenderer = base.GetComponent<LineRenderer>();
		this.rope = base.GetComponent<Rope>();
		this.lineRenderer.sortingOrder = this.sortOrder;
		this.ResizeRope();
	}

	private void ResizeRope()
	{
		this.positions = new Vector3[this.rope.numSegments];
		this.lineRenderer.SetVertexCount(this.rope.numSegments);
	}

	private void LateUpdate()
	{
		// Rebuilds the buffer when numSegments changes, for example after RuntimeInit. The loop
		// below relies on segments.Count matching numSegments.
		if (this.positions.Length != this.rope.numSegments)
		{
			this.ResizeRope();
		}
		for (int i = 0; i < this.rope.segments.Count; i++)
		{
			Rope.RopeSegment ropeSegment = this.rope.segments[i];
			this.positions[i] = ropeSegment.Position;
		}
		this.lineRenderer.SetWidth(this.startWidth, this.endWidth);
		this.lineRenderer.SetPositions(this.positions);
	}
}
