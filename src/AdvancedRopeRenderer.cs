/*
 * Builds the rope's mesh each frame from the segments of a Rope, using a LineDrawer whose mesh is
 * handed to the MeshFilter. Each point gets its width from the start and end widths, optionally
 * shaped by a RopeWidthCurve, and its color from the start and end colors. While the rope is being
 * destroyed, the alpha fades with its remaining lifetime. The texture advance per segment follows
 * each segment's rest length. A cut splits the color gradient between this renderer and the new
 * one.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class AdvancedRopeRenderer : RopeRenderer
{
	public UVRect ropeUVrect;

	public LineDrawer lineDrawer;

	public float uvStart = 0f;

	public float uvStartRandom = 0f;

	public float uvPerSegment = 0.3f;

	public float uvPerSegmentRandom = 0f;

	/// <summary>
	/// Serialized, so once play mode has applied the random offsets they are not applied again on a
	/// later Start.
	/// </summary>
	public bool hasDoneRandom = false;

	public Color32 startColor = Color.white;

	public Color32 endColor = Color.white;

	private MeshFilter meshFilter;

	private float randomStart = 0f;

	[NonSerialized]
	public RopeWidthCurve widthCurve;

	[NonSerialized]
	public bool hasWidthCurve;

	private void CheckWidthCurve()
	{
		this.widthCurve = base.GetComponent<RopeWidthCurve>();
		this.hasWidthCurve = (this.widthCurve != null);
	}

	private void Start()
	{
		this.CheckWidthCurve();
		this.lineDrawer = new LineDrawer(base.transform);
		// Randomization runs only in play mode, so edit-mode Start calls do not keep adding to the
		// serialized values.
		if (!this.hasDoneRandom && Application.isPlaying)
		{
			this.uvPerSegment += UnityEngine.Random.value * this.uvPerSegmentRandom;
			this.uvStart += UnityEngine.Random.value * this.uvStartRandom;
			this.hasDoneRandom = true;
		}
		this.meshFilter = base.GetComponent<MeshFilter>();
		this.meshFilter.sharedMesh = this.lineDrawer.Mesh;
		// Per-instance offset in [0, 100), added to uvStart in LateUpdate so that ropes sharing
		// settings don't show the same texture phase.
		this.randomStart = UnityEngine.Random.value * 100f;
	}

	private Color32 ScaleColorAlpha(Color32 color)
	{
		if (this.rope.isDestroying)
		{
			// Alpha scales by the remaining lifetime fraction: alpha 200 with lifetime 1.5 of 3
			// gives 100.
			color.a = (byte)Mathf.RoundToInt(color.a * (this.rope.lifetime / this.rope.maxLifetime));
		}
		return color;
	}

	private float GetWidth(float prog)
	{
		// With widths 1 and 2 at prog 0.5 this gives 1.5 * 0.5 = 0.75 before the curve is applied.
		float width = Mathf.Lerp(this.startWidth, this.endWidth, prog) * 0.5f;
		if (this.hasWidthCurve)
		{
			width *= this.widthCurve.widthCurve.Evaluate(prog);
		}
		return width;
	}

	private void LateUpdate()
	{
		// An empty rope skips the update and leaves the previous mesh in place.
		if (this.rope.segments.Count == 0)
		{
			return;
		}
		if (this.lineDrawer == null)
		{
			this.lineDrawer = new LineDrawer(base.transform);
			base.GetComponent<MeshFilter>().sharedMesh = this.lineDrawer.Mesh;
		}
		this.lineDrawer.uvStart = this.uvStart + this.randomStart;
		this.lineDrawer.uvScaler = 0f;
		this.lineDrawer.width = this.GetWidth(0f);
		this.lineDrawer.color = this.ScaleColorAlpha(this.startColor);
		this.lineDrawer.fillUVrect = this.ropeUVrect;
		this.lineDrawer.Begin();
		// Points go into this transform's local space before being added to the mesh.
		this.lineDrawer.StartNewLine(transform.InverseTransformPoint(this.rope.segments[0].Position));
		for (int i = 1; i < this.rope.segments.Count; i++)
		{
			Rope.RopeSegment ropeSegment = this.rope.segments[i];
			// prog runs from 1/(n-1) up to 1; with 5 segments, i = 2 gives 0.5. With a single
			// segment the loop never runs.
			float prog = (float)i / (this.rope.segments.Count - 1);
			this.lineDrawer.width = this.GetWidth(prog);
			// UV advance is scaled by the previous segment's rest length over the rope's current
			// SpringLength: 0.12 against 0.1 gives 1.2 times uvPerSegment.
			this.lineDrawer.uvDeltaPerSegment = this.uvPerSegment * (this.rope.segments[i - 1].springLength / this.rope.SpringLength);
			this.lineDrawer.color = this.ScaleColorAlpha(Color32.Lerp(this.startColor, this.endColor, prog));
			this.lineDrawer.AddPoint(transform.InverseTransformPoint(ropeSegment.Position), true);
		}
		this.lineDrawer.Finish();
	}

	public override void OnCut(RopeRenderer newRenderer, float cutRatio)
	{
		base.OnCut(newRenderer, cutRatio);
		AdvancedRopeRenderer advancedRopeRenderer = newRenderer as AdvancedRopeRenderer;
		// This renderer keeps the gradient up to the cut point, and the new renderer starts from
		// that color, so the two pieces together still span the original gradient.
		this.endColor = Color32.Lerp(this.startColor, this.endColor, cutRatio);
		advancedRopeRenderer.startColor = this.endColor;
	}
}
