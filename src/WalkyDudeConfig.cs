using UnityEngine;

/// <summary>
/// Tuning values shared by the critters; distances are in world units and most sensor values are
/// expected to stay positive.
/// </summary>
public class WalkyDudeConfig : MonoBehaviour
{
	public LayerMask layerMask;

	// WALL + EDGE CHECK

	// NOTE: when testing edge stuff, the dude also jumps off steep slopes so
	// it can be a bit deceiving
	public float radius = 5f; // overall circle query check
	/// <summary>
	/// Kept at or above radius so the ground query reaches past the circle check; a smaller value
	/// reads a grounded critter as airborne.
	/// </summary>
	public float groundDistance = 5f; // should always be at least radius; determines whether the critter has left the ground

	/// <summary>
	/// At least twice radius, so a wall is seen before the body circle is already touching it.
	/// </summary>
	public float wallDistance = 10f; // how far the critter can see walls; should always be at least 2x radius
	public float extraWallDistance = 1f;
	[Tooltip("how far away the 'long check' distance is. they won't turn around if they sense a long wall, but they know about it.")]
	public float wallLongDistance = 5f;
	public float wallCheckYInterval = 3f;
	public float wallCheckYOffset = 3f;
	public int numWallChecks = 3; // how many checks up the surface X to make for walls
	public float edgeCheckOffset = 0.5f; // a positive value, how far in front of the critter we check
	public float edgeCheckYOffset;
	public float edgeFarCheckOffset = 0.7f; // a positive value, how far away the second edge check is
	public float edgeDistance = 1f; // a positive value, how far down an edge they can see
	public float farEdgeDistance = 1.1f;
	public float hopSensorDistance = 0.3f; // a raycast from the critters 0,0 position, this many units in front of them to see if they should jump.
	[Tooltip("If the hop sensors hits something, the normal must have an X of at least this to be valid. prevents hopping.")]
	public float hopSensorNormalMinX = 0.4f;
	/// <summary>
	/// Counted in frames, so the real delay depends on frame rate: at 30 fps, 6 frames is 0.2 s, at
	/// 60 fps it is 0.1 s.
	/// </summary>
	public int edgeSensorFrameThreshold = 6; // how many frames a critter must be stuck on missing an edge check
	public float edgeJumpThreshold = -0.1f;

	[Tooltip("this much movement over the past 5 frames means we're STUCK")]
	public float stuckThreshold = 0.01f;
	public float stuckWaitTime = 0.2f; // how long until a critter will jump if stuck

	[Tooltip("The Y component of the surface normal must be at LEAST this value to be considered a safe slope. otherwise it's too steep and the critter should turn around.")]
	public float steepSlopeThreshold = 0.74f;

	public int steepSlopeSensorFrameThreshold = 3; // how many frames the critter must detect a steep slope to begin going the other way

	// JUMP + HOP
	public Vector2 jumpForce = new Vector2(1.0f, 1.0f);
	public ForceMode2D jumpForceMode;
	public Vector2 hopForce = new Vector2(0, 1);
	public ForceMode2D hopForceMode;

	[Tooltip("when a critter lands, this will determine a normalized 'impact' value, where this value is a 100% impact.")]
	public float maxLandingImpactForce = 20;

	[Tooltip("how much to increase the animation timeScale by, multiplied by (landing force / max landing force)")]
	public float landingImpactAnimScaler = 0.5f;

	// KILL SEQUENCE
	public float deathVelocity = 4f;
	public float deathPosZ = -9;

	public float deathGravityScale = 1;

	public Color deathColor = Color.red;
	public float deathFlashInterval = 0.2f;
	public float deathFlashHold = 0.1f;

	/// <summary>
	/// Total spins on death are the base count plus a random share of the random count, so 10 to 20
	/// with these defaults.
	/// </summary>
	public float deathNumBaseSpins = 10;
	public float deathNumRandomSpins = 10;

	public SuperSimpleTweenSettings deathScaleTween;

	public float enemyKillRadius = 0.5f;
	public float enemyChompRadius = 0.5f;

	public float floorAngleSpeed = 10f;
	public float floorAngleYThreshold = 0.7f;

	public float waterSwimAngleSpeed = 10f;

	// WATER
	public float linearDrag = 1.0f;
	[Tooltip("The rendering sort order when a critter enters the water.")]
	public int waterSortOrder = -1;
	public float waterLinearDrag = 5.0f;

	public PhysicsMaterial2D waterPhysicsMaterial;
	public PhysicsMaterial2D normalPhysicsMaterial;

	[Tooltip("Ground sensor does three checks, left center and right. this X offset is how far off the left and right checks are.")]
	public float groundSensorXoffset = 0.15f;

	public Vector3 groundPosOffset = Vector3.zero;

	public bool dieIfInsideCollider = true;

	// GAPPED
	public float gapHopDistance;
	public Vector2 gapHopForce;
	public float squishSmoothTime = 0.2f;

	[Tooltip("Squishing beyond this will kill the critter.")]
	public float squishDeathThreshold = 0.7f;
	[Tooltip("Squishing beyond this will make the critter pause.")]
	public float squishStopThreshold = 0.7f;

	[Tooltip("when a critter hops over a gap that's higher or lower than the platform they're on, their hop force will have that delta Y added to the force, scaled by this.")]
	public float gapHopHeightBoost = 1.0f;

	[Tooltip("How big does the area on the other size of the gap need to be for the critter to consider hopping there.")]
	public float gapHopSafeAreaSize = 0.2f;

	public float waterHopCheckDistance = 0.7f;

	[Tooltip("How far below the edge the critter will jump from to enter the water.")]
	public float waterHopJumpHeight = 1.0f;

	// SHIP
	public int enterShipSortOrder = -1;

	// PRISON
	public int prisonSortOrder = -1;

	// FALLING
	[Tooltip("Once the Y component of the velocity is higher than this, the critter is considered falling and will enter the fall state.")]
	public float fallVelocity = 1f;
	public float fallAnimSpeed = 3f;

	// CRITTER PATHING TOGETHER
	[Tooltip("The ideal distance between critters.")]
	public float overlapDistance = 1f;
	public float overlapSlowdown = 0.85f;
}
