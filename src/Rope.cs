/*
 * Simulates a 2D mass-spring chain of RopeSegment nodes. Each step clears forces, then applies
 * spring and damping forces between neighbours plus wind, then gravity and air drag, and finally
 * integrates. Anchors pin the first and last segments to transforms, and those segments are
 * re-pinned every step and in LateUpdate. Start randomizes tuning modifiers and, when needsWarmup
 * is set, builds the rope and pre-simulates it. Renderers read segments, isDestroying and lifetime
 * to draw and fade the rope. Each rope is listed in ObjectRegistry.ropes while enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Rope : MonoBehaviour
{
	public Transform anchor;

	public Transform oppositeAnchor;

	public bool cuttable = false;

	public bool reactToTap = true;

	public bool reactToCut = false;

	public bool dynamicAnchor;

	public RopeSettings settings;

	public bool isCutSegment = false;

	[NonSerialized]
	public Transform xform;

	[NonSerialized]
	public RopeRenderer ropeRenderer;

	private RopeSegment anchorSegmentOne;

	private RopeSegment anchorSegmentTwo;

	private float airFrictionModifier;

	private float springConstantModifier;

	private float frictionConstantModifier;

	private float springLengthModifier;

	public float lengthModifier;

	[NonSerialized]
	public bool isDestroying;

	[NonSerialized]
	public float maxLifetime;

	[NonSerialized]
	public float lifetime;

	public int numSegments = 10;

	[NonSerialized]
	public List<RopeSegment> segments = new List<RopeSegment>();

	public bool needsWarmup = true;

	private Vector2 windForce = Vector2.zero;

	/// <summary>
	/// Example: settings 0.1 plus random modifier 0.02 plus lengthModifier 0 gives 0.12. This value
	/// is the rest length for newly built segments and the reference for renderer UV scaling.
	/// </summary>
	public float SpringLength
	{
		get
		{
			return this.settings.springLength + this.springLengthModifier + this.lengthModifier;
		}
	}

	private void Awake()
	{
		this.xform = base.transform;
		if (this.anchor == null)
		{
			// Defaulting to its own transform means the first segment is always pinned unless
			// SetAnchor(null) is called later.
			this.anchor = this.xform;
		}
		this.ropeRenderer = base.GetComponent<AdvancedRopeRenderer>();
	}

	/// <summary>
	/// Update counts lifetime down and destroys the object below zero, while renderers fade by
	/// lifetime/maxLifetime.
	/// </summary>
	public void StartDestroying(float duration)
	{
		this.maxLifetime = duration;
		this.lifetime = duration;
		this.isDestroying = true;
	}

	private void Start()
	{
		// Each modifier is a random amount between 0 and its settings range, added on top of the
		// base setting.
		this.airFrictionModifier = UnityEngine.Random.value * this.settings.randomAirFriction;
		this.springConstantModifier += UnityEngine.Random.value * this.settings.randomSpringConstant;
		this.frictionConstantModifier += UnityEngine.Random.value * this.settings.randomFrictionConstant;
		this.springLengthModifier += UnityEngine.Random.value * this.settings.randomSpringLength;
		// When false, no segments are built here and segments stays as set, for instance by
		// RuntimeInit.
		if (this.needsWarmup)
		{
			this.Init(this.settings.warmupIterations);
		}
	}

	private void OnEnable()
	{
		ObjectRegistry.ropes.Add(this);
	}

	private void OnDisable()
	{
		ObjectRegistry.ropes.Remove(this);
	}

	private void Init(int warmupIterations)
	{
		if (this.oppositeAnchor != null)
		{
			this.BuildRope(base.transform.position, this.oppositeAnchor.position);
		}
		else
		{
			// With no opposite anchor the rope hangs straight down for SpringLength * numSegments,
			// with a small random sideways offset: 10 segments at 0.1 end 1 unit below.
			this.BuildRope(base.transform.position, base.transform.position + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), -this.SpringLength * this.numSegments, 0f));
		}
		this.SetAnchor(this.anchor);
		this.SetOppositeAnchor(this.oppositeAnchor);
		// Warmup steps at the fixed timestep so the rope has settled before it is first drawn.
		for (int i = 0; i < warmupIterations; i++)
		{
			this.Simulate(Time.fixedDeltaTime);
		}
	}

	public void SetAnchor(Transform anchor)
	{
		this.anchor = anchor;
		if (this.anchorSegmentOne != null)
		{
			this.anchorSegmentOne.anchored = false;
			this.anchorSegmentOne = null;
		}
		// A non-null anchor requires at least one segment.
		this.anchorSegmentOne = ((anchor == null) ? null : this.segments[0]);
		if (this.anchorSegmentOne != null)
		{
			this.anchorSegmentOne.anchored = true;
			this.anchorSegmentOne.position = anchor.position;
			this.anchorSegmentOne.z = anchor.position.z;
		}
	}

	public void SetOppositeAnchor(Transform anchor)
	{
		this.oppositeAnchor = anchor;
		if (this.anchorSegmentTwo != null)
		{
			// The old end segment may no longer be in segments once the list has been replaced, so
			// it is only unpinned if still present.
			if (this.segments.Contains(this.anchorSegmentTwo))
			{
				this.anchorSegmentTwo.anchored = false;
			}
			this.anchorSegmentTwo = null;
		}
		this.anchorSegmentTwo = ((anchor == null) ? null : this.segments[this.segments.Count - 1]);
		if (this.anchorSegmentTwo != null)
		{
			this.anchorSegmentTwo.anchored = true;
			this.anchorSegmentTwo.position = anchor.position;
			this.anchorSegmentTwo.z = anchor.position.z;
		}
	}

	public void RuntimeInit(List<RopeSegment> segments)
	{
		this.segments.Clear();
		this.segments.AddRange(segments);
		// numSegments must match the list, because GetClosestPoint and SimpleRopeRenderer size
		// their work by it.
		this.numSegments = segments.Count;
	}

	private void BuildRope(Vector3 start, Vector3 end)
	{
		this.segments = new List<RopeSegment>();
		for (int i = 0; i < this.numSegments; i++)
		{
			RopeSegment ropeSegment = new RopeSegment();
			// Segments are spread evenly from start to end: with 10 segments, i = 9 lands exactly
			// on end.
			Vector3 position = Vector3.Lerp(start, end, (float)i / (this.numSegments - 1));
			ropeSegment.position = position;
			ropeSegment.z = position.z;
			ropeSegment.springLength = this.SpringLength;
			ropeSegment.mass = this.settings.segmentMass + UnityEngine.Random.value * this.settings.randomSegmentMass;
			this.segments.Add(ropeSegment);
		}
	}

	private RopeSegment MakeAnchor(RopeSegment segment)
	{
		segment.anchored = true;
		return segment;
	}

	private void FixedUpdate()
	{
		this.Simulate(Time.fixedDeltaTime);
	}

	private void Update()
	{
		// FixedUpdate does not run while time is paused, so the rope is stepped here instead with
		// the fixed timestep.
		if (Time.timeScale == 0f)
		{
			this.FixedUpdate();
		}
		if (this.isDestroying)
		{
			this.lifetime -= Time.deltaTime;
			if (this.lifetime < 0f)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}

	private Vector2 GetAnchorPos(Vector3 worldPos)
	{
		// dynamicAnchor maps the anchor position through the split manager instead of using it
		// directly.
		if (this.dynamicAnchor && GameController.instance != null)
		{
			return GameController.instance.splitManager.GetSplitPosition(worldPos);
		}
		return new Vector2(worldPos.x, worldPos.y);
	}

	private void LateUpdate()
	{
		// Re-pins the ends after Update so they follow anchor movement between physics steps. Only
		// x and y are updated; z keeps its value from SetAnchor.
		if (this.anchorSegmentOne != null)
		{
			this.anchorSegmentOne.position = this.GetAnchorPos(this.anchor.position);
		}
		if (this.anchorSegmentTwo != null)
		{
			this.anchorSegmentTwo.position = this.GetAnchorPos(this.oppositeAnchor.position);
		}
	}

	private void Simulate(float dt)
	{
		if (this.anchorSegmentOne != null)
		{
			this.anchorSegmentOne.position = this.GetAnchorPos(this.anchor.position);
		}
		if (this.anchorSegmentTwo != null)
		{
			this.anchorSegmentTwo.position = this.GetAnchorPos(this.oppositeAnchor.position);
		}
		for (int i = 0; i < this.segments.Count; i++)
		{
			this.segments[i].force = Vector2.zero;
		}
		// Springs act between consecutive pairs, and wind is added to every segment except the
		// last.
		for (int j = 0; j < this.segments.Count - 1; j++)
		{
			RopeSegment segOne = this.segments[j];
			RopeSegment segTwo = this.segments[j + 1];
			this.ApplySpringForce(segOne, segTwo);
			segOne.force += this.windForce * this.settings.windForceScaler;
		}
		// Wind lasts one step, so ApplyWind must be called again to keep it blowing.
		this.windForce = Vector2.zero;
		for (int k = 0; k < this.segments.Count; k++)
		{
			this.ApplyOtherForces(this.segments[k]);
			// Anchored segments still collect force, but ResolveForces ignores it.
			this.ResolveForces(this.segments[k], dt);
		}
	}

	private void ApplySpringForce(RopeSegment segOne, RopeSegment segTwo)
	{
		Vector2 offset = segOne.position - segTwo.position;
		float distance = offset.magnitude;
		// When maxDist is positive and the pair is stretched beyond it, segTwo is moved back to
		// exactly maxDist unless it is anchored.
		if (this.settings.maxDist > 0f && distance > this.settings.maxDist)
		{
			offset = offset.normalized * this.settings.maxDist;
			if (!segTwo.anchored)
			{
				segTwo.position = segOne.position - offset;
			}
			distance = this.settings.maxDist;
		}
		Vector2 springForce = Vector2.zero;
		if (distance > 0f)
		{
			// Hooke's law along the unit offset. Example: distance 0.15, rest 0.1 and k 10000 give
			// a force of 500 on segOne toward segTwo. The rest length comes from segOne.
			springForce += offset / distance * (distance - segOne.springLength) * -(this.settings.springConstant + this.springConstantModifier);
		}
		// Damping acts against the pair's relative velocity.
		springForce += -(segOne.velocity - segTwo.velocity) * (this.settings.frictionConstant + this.frictionConstantModifier);
		segOne.force += springForce;
		// The force is applied equal and opposite to each segment of the pair.
		segTwo.force -= springForce;
	}

	private void ApplyOtherForces(RopeSegment segment)
	{
		Vector2 gravityForce = (!this.isCutSegment) ? this.settings.gravity : this.settings.cutGravity;
		gravityForce *= segment.mass;
		segment.force += gravityForce;
		segment.force += -segment.velocity * (this.settings.airFriction + this.airFrictionModifier);
	}

	private void ResolveForces(RopeSegment segment, float dt)
	{
		if (segment.anchored)
		{
			return;
		}
		// Velocity is updated first and the new velocity then moves the position; anchored
		// segments stay put.
		segment.velocity += segment.force / segment.mass * dt;
		segment.position += segment.velocity * dt;
	}

	public void ApplyWind(Vector2 windForce)
	{
		this.windForce = windForce;
	}

	/// <summary>
	/// Returns the nearest point on the polyline, which has z 0, and outputs the index of the
	/// span's first segment. The loop bound is numSegments; with fewer than two segments the index
	/// is -1 and worldPos is returned.
	/// </summary>
	public Vector3 GetClosestPoint(Vector3 worldPos, out int segmentIndex)
	{
		RopeSegment prevSegment = this.segments[0];
		float closestDistance = float.MaxValue;
		int closestIndex = -1;
		Vector3 closestPoint = worldPos;
		for (int i = 1; i < this.numSegments; i++)
		{
			RopeSegment segment = this.segments[i];
			Vector2 closestPointOnLine = MathUtil.GetClosestPointOnLine(prevSegment.position, segment.position, worldPos, true);
			float distance = Vector2.Distance(closestPointOnLine, worldPos);
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closestPoint = closestPointOnLine;
				closestIndex = i - 1;
			}
			prevSegment = segment;
		}
		segmentIndex = closestIndex;
		return closestPoint;
	}

	public void GetTapped(int segmentIndex, Vector3 position)
	{
		// Each axis gets a random speed of 10 to 15 with a random sign.
		this.segments[segmentIndex].velocity = new Vector2(UnityEngine.Random.Range(10f, 15f) * MathUtil.RandomSign(), UnityEngine.Random.Range(10f, 15f) * MathUtil.RandomSign());
		if (this.settings.tapAudio != null)
		{
			AudioLibrary.sfxPoint(this.settings.tapAudio, position, -1f);
		}
	}

	/// <summary>
	/// A simulation node with a 2D position; z is kept separately and combined with it only by
	/// Position.
	/// </summary>
	public class RopeSegment
	{
		public Vector2 position;

		public float z;

		public bool anchored = false;

		public Vector2 force = Vector2.zero;

		public Vector2 velocity = Vector2.zero;

		public float mass;

		public float springLength;

		public Vector3 Position
		{
			get
			{
				return new Vector3(this.position.x, this.position.y, this.z);
			}
		}

		public RopeSegment(Vector2 pos, float springLength, Vector2 velocity, Vector2 force, float mass)
		{
			this.position = pos;
			this.springLength = springLength;
			this.velocity = velocity;
			this.force = force;
			this.mass = mass;
		}

		public RopeSegment()
		{
		}
	}
}
