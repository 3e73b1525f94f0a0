// The first level: the critter starts on a low ledge, the spaceship lands on a high one across a
// narrow gap; one vertical split slid two units brings the ledges level so the critter can walk home.
using Spine.Unity;
using UnityEngine;

public static class LevelScene
{
	public const float GAP = 0.1f, LOW = 0f, HIGH = 2f;

	/// <summary>
	/// Build needs Prefabs.Register to have run, since the critter reads its config and sounds from
	/// Prefabs fields that only Register sets; otherwise those fields are null.
	/// </summary>
	public static void Build()
	{
		// The shared rig with isTitle false. Its roots, like every root below, stay inactive until
		// Make.Wake.
		Rig.Build(false);
		GameObject world = Make.Obj("World");
		// The low ledge spans x -12 to -0.1 and y -6 to 0, so its top is at LOW and its right edge
		// sits GAP left of zero.
		Make.Ground("LowLedge", world.transform, Make.Box(-12f, -6f, -GAP, LOW));
		// The high ledge spans x 0.1 to 12 with its top at HIGH. This leaves a 0.2 gap between the
		// ledges and a 2-unit step, the amount the split must slide.
		Make.Ground("HighLedge", world.transform, Make.Box(GAP, -6f, 12f, HIGH));
		world.Add<WorldBGM>(w => w.track = MusicSoundBank.TrackList.Moon);
		// With no track, forceTrack comes out false, so this scene's music is left to the WorldBGM
		// set just above.
		Make.Music();
		Critter(-7f, LOW);
		Ship(6f, HIGH);
		// Wake must be the last step: it activates only the roots queued so far and clears the
		// list, so a root made after it would stay inactive.
		Make.Wake();
	}

	static WalkyDude Critter(float x, float y)
	{
		// The body is lifted half a unit so that its 0.5-radius circle rests on the ledge top at
		// y. The skeleton below is shifted back down by the same half unit.
		GameObject g = Make.Obj("BlueCritter", null, x, y + 0.5f);
		g.layer = Layers.CRITTER_INT;
		SkeletonAnimation brent = Make.Skel("Brent", g.transform, 0f, -0.5f);
		brent.gameObject.Add<WalkyDudeSpineEventHandler>(e => e.spineAnim = brent);
		// ShippyDude sits on the skeleton object and starts disabled. WalkyDude holds it through
		// shippyDude.
		ShippyDude shippy = brent.gameObject.Add<ShippyDude>(s => { s.spineAnim = brent; s.enabled = false; });
		return g.Add<WalkyDude>(d =>
		{
			d.config = Prefabs.critterConfig;
			d.soundConfig = Prefabs.critterSounds;
			// Frozen rotation keeps the circle body from rolling.
			d.body = g.Add<Rigidbody2D>(b => b.constraints = RigidbodyConstraints2D.FreezeRotation);
			// Both radii match the 0.5 lift above and the 0.5 radius in the shared critter config.
			d.circleCollider = g.Add<CircleCollider2D>(c => c.radius = 0.5f);
			d.worldObject = g.Add<WorldObject>(w => w.radius = 0.5f);
			d.brent = brent;
			d.meshRenderer = brent.GetComponent<MeshRenderer>();
			d.shippyDude = shippy;
			d.canHopGaps = false;
			d.speed = 1f;
			d.maxSpeed = 2f;
			d.defaultLevelStartAnim = "idle";
		});
	}

	static Spaceship Ship(float x, float y)
	{
		GameObject g = Make.Obj("Spaceship", null, x, y);
		GameObject shakey = Make.Obj("Shakey", g.transform);
		Transform follow = Make.Obj("Follow", g.transform).transform;
		SkeletonAnimation anim = Make.Skel("Saucer", shakey.transform);
		Transform quartersContainer = Make.Obj("QuartersContainer", shakey.transform, 0f, 0.5f).transform;
		// The exit area is its own root, not a child of the ship, so moving the ship's transform
		// does not move it.
		GameObject exit = Make.Obj("ExitArea", null, x, y);
		CritterExitArea area = exit.Add<CritterExitArea>(a =>
		{
			BaseArea.SubArea sub = new BaseArea.SubArea { xform = exit.transform, parent = a };
			// A box 3 wide and 2 high whose bottom edge lies at the exit's origin, which is on the
			// ledge top.
			sub.points.AddRange(Make.Box(-1.5f, 0f, 1.5f, 2f));
			// The bounds are taken from the points, so this must follow AddRange.
			BaseArea.CalculateBounds(sub);
			a.subAreas.Add(sub);
		});
		// The assignment links the area to the ship and also returns the Spaceship. The ship links
		// back through exitArea.
		return area.spaceship = g.Add<Spaceship>(s =>
		{
			s.spineAnim = anim;
			s.splittableMesh = anim.gameObject.Add<SplittableMesh>(m => { m.ignorePhysics = true; m.convexHull.AddRange(Make.Box(-0.5f, 0f, 0.5f, 1f)); });
			s.shakeyShip = shakey.Add<ShakeyShip>(k =>
			{
				k.followTarget = follow;
				// All five waves get a zero base and a 0.05 magnitude.
				k.angleWave = k.angleWaveTwo = k.positionWaveX = k.positionWaveY = k.positionWaveZ = new SineWaveSettings { baseValue = 0f, magnitude = 0.05f };
				k.enabled = false;
			});
			s.rtpcSpeedModifier = shakey.Add<RTPCSpeedModifier>();
			s.wobbler = shakey.Add<SpaceshipWobbler>();
			s.critterQuartersContainer = quartersContainer;
			s.critterQuarters = Make.Obj("Quarters", quartersContainer).transform;
			s.exitArea = area;
			// The takeoff points lie 6 and 20 units above the ship's root.
			s.takeoffPointOne = Make.Obj("TakeoffOne", g.transform, 0f, 6f).transform;
			s.takeoffPointTwo = Make.Obj("TakeoffTwo", g.transform, 0f, 20f).transform;
			s.hoverOffset = new Vector3(0f, 4f, 0f);
			s.landingTweenSettings.duration = 1.5f;
			s.critterSlotWidth = 0.5f;
			// Built through Make.Prefab, so the spark is not queued for Wake and stays out of the
			// scene.
			s.sparkPrefab = Make.Prefab(Spark);
		});
	}

	// The spark that a split ship gives off: a blank particle burst that destroys itself.
	static GameObject Spark()
	{
		GameObject g = Make.Obj("Spark");
		g.Add<ParticleSystem>();
		g.Add<DestroyAfterTime>();
		return g;
	}
}
