/*
 * Drives one physics-based 2D critter. Each FixedUpdate carries it with any moving platform and
 * checks whether it is stuck, buried or pinched. It then casts rays to set the ground, wall, hop,
 * edge and slope flags, lets the current state object react, and pushes the Rigidbody2D with the
 * left and right motors. Update runs the state's per-frame logic, flips the Spine skeleton to
 * match horizontal velocity and smooths the body's rotation toward the floor or swim angle. States
 * are built in Awake and switched only through SetState. Water, tapping, chomping, death and
 * reaching the exit change shared fields and start coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using System.Linq;

[SelectionBase]
public class WalkyDude : MonoBehaviour
{
	/// <summary>
	/// Set in Awake from this.gameObject; NonSerialized so it is never saved with the component.
	/// </summary>
	[NonSerialized]
	public GameObject _gameObject;
	public WalkyDudeConfig config;
	public WalkyDudeAudioLibrary soundConfig;
	public Rigidbody2D body;
	public WorldObject worldObject;
	/// <summary>
	/// Start applies this twice, before and after picking the first state, so it is the facing in
	/// force once Start finishes.
	/// </summary>
	public bool initiallyRight = true;
	public enum Type
	{
		Blue = 0,
		Orange = 1,
		Red = 2,
		Enemy = 3
	}
	/// <summary>
	/// Die picks a sound from this value; Enemy and DeathArea have no sound branch there.
	/// </summary>
	public enum DeathType : int
	{
		Enemy = 0,
		Squished = 1,
		InTerrain = 2,
		DeathArea = 3,
		Laser = 4,
		DeathArea_Lava = 5,
		DeathArea_Tar = 6,
		DeathArea_Urchin = 7
	}
	
	public Type type;
	/// <summary>
	/// Chooses the registry list in OnEnable and OnDisable, so it must not change while enabled, or
	/// Remove targets the wrong list. It also gates RunEnemyCollisions and keeps Die from reporting
	/// to analytics and GameController.
	/// </summary>
	public bool isEnemy = false;
	/// <summary>
	/// Read by CreateStates during Awake: attackState exists only if this is true then.
	/// RunEnemyCollisions uses it to make the friendly critter attack instead of being chomped.
	/// </summary>
	public bool killsEnemies = false;
	public ForceMode2D forceMode = ForceMode2D.Impulse;
	/// <summary>
	/// Motor force per FixedUpdate; both this and maxSpeed are multiplied by SpeedScaler before
	/// use.
	/// </summary>
	public float speed = 5f;
	public float maxSpeed = 10f;

	/// <summary>
	/// Each motor pushes on its own, so both set at once push both ways; MovementScaler reports -1
	/// in that case.
	/// </summary>
	public bool leftMotor = false;
	public bool rightMotor = false;
	
	public CircleCollider2D circleCollider;
	/// <summary>
	/// Overwritten from config.radius in Awake; used for chomp and attack distances between
	/// critters.
	/// </summary>
	[HideInInspector]
	public float radius = 5f;
	/// <summary>
	/// The collider's radius as read in Awake; most ray lengths and offsets are built from it.
	/// </summary>
	private float colliderRadius;

	/// <summary>
	/// Static, so every critter shares it: it spaces out the saucer-entry sounds of critters
	/// arriving together.
	/// </summary>
	private static float _lastEnterSoundTime = -1f;
	private float lastLandingSFXTime = -1f;

	/// <summary>
	/// Sum of walkable ground normals, normalized in CheckSensors; stays zero when no ground ray
	/// hit a walkable surface.
	/// </summary>
	private Vector2 floorNormal;
	/// <summary>
	/// Accumulates ground hit points, then becomes their average plus config.groundPosOffset.
	/// </summary>
	private Vector3 groundPos;
	public bool isOnGround = false;
	public bool isInWater = false;
	
	public bool bumpSensor = false;
	public bool hopSensor = false;
	public bool longWallSensor = false;
	public bool dropoffSensor = false;
	/// <summary>
	/// Counts consecutive sensor passes where both edge rays missed; reset to zero on any edge hit
	/// or by ClearSensors.
	/// </summary>
	public int dropoffSensorCount = 0;
	public Vector2 dropoffSensorNormal;
	public bool steepSlopeSensor = false;
	public int steepSlopeSensorCount = 0;
	public float leftEdgeRelativeY;
	public float rightEdgeRelativeY;
	public bool checkEdgeDropoffs = true;

	public bool canWalk = true;
	public bool canJump = false;
	public bool canEdgeBalance;
	public bool canHopGaps = true;
	public float edgeBalanceWait = 2f;
	public bool jumpOffEdges;

	public MeshRenderer meshRenderer;
	public Spine.Unity.SkeletonAnimation brent;
	
	public bool needsPower;

	public float animationWalkScaler = 1f;
	public float animationWalkScalerMAX = 1f;
	public float powerLevel = 1f;

	/// <summary>
	/// Start enters levelStartState when true, otherwise calls BeginLevel at once.
	/// </summary>
	public bool waitOnStart = true;
	public bool orientToGroundAngle = true;

	public string defaultLevelStartAnim = "idle";
	public float hopAnimTimeScale = 1.4f;
	[Tooltip("What time to sync up with the walk anim")]
	public float hopAnimSyncTime = 0.5f;
	public Transform xform;
	
	public bool drawSensors = false;
	public bool isStuck = false;

	public ShippyDude shippyDude;

	/// <summary>
	/// Restored as the sort order when leaving water and when dying.
	/// </summary>
	[NonSerialized]
	public int defaultSortingOrder;

	public string[] levelStartAnims;
	[Tooltip("which anims are ok to use when critter starts in water")]
	public string[] levelStartWaterAnims;

	public string hopAnimName;
	/// <summary>
	/// Applies the hop only while vertical velocity is at most 2, so calls made while already
	/// rising do not stack: with velocity.y 3 the hop is dropped.
	/// </summary>
	public void Hop(float xScaler)
	{
		if (printHopLogs)
			Debug.Log("HOP " + xScaler+"    velo "+body.velocity);
		if (body.velocity.y <= 2f)
		{
			body.AddForce(new Vector2(xScaler * config.hopForce.x, config.hopForce.y), config.hopForceMode);
		}
		else
		{
			if (printHopLogs)
				Debug.Log("aborted hop due to velocity");
		}
	}

	/// <summary>
	/// Horizontal direction comes from DirectionScaler. Extra height is gapHopYdelta times
	/// gapHopHeightBoost: with gapHopForce (6, 8), facing left, delta 1 and boost 2, the impulse is
	/// (-6, 10). Ground and sensors are cleared so stale edge readings don't carry into the flight.
	/// </summary>
	public void GapHop(float xScaler)
	{
		Vector2 force = config.gapHopForce;
		force.x *= this.DirectionScaler;
		force.y += this.gapHopYdelta * this.config.gapHopHeightBoost;
		
		body.AddForce(force, ForceMode2D.Impulse);
		isOnGround = false;
		ClearSensors();
	}

	public void Jump(float xScaler)
	{
		if (printHopLogs)
			Debug.Log("JUMP " + xScaler);
		body.AddForce(new Vector2(xScaler * config.jumpForce.x, config.jumpForce.y), config.jumpForceMode);
	}
	
	

	public void Wait(float howLong, Action action)
	{
		// Time and callback are stored before SetState so the state's Enter or ReEnter sees them.
		waitState.time = howLong;
		waitState.callback = action;
		SetState(waitState);
	}

	public void Walk()
	{
		SetState(walkState);
	}

	public void PlayIdleAnim()
	{
		this.brent.PlayAnimation("idle", true, 1.5f);
	}
	
	public bool isRolling = false;

	public MovingPlatform movingPlatform;

	/// <summary>
	/// Only the sign of x is used: a negative value flips the skeleton, and zero counts as facing
	/// right.
	/// </summary>
	public void SetAnimScale(float x, float y)
	{
		this.brent.skeleton.FlipX = x < 0;
	}

	// Use this for initialization
	private void Awake()
	{
		xform = this.transform;
		circleCollider = GetComponent<CircleCollider2D>();
		// Read before AnchorToGround, whose ray length and snap distance depend on it.
		colliderRadius = circleCollider.radius;
		
		radius = config.radius;

		_gameObject = this.gameObject;
		defaultSortingOrder = meshRenderer.sortingOrder;

		origBrentPos = brent.transform.localPosition;

		// Value from 0 to 99 that offsets StuckDetection's every-fourth-frame sampling per
		// critter.
		randomSeed = UnityEngine.Random.Range(0, 100);

		if (spineEvents == null)
		{
			spineEvents = brent.GetComponent<WalkyDudeSpineEventHandler>();
		}
		
		// Snaps the critter down onto ground found within one unit below its collider.
		AnchorToGround(1f);

		// Runs last, so the states bind to a critter whose cached fields are already set.
		CreateStates();
	}

	/// <summary>
	/// A rolling critter goes straight to ragdoll and sets skipBeginLevelStateChange, so later
	/// BeginLevel calls are ignored. Otherwise the first state is picked only if none was set yet.
	/// </summary>
	void Start()
	{
		SetDirection(initiallyRight ? Direction.Right : Direction.Left);

		if (isRolling)
		{
			skipBeginLevelStateChange = true;
			SetState(ragdollState);
		}
		
		if (currentState == null)
		{
			if (waitOnStart)
			{
				SetState(levelStartState);
			}
			else
			{
				BeginLevel();
			}
		}

		SetDirection(initiallyRight ? Direction.Right : Direction.Left);	
		
		// With the water count at zero this clamps back to zero without logging and applies the
		// dry drag, material and sort order; a positive count drops by one.
		SetInWater(false, false);
	}

	void OnEnable()
	{
		if (isEnemy)
		{
			ObjectRegistry.enemyCritters.Add(this);
		}
		else
		{
			ObjectRegistry.friendlyCritters.Add(this);
		}
		ObjectRegistry.allCritters.Add(this);

		// Restarts the swim loop when re-enabled inside water, since OnDisable stopped it.
		if (isInWater && this.swimAudioLoop == null)
		{
			OnEnterWater();
		}
	}

	void OnDisable()
	{
		if (isEnemy)
		{
			ObjectRegistry.enemyCritters.Remove(this);
		}
		else
		{
			ObjectRegistry.friendlyCritters.Remove(this);
		}
		ObjectRegistry.allCritters.Remove(this);

		DisableWaterAudio();
	}
	
	public bool IsOnscreen
	{
		get 
		{
			// Without a GameController the critter always counts as onscreen.
			if (GameController.instance != null)
				return GameController.instance.cameraController.IsPointOnscreen((Vector2)this.xform.position, -0.04f);
			return true;
		}
	}

	/// <summary>
	/// Casts down from the centre for rayDist plus the radius, then moves the centre to one radius
	/// above the hit: with radius 0.5 and a hit 1.2 away it moves down 0.7.
	/// </summary>
	void AnchorToGround(float rayDist)
	{
		RaycastHit2D hit;
		if (CheckRay(xform.position, Vector3.down, rayDist + colliderRadius, out hit))
		{
			xform.Translate(0, -(hit.distance - colliderRadius), 0);
		}
	}

	[NonSerialized]
	public bool skipBeginLevelStateChange;

	/// <summary>
	/// Only a null or level-start state is replaced by walking; any other state is kept. Sensors
	/// are cleared first so readings taken while waiting don't fire at once.
	/// </summary>
	public void BeginLevel()
	{
		if (skipBeginLevelStateChange)
			return;
		
		ClearSensors();
		
		if (currentState == null || currentState == levelStartState)
		{
			SetState(walkState);
		}
	}
	
	private int numGroundHits = 0;
	
	private float floorAngle = 0;
	private float floorAngleVelocity = 0;
	
	private float highestY;
	private float closestX;
	/// <summary>
	/// GapHop adds this times config.gapHopHeightBoost to the vertical impulse.
	/// </summary>
	public float gapHopYdelta;
	
	/// <summary>
	/// The platform is carried first so the rays see the carried position. Sensors run before the
	/// state so it reads fresh flags, and motors run last so they act on what the state decided.
	/// </summary>
	void FixedUpdate()
	{
		bool oldIsOnGround = isOnGround;
		UpdateMovingPlatform();
		CheckStuckInTerrain();

		CheckPinchPoints();
		
		if (isEnemy)
		{
			RunEnemyCollisions();
		}

		if (canWalk)
		{
			StuckDetection();
		}

		CheckSensors(this.DirectionScaler);
		
		// True only on the step the critter goes from airborne to grounded.
		if (isOnGround && !oldIsOnGround)
		{
			OnFall();
		}

		if (currentState != null)
		{
			currentState.FixedUpdate();
		}

		if (canWalk)
		{
			float speedScaler = SpeedScaler;
			if (rightMotor)
			{
				// Force is added only while below the cap; velocity itself is not clamped. With
				// maxSpeed 10 and scaler 0.5 the push stops once vx reaches 5.
				if (body.velocity.x < maxSpeed * speedScaler)
				{
					Vector2 force = new Vector2(speed * speedScaler, 0);
					// Grounded and dry, the push is multiplied by floorNormal.y: 5 becomes 4 on a
					// slope with normal y 0.8, and becomes 0 when no walkable normal was found.
					if (isOnGround && !isInWater)
					{
						// when running up slopes, push in parallel with surface
						// rather than straight to the right. 
						force.x *= floorNormal.y;
						force.y *= -floorNormal.x;
					}
					// A powerLevel of 0 from SetPowered cancels the motor force.
					body.AddForce(force * powerLevel, forceMode);
				}
			}

			if (leftMotor)
			{
				if (body.velocity.x > -maxSpeed * speedScaler)
				{
					Vector2 force = new Vector2(-speed * speedScaler, 0);
					if (isOnGround && !isInWater)
					{
						// when running up slopes, push in parallel with surface
						// rather than straight to the right. 
						force.x *= floorNormal.y;
						force.y *= -floorNormal.x;
					}
					body.AddForce(force * powerLevel, forceMode);
				}
			}
		}
	}

	void OnFall()
	{
		// Only landings faster than 5 units per second downward play the sound.
		if (this.body.velocity.y < -5f)
		{
			LandSFX();
		}
	}
	
	/// <summary>
	/// Counts consecutive FixedUpdates spent inside terrain.
	/// </summary>
	private int insideColliderCounter = 0;
	public void LandSFX()
	{
		// At most one landing sound per 0.3 seconds per critter.
		if (Time.time - lastLandingSFXTime < 0.3f)
		{
			return;
		}
		brent.SFXTrigger(this.soundConfig.land);
		lastLandingSFXTime = Time.time;
	}
	
	/// <summary>
	/// Sliding windows for StuckDetection, sampled every fourth frame: ten local positions, five
	/// unsplit world positions and five platform-local positions.
	/// </summary>
	private FastValueList<Vector2> lastPositionQueue = new FastValueList<Vector2>(10);
	private FastValueList<Vector2> lastUnsplitPositionQueue = new FastValueList<Vector2>(5);
	private FastValueList<Vector2> lastPlatformPositionQueue = new FastValueList<Vector2>(5);
	public bool isSquished = false;
	/// <summary>
	/// Counts pinch checks below the death threshold; reset only when the critter is not squished
	/// at all.
	/// </summary>
	private int squishCounter = 0;
	public Vector2 currSquish = Vector2.one;
	public Vector2 squishSmoothVelocity = Vector2.zero;
	/// <summary>
	/// Number of water volumes currently overlapped; isInWater is true while it is above zero.
	/// </summary>
	private int waterBodyCount;

	public string swimAnimName = "walk";
	
	/// <summary>
	/// The tap boost expires before the state's Update runs, so the state sees the current speed.
	/// The state's LateUpdate is called at the end of this Update, not from Unity's LateUpdate.
	/// </summary>
	void Update()
	{
		ResetTapSpeed();
		if (currentState != null)
		{
			currentState.Update();
		}
		
		// assume there's a direction change if speed is very slow
		if (Mathf.Abs(body.velocity.x) > 0.01f)
		{
			// Flips only the skeleton, not direction, so the drawn facing can differ from
			// DirectionScaler while sliding backwards.
			SetAnimScale(Mathf.Sign(body.velocity.x), 1f);
		}

		if (orientToGroundAngle
				&& !isRolling)
		{
			OrientToGroundAngle();
		}
		
		if (isInWater)
		{
			OnUpdateWater();
		}

		if (currentState != null)
		{
			currentState.LateUpdate();
		}
	}


	private Vector3 origBrentPos;
	private int randomSeed;
	

	/// <summary>
	/// Moves the critter by the platform's delta. For rotation, its position in platform space is
	/// turned by deltaRotation through the radian helpers, and the gap between the old and new
	/// point is applied as an extra translation.
	/// </summary>
	private void UpdateMovingPlatform()
	{
		if (movingPlatform != null)
		{
			xform.Translate(movingPlatform.deltaPosition);
			
			if (movingPlatform.deltaRotation != 0)
			{
				Vector2 dirToPlatform = movingPlatform.xform.InverseTransformPoint(xform.position);
				Vector2 rotatedDir = Extensions.RadToVector(Extensions.VectorToRad(dirToPlatform) + movingPlatform.deltaRotation);
				Vector2 newPos = rotatedDir * dirToPlatform.magnitude;
				Vector2 trans = newPos - dirToPlatform;
				
				xform.Translate(trans);
			}
		}
	}

	public float SpeedScaler
	{
		get
		{
			// Zero while squished, so both motors stop pushing.
			if (isSquished)
			{
				return 0;
			}
			
			float speedScaler = 1f;
			if (isInWater)
			{
				speedScaler = this.waterSpeedScaler;
			}
			// Product of all factors: in water at 0.5 with a tap at 1.5 and the others at 1, the
			// result is 0.75.
			return speedScaler * this.customSpeedScaler * this.overlapSpeedScaler * this.tapSpeedScaler;
		}
	}

	/// <summary>
	/// Target angle is 0 when airborne and dry, so the critter rights itself. A floor normal at 100
	/// degrees gives 10; if the edge normal gives 20 and no dropoff is sensed, the two average to
	/// 15. In water the body points along its velocity, with 180 added when facing left to match
	/// the flipped skeleton.
	/// </summary>
	private void OrientToGroundAngle()
	{
		float targetAngle = 0;
		bool isWalkableSlope = floorNormal.y >= config.floorAngleYThreshold;
		
		if (isOnGround && (!isSquished) && isWalkableSlope)
		{
			targetAngle = Extensions.VectorToRad(floorNormal) * Mathf.Rad2Deg - 90;
			if (!dropoffSensor && dropoffSensorNormal.y >= config.floorAngleYThreshold)
			{
				targetAngle += Extensions.VectorToRad(dropoffSensorNormal) * Mathf.Rad2Deg - 90;
				
				targetAngle *= 0.5f;
			}
		}

		if (isInWater && !isSquished)
		{
			Vector2 velocityDir = body.velocity;
			float swimAngle = Extensions.VectorToRad(velocityDir) * Mathf.Rad2Deg;
			if (this.DirectionScaler < 0)
			{
				swimAngle = 180f + swimAngle;
			}
			targetAngle = swimAngle;
			
			// in water level start, don't futz around with angles (keeps him up when popped out of water)
			if (currentState == levelStartState)
			{
				// Returns before smoothing, so the rotation is left as it is.
				return;
			}
		}

		float angleSpeed = isInWater ? config.waterSwimAngleSpeed : config.floorAngleSpeed;
		
		floorAngleVelocity = MathUtil.FixVelo(floorAngleVelocity);
		// The floor or swim speed from config, scaled by deltaTime, is passed as the smoothing
		// time.
		floorAngle = Mathf.SmoothDampAngle(floorAngle, targetAngle, ref floorAngleVelocity, angleSpeed * Time.deltaTime);
		transform.localRotation = Quaternion.AngleAxis(floorAngle, Vector3.forward);
	}

	/// <summary>
	/// Rebuilds ground state from scratch each call: the centre ray plus two offset rays, or only
	/// the centre ray when squished. Edge sensors run only when grounded and dry; otherwise
	/// dropoffSensor and its count keep their last values, while steepSlopeSensor is reset.
	/// </summary>
	public void CheckSensors(float directionScaler)
	{
		if (directionScaler == 0)
		{
			Debug.Log("ZERO SCALER");
		}

		
		MovingPlatform oldMovingPlatform = this.movingPlatform;
		movingPlatform = null;
		
		this.worldObject.localOffset = Vector3.zero;
		numGroundHits = 0;
		isOnGround = false;
		floorNormal = Vector2.zero;
		groundPos = Vector3.zero;
		CheckGround(0);

		float groundSensorXoffset = config.groundSensorXoffset;
		
		// don't need these extra sensors if we're squished
		if (!isSquished)
		{
			CheckGround(-groundSensorXoffset);
			CheckGround(groundSensorXoffset);
		}

		if (isOnGround)
		{
			// Averages the hit points: hits at y 1.0 and 1.2 give 1.1.
			groundPos /= (float)numGroundHits;
			groundPos += config.groundPosOffset; 
			this.worldObject.localOffset = groundPos - xform.position;
		}
		// Normalizing a zero sum leaves zero.
		floorNormal.Normalize();

		// The platform is told only when the platform changes, so AddDude and RemoveDude are
		// called once per change.
		if (this.movingPlatform != oldMovingPlatform)
		{
			if (oldMovingPlatform != null)
			{
				oldMovingPlatform.RemoveDude(this);
			}
			if (this.movingPlatform != null)
			{
				this.movingPlatform.AddDude(this);
			}
		}
		
		CheckWalls(directionScaler);
		
		steepSlopeSensor = false;
		if (!isInWater && isOnGround)
		{
			// check dropoff
			if (CheckEdgeSensor(config.edgeCheckOffset * directionScaler, config.edgeDistance)
				|| CheckEdgeSensor(config.edgeFarCheckOffset * directionScaler, config.farEdgeDistance))
			{
				dropoffSensor = false;
			}
			else
			{
				dropoffSensor = true;
			}
			if (dropoffSensor)
			{
				dropoffSensorCount++;
			}
			else
			{
				dropoffSensorCount = 0;	
			}
			
			if (steepSlopeSensor)
			{
				steepSlopeSensorCount++;
			}
			else
			{
				steepSlopeSensorCount = 0;	
			}
		}
	}

	/// <summary>
	/// The edge normal resets to straight up so the angle blend treats it as flat. Emptying the
	/// queues makes the next StuckDetection sample see too few positions and clear isStuck.
	/// </summary>
	public void ClearSensors()
	{
		dropoffSensorCount = 0;
		lastPositionQueue.Clear();
		lastUnsplitPositionQueue.Clear();
		lastPlatformPositionQueue.Clear();
		dropoffSensor = false;
		dropoffSensorNormal = Vector2.up;
		steepSlopeSensor = false;
		steepSlopeSensorCount = 0;
	}

	/// <summary>
	/// Any hit counts as ground and adds its point, but only normals at least floorAngleYThreshold
	/// steer floorNormal. Only the centre ray can pick up a moving platform, through the hit mesh's
	/// root.
	/// </summary>
	private void CheckGround(float xOffset)
	{
		RaycastHit2D hit;

		// ray from under foot position, to a bit below neutral position
		if (CheckRay(xform.position.AddX(xOffset), Vector2.down, config.groundDistance, out hit))
		{
			if (hit.normal.y >= config.floorAngleYThreshold)
			{
				floorNormal += hit.normal;
			}
			isOnGround = true;
			numGroundHits++;
			groundPos += (Vector3)hit.point;
			
			// if where we're coming from does not have a moving platform, but what we're hitting does, then
			// climb onboard. hacky but seems to work so far.
			if (xOffset == 0) 
			{
				SplittableMesh mesh = hit.collider.GetComponent<SplittableMesh>();
				if (mesh != null && mesh.rootSplittableMesh.movingPlatform != null)
				{
					movingPlatform = mesh.rootSplittableMesh.movingPlatform;
				}				
			}
		}
	}

	/// <summary>
	/// A horizontal ray at one radius above the pivot sets bumpSensor. If it misses, a downward ray
	/// from wallDistance ahead finds the ground there: ground above the pivot is also a bump.
	/// Otherwise hop rays look for a steep step face. With radius 0.5 out of water, the downward
	/// ray is 0.85 long.
	/// </summary>
	private void CheckWalls(float xScaler)
	{
		Vector3 footPos = this.transform.position;
		bumpSensor = false;
		hopSensor = false;
		longWallSensor = false;
		float adjustedColliderRadius = colliderRadius;
		if (isInWater)
		{
			// In water the bump ray sits lower, at three quarters of the radius.
			adjustedColliderRadius *= 0.75f;
		}
		Vector3 bumpRayPos = footPos + new Vector3(xScaler * 0.1f, adjustedColliderRadius, 0);		
		if (CheckRay(bumpRayPos, new Vector2(xScaler, 0), config.wallDistance + config.extraWallDistance))
		{
			bumpSensor = true;
		}
		else
		{
			RaycastHit2D pointHit;
			float longWallSensorLength = adjustedColliderRadius + colliderRadius - 0.15f;
			if (CheckRay(bumpRayPos.AddX(config.wallDistance * xScaler), new Vector2(0, -1), longWallSensorLength, out pointHit))
			{
				float yDelta = this.xform.position.y - pointHit.point.y; 
				if (yDelta < 0)
				{
					bumpSensor = true;
				}
				else
				{
					// long diagonal hit
					Vector2 basePos = (Vector2)this.transform.position.AddY(-this.colliderRadius * 0.75f);
					Vector2 endPos = (Vector2)bumpRayPos.AddX(config.wallDistance * xScaler).AddY(-longWallSensorLength);
					this.CheckHopRay(basePos, endPos);
					
					// we didn't hit when shooting a lower ray, so shoot one at the ground point we did hit
					if (!this.hopSensor)
					{
						basePos = new Vector2(this.transform.position.x, pointHit.point.y - 0.05f);
						endPos = new Vector2(pointHit.point.x - (xScaler * 0.05f), pointHit.point.y - 0.05f);
						this.CheckHopRay(basePos, endPos);	
					}
				}
			}
		}
	}

	/// <summary>
	/// Extended 0.03 past the end point. A hit with normal y of 0.6 or more is a floor to walk on;
	/// anything steeper sets hopSensor.
	/// </summary>
	private void CheckHopRay(Vector3 basePos, Vector3 endPos)
	{
		RaycastHit2D hit;
		if (CheckRay(basePos, (endPos - basePos).normalized, (endPos - basePos).magnitude + 0.03f, out hit))
		{
			bool willBump = hit.normal.y >= 0.6f;
			
			if (!willBump)
			{
				hopSensor = true;
			}
		}
	}

	/// <summary>
	/// Returns whether ground lies below the offset point. The steep test needs a steep normal
	/// facing back toward the critter: walking right, a normal of (-0.8, 0.6) has an x sign
	/// opposite to the offset, so it sets the flag when 0.6 is below steepSlopeThreshold.
	/// </summary>
	private bool CheckEdgeSensor(float xOffset, float edgeDistance)
	{
		RaycastHit2D hit;
		bool found = CheckRay(this.transform.position.AddX(xOffset).AddY(config.edgeCheckYOffset), Vector2.down, edgeDistance, out hit);

		if (found)
		{
			if (drawSensors)
			{
				Debug.DrawLine(hit.point, hit.point + hit.normal*1f, Color.yellow);
			}

			dropoffSensorNormal = hit.normal;

			float xOffsetSign = Mathf.Sign(xOffset);
			float normalSign = Mathf.Sign(dropoffSensorNormal.x); 
			bool signsMatch = xOffsetSign == normalSign;
			
			if (dropoffSensorNormal.y < config.steepSlopeThreshold && !signsMatch)
			{
				steepSlopeSensor = true;
			}

			float relativePosY = hit.point.y - this.transform.position.y;
			// store the relative y position of the ground from this edge detector. Used by edge balance state.
			if (xOffset < 0)
			{
				leftEdgeRelativeY = relativePosY;
			}
			else
			{
				rightEdgeRelativeY = relativePosY;
			}
		}

		return found;
	}

	/// <summary>
	/// Tests only the layers in config.layerMask; a hit means a non-null collider. When drawSensors
	/// is on, hits draw green and misses red.
	/// </summary>
	private bool CheckRay(Vector3 start, Vector3 dir, float length, out RaycastHit2D hit)
	{
		hit = Physics2D.Raycast(start, dir, length, config.layerMask.value);
		
		if (hit.collider != null)
		{
			if (drawSensors)
			{
				Debug.DrawLine(start, new Vector3(hit.point.x, hit.point.y, start.z), Color.green);
			}

			return true;
		}
		else 
		{
			if (drawSensors)
			{
				Debug.DrawLine(start, start + new Vector3(dir.x*length, dir.y*length, start.z), Color.red);
			}
		}
		return false;
	}

	private bool CheckRay(Vector3 start, Vector3 dir, float length)
	{
		RaycastHit2D hit;
		return CheckRay(start, dir, length, out hit);
	}

	/// <summary>
	/// True when no wall, dropoff or steep slope lies ahead.
	/// </summary>
	public bool IsPathClear()
	{
		return !bumpSensor && !dropoffSensor && !steepSlopeSensor;
	}

	/// <summary>
	/// Refuses a hop when airborne or when a wall lies within gapHopDistance at centre height.
	/// Otherwise it asks WalkableAreaSensor whether the area below the landing point, searched down
	/// 4.2 radii, is walkable.
	/// </summary>
	public bool CanHopGap()
	{
		if (!isOnGround)
		{
			return false;
		}
		
		Vector3 footPos = this.transform.position;
		float adjustedColliderRadius = colliderRadius;
		float localDirScaler = this.DirectionScaler;
		
		Vector3 bumpRayPos = footPos + new Vector3(localDirScaler * 0.1f, adjustedColliderRadius, 0);		
		if (CheckRay(bumpRayPos, new Vector2(localDirScaler, 0), config.gapHopDistance))
		{
			return false;
		}
		
		bool result = WalkableAreaSensor.TestRayAreaWalkable(
			footPos
				.AddX(config.gapHopDistance*localDirScaler)
				.AddY(adjustedColliderRadius),
			Vector2.down,
			colliderRadius*4.2f,
			config.layerMask.value,
			config.gapHopSafeAreaSize,
			drawSensors
		);
		
		if (result == true)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Both horizontal rays, at plus and minus 0.75 radius, must be clear. Then it is true if any
	/// of three points at waterHopCheckDistance ahead is in water: upper, lower, or lower minus
	/// waterHopJumpHeight.
	/// </summary>
	public bool CanDoCannonBall()
	{
		Vector3 footPos = xform.position;
		float localDirScaler = this.DirectionScaler;
		
		float hY = this.colliderRadius * 0.75f;
		
		Vector3 bumpRayPos = footPos + new Vector3(localDirScaler * 0.1f, 0, 0);
		bool upperRayHit = CheckRay(bumpRayPos.AddY(hY), new Vector2(localDirScaler, 0), config.waterHopCheckDistance);
		if (upperRayHit)
		{
			return false;
		}

		bool lowerRayHit = CheckRay(bumpRayPos.AddY(-hY), new Vector2(localDirScaler, 0), config.waterHopCheckDistance);
		if (lowerRayHit)
		{
			return false;
		}
		
		Vector3 waterTestLocationUpper = footPos + new Vector3(localDirScaler * this.config.waterHopCheckDistance, hY, 0);
		Vector3 waterTestLocationLower = footPos + new Vector3(localDirScaler * this.config.waterHopCheckDistance, -hY, 0);
		Vector3 waterTestLowerOffset = footPos + new Vector3(localDirScaler * this.config.waterHopCheckDistance, -hY - this.config.waterHopJumpHeight, 0);
		if (drawSensors)
		{
			DebugUtil.DebugDrawCircle(waterTestLocationUpper, 1f, Color.yellow, 1f);
			DebugUtil.DebugDrawCircle(waterTestLocationLower, 1f, Color.yellow, 1f);
			DebugUtil.DebugDrawCircle(waterTestLowerOffset, 1f, Color.yellow, 1f);
		}

		return (AreaManager.Instance.IsPointInsideWater(waterTestLocationUpper)
			|| AreaManager.Instance.IsPointInsideWater(waterTestLocationLower)
			|| AreaManager.Instance.IsPointInsideWater(waterTestLowerOffset));
	}

	/// <summary>
	/// Needs intent to move, ten samples, little average motion and power. Stillness must also hold
	/// in split-free space, and in platform space while riding, so motion caused by splitting or
	/// platforms is not taken for being stuck. isStuck stays set until the first condition fails.
	/// </summary>
	private void StuckDetection()
	{
		int step = Time.frameCount + randomSeed;
		// don't do this every frame
		if (step % 4 != 0)
			return;
		
		if (lastPositionQueue.Count >= 10)
		{
			lastPositionQueue.RemoveAt(0);
		}
		
		// store local position
		lastPositionQueue.Add(this.xform.localPosition);
		
		
		float averageDelta = this.GetAveragePosDeltaSquared(this.lastPositionQueue);


		bool isMoving = this.leftMotor || this.rightMotor || this.currentState == walkState;

		if (isMoving && this.lastPositionQueue.Count > 9 
			&& averageDelta < config.stuckThreshold
			&& this.powerLevel > 0)
		{
			if (step % 4 == 0)
			{
				Vector3 worldPos = this.xform.position;
				if (GameController.instance != null && GameController.instance.splitManager != null)
				{
					if (this.lastUnsplitPositionQueue.Count >= this.lastUnsplitPositionQueue.Capacity)
					{
						this.lastUnsplitPositionQueue.RemoveAt(0);
					}
					
					Vector3 unsplitPos = GameController.instance.splitManager.GetUnsplitPosition(worldPos);
					lastUnsplitPositionQueue.Add(unsplitPos);
				}
				
				if (this.movingPlatform != null)
				{
					if (this.lastPlatformPositionQueue.Count >= this.lastPlatformPositionQueue.Capacity)
					{
						this.lastPlatformPositionQueue.RemoveAt(0);
					}

					Vector3 platformPos = this.movingPlatform.xform.InverseTransformPoint(worldPos);
					lastPlatformPositionQueue.Add(platformPos);
				}	
			}
			
			// The unsplit queue must be nearly full, and the platform queue too while riding a
			// platform. When there is no platform, its delta counts as zero.
			if (lastUnsplitPositionQueue.Count >= lastUnsplitPositionQueue.Capacity - 1
				&& (movingPlatform == null || lastPlatformPositionQueue.Count >= lastPlatformPositionQueue.Capacity - 1))
			{
				float averageSplitDelta = this.GetAveragePosDeltaSquared(this.lastUnsplitPositionQueue);
				float averagePlatformDelta = movingPlatform != null ? this.GetAveragePosDeltaSquared(this.lastPlatformPositionQueue) : 0;
				if (averageSplitDelta < config.stuckThreshold && averagePlatformDelta < config.stuckThreshold)
				{
					isStuck = true;
				}
			}
		}
		else
		{
			isStuck = false;
		}
	}
	
	
	/// <summary>
	/// The deltas telescope to last minus first, divided by Count: with first (0, 0), last (0.3, 0)
	/// and ten samples the result is 0.03 squared, 0.0009. Callers always add a sample first, so
	/// Count is at least 1.
	/// </summary>
	private float GetAveragePosDeltaSquared(FastValueList<Vector2> positions)
	{
		Vector2 sum = new Vector2();
		
		// get total delta across all frames
		for (int i=1; i < positions.Count; i++)
		{
			sum += (positions[i] - positions[i-1]);
		}
				
		// divide by # of frames, and square it. 
		sum /= positions.Count;
		return sum.sqrMagnitude;
	}

	public bool IsInsideCollider
	{
		get
		{
			if (GameController.instance != null)
			{
				Vector3 pos = this.xform.position;
				// False when there is no GameController.
				return GameController.instance.colliderQuerySystem.QuerySplitPoint(pos); 
			}
			return false;
		}
	}
	private void CheckStuckInTerrain()
	{
		if (this.IsInsideCollider)
		{
			insideColliderCounter++;
			// Ten consecutive steps inside terrain kill the critter if the config allows it; Die
			// disables this component, which stops further checks.
			if (insideColliderCounter >= 10 && config.dieIfInsideCollider)
			{
				Die(DeathType.InTerrain);
			}
		}
		else
		{
			insideColliderCounter = 0;
		}
	}

	/// <summary>
	/// Runs on odd frames. Each axis gets the gap between opposite hits divided by the diameter.
	/// The tighter axis shrinks to that value and the other bulges by a quarter of the inverse
	/// excess: a vertical scale of 0.8 gives (1.0625, 0.8). Ties take the horizontal branch.
	/// </summary>
	private void CheckPinchPoints()
	{
		// don't need to check this very frame.
		if (Time.frameCount % 2 == 0)
			return;
		
		Vector2 newSquish = Vector2.one;
		
		float verticalScaler = CheckPinchPointDirection(Vector2.up);
		float horizontalScaler = CheckPinchPointDirection(Vector2.right);

		if (verticalScaler < horizontalScaler)
		{
			// don't divide by zero!
			if (verticalScaler == 0)
			{
				verticalScaler = 0.001f;
			}

			newSquish = new Vector2(1f + ((1f / verticalScaler) - 1f) * 0.25f, verticalScaler);
		}
		else
		{
			// don't divide by zero!
			if (horizontalScaler == 0)
			{
				horizontalScaler = 0.001f;
			}

			newSquish = new Vector2(horizontalScaler, 1f + ((1f / horizontalScaler) - 1f) * 0.25f);
		}

		
		squishSmoothVelocity = MathUtil.FixVelo(squishSmoothVelocity);
		currSquish = Vector2.SmoothDamp(currSquish, newSquish, ref squishSmoothVelocity, this.config.squishSmoothTime, 99f, Time.deltaTime);
		// Scale is written only while no tap tween is running, so the two don't fight.
		if (scaleTween == null || scaleTween.state == GoTweenState.Complete)
		{
			if (float.IsNaN(currSquish.x))
				currSquish.x = 1f;
			if (float.IsNaN(currSquish.y))
				currSquish.y = 1f;
			transform.localScale = new Vector3(currSquish.x, currSquish.y, 1);
		}
		
		// Two checks below the death threshold kill, and the counter is not reset while merely
		// squished. Between the death and stop thresholds the critter is frozen in place.
		float m = Mathf.Min(verticalScaler, horizontalScaler);
		if (m < config.squishDeathThreshold)
		{
			squishCounter++;
			if (squishCounter >= 2)
			{
				transform.localScale = new Vector3(newSquish.x, newSquish.y, 1);
				Debug.Log("SQUISHED");
				Die(WalkyDude.DeathType.Squished);
			}
		}
		else if (m < config.squishStopThreshold)
		{
			isSquished = true;
			body.velocity = Vector3.zero;
		}
		else
		{
			squishCounter = 0;
			isSquished = false;
		}
	}

	/// <summary>
	/// Casts one radius each way. A side with no hit is placed 1.5 radii out, but the result is 1
	/// unless both sides hit, and otherwise the gap over the diameter, clamped to 0 to 1.
	/// </summary>
	private float CheckPinchPointDirection(Vector2 direction)
	{
		Vector2 axisPos1;
		Vector2 axisPos2;
		float axisScaler;

		RaycastHit2D hit;
		int points = 0;

		if (CheckRay(xform.position, direction, colliderRadius, out hit))
		{
			axisPos1 = hit.point;
			++points;
		}
		else
		{
			axisPos1 = (Vector2)xform.position + direction * colliderRadius * 1.5f;
		}

		if (CheckRay(xform.position, -direction, colliderRadius, out hit))
		{
			axisPos2 = hit.point;
			++points;
		}
		else
		{
			axisPos2 = (Vector2)xform.position + -direction * colliderRadius * 1.5f;
		}

		if (points >= 2)
		{
			axisScaler = Mathf.Clamp01(Vector2.Distance(axisPos1, axisPos2) / (colliderRadius*2f));	
			return axisScaler;
		}
		return 1f;
	}

	private Transform oldChompParent;

	/// <summary>
	/// Disabling the component stops physics updates, but the coroutine still runs, since a
	/// disabled MonoBehaviour keeps its coroutines. The final-critter sound is chosen when
	/// numCrittersHome, read before CritterWentHome, equals the count minus one.
	/// </summary>
	public void ReachExit(CritterExitArea exitArea)
	{
		this.enabled = false;
		if (GameController.instance != null)
		{
			int critterCount = Mathf.Max(1, GameController.instance.numCritters);
			TatSoundObject sfx = null;	

			sfx = AudioLibrary.instance.critterEnterSaucer;
			if (GameController.instance.numCrittersHome == critterCount - 1)
			{
				sfx = AudioLibrary.instance.critterEnterSaucerFinal;
			}

			// Delays this sound until the interval since the last one has passed: with an interval
			// of 0.3, the last at 10.0 and now 10.1, the gap is 0.2 and the stored time becomes
			// 10.3.
			float gap = Mathf.Max(0, (_lastEnterSoundTime + Globals.instance.critterEnterShipSoundDelayInterval) - Time.time);
				
			this.brent.SFXTriggerDelayed(sfx, gap);
			
			_lastEnterSoundTime = Time.time + gap;

			this.brent.SFXTrigger(this.soundConfig.celebrate);
			GameController.instance.CritterWentHome(this, exitArea);
		}

		StartCoroutine(_GoHomeAnimation(exitArea));
	}

	/// <summary>
	/// Counts overlapping water volumes, so leaving one of two still leaves the critter in water. A
	/// count that would go negative is clamped to zero and logged unless checkBalance is false.
	/// Enter and exit handlers run only on real transitions.
	/// </summary>
	public void SetInWater(bool val, bool checkBalance = true)
	{
		bool oldIsInWater = this.isInWater;

		this.waterBodyCount += val ? 1 : -1;
		if (this.waterBodyCount < 0)
		{
			if (checkBalance)
			{
				Debug.Log("possible unbalance in water body count.");
			}
			this.waterBodyCount = 0;
		}

		this.isInWater = this.waterBodyCount > 0;
		if (isInWater)
		{
			this.meshRenderer.sortingOrder = this.config.waterSortOrder;
			this.body.drag = this.config.waterLinearDrag;
			circleCollider.sharedMaterial = config.waterPhysicsMaterial;
			deepInWater = 0;
		}
		else
		{
			this.meshRenderer.sortingOrder = this.defaultSortingOrder;
			this.body.drag = this.config.linearDrag;
			circleCollider.sharedMaterial = config.normalPhysicsMaterial;
			deepInWater = 0;
		}
		
		if (isInWater && !oldIsInWater)
		{
			OnEnterWater();
			OnUpdateWater();
		}
		else if (!isInWater && oldIsInWater)
		{
			OnExitWater();
		}

		// Also matches subclasses of CritterWalkState, and always refreshes walkState's animation.
		if (currentState is CritterWalkState)
		{
			walkState.RefreshAnimation();
		}
	}

	[NonSerialized]
	public int deepInWater;

	private TatInstance swimAudioLoop;

	private void OnEnterWater()
	{
		// The tracked instance is kept so OnExitWater or DisableWaterAudio can fade it out.
		this.swimAudioLoop = this.brent.SFXTriggerTracked(this.soundConfig.critterSwim, 0f);
	}

	private void OnExitWater()
	{
		if (this.swimAudioLoop != null)
		{
			this.swimAudioLoop.Stop(Globals.instance.rtpcFadeoutDefault);
			this.swimAudioLoop = null;
		}
	}

	private void OnUpdateWater()
	{
		float speedScaler = 0f;
		this.swimAudioLoop.InputParameter01 = speedScaler;
	}
	
	private void DisableWaterAudio()
	{
		if (this.swimAudioLoop != null)
		{
			this.swimAudioLoop.Stop(Globals.instance.rtpcFadeoutDefault);
			this.swimAudioLoop = null;
		}
	}

	/// <summary>
	/// Turns off collision and gravity and makes the body kinematic. The Spine visual is then moved
	/// under the ship's quarters, so it stays visible after this object is deactivated once its 0.7
	/// second tweens finish.
	/// </summary>
	private IEnumerator _GoHomeAnimation(CritterExitArea exitArea)
	{
		Spaceship ship = exitArea.spaceship;
		this.PlayIdleAnim();
		
		meshRenderer.sortingOrder = this.config.enterShipSortOrder;
		GetComponent<Collider2D>().enabled = false;
		body.gravityScale = 0;
		this.body.isKinematic = true;
		Vector3 slotPosition = ship.GetCritterSlot();
			
		ship.AddShippyDude(shippyDude);
		
		brent.transform.parent = ship.critterQuarters.transform;
		brent.transform.localScale = Vector3.one;
		
		this.brent.transform.TweenLocalRotation(Quaternion.identity, 0.4f);
		this.brent.transform.TweenLocalPosition(slotPosition, 0.7f);
		
		yield return new WaitForSeconds(0.7f);
		
		this.shippyDude.enabled = true;
		
		this.gameObject.SetActive(false);
	}

	public void Chomp(WalkyDude target)
	{
		StartCoroutine(_ChompAnimation(target));
	}

	/// <summary>
	/// Faces the target and parents it to this critter so it follows, then tweens it into the
	/// mouth. StartCoroutine runs this up to the first yield at once, so the target is disabled
	/// before the next RunEnemyCollisions pass skips it.
	/// </summary>
	private IEnumerator _ChompAnimation(WalkyDude target)
	{
		if (target.xform.position.x > this.xform.position.x)
		{
			SetDirection(Direction.Right);
		}
		else
		{
			SetDirection(Direction.Left);
		}
		
		this.brent.SFXTrigger(this.soundConfig.chompBig);
		this.playAnimState.PlayAnim("chomp", this.walkState);
		float oldZ = target.xform.position.z;
		target.enabled = false;
		target.worldObject.enabled = false;
		this.oldChompParent = target.xform.parent;
		target.xform.parent = xform;

		Vector3 localPos = new Vector3(this.DirectionScaler*1f, 0, -this.config.deathPosZ);
		target.xform.TweenLocalPosition(localPos, 0.3f, easeType:GoEaseType.BackEaseIn);
		target.xform.TweenLocalScaleVec(new Vector3(1f, 0.8f, 1f), 0.3f);
		yield return new WaitForSeconds(0.3f);

		// After 0.3 seconds the bite lands only if neither critter died and the target is still
		// within reach. The kill passes -1 so its death bounce reverses horizontally. A miss
		// restores the parent, depth, scale and enabled flags.
		if (!target.isDead)
		{
			float targetDistance = Vector2.Distance(xform.position, target.xform.position);
			if (!this.isDead && targetDistance <= this.config.enemyChompRadius + target.radius)
			{
				this.brent.SFXTrigger(this.soundConfig.chompHit);
				target.Die(DeathType.Enemy, -1f);
			}
			else
			{
				target.enabled = true;
				target.worldObject.enabled = true;
				target.xform.parent = oldChompParent;
				target.xform.SetWorldZ(oldZ);
				target.xform.TweenLocalScaleVec(new Vector3(1, 1, 1), 0.1f, GoEaseType.BackEaseOut);
			}
		}
	}


	public bool isDead;
	public bool canKill = true;
	public float extraAttackRadius = 0.3f;

	/// <summary>
	/// Disabling stops FixedUpdate and Update, so no state or sensor runs after death. Tar reuses
	/// the lava sound. Only friendly deaths are reported; xScaler scales the horizontal velocity in
	/// the death animation.
	/// </summary>
	public void Die(DeathType deathType, float xScaler = 1f)
	{
		this.enabled = false;
		this.isDead = true;

		TatSoundObject sfx = null;
		if (deathType == DeathType.Squished || deathType == DeathType.InTerrain)
		{
			sfx = AudioLibrary.instance.critterSquished;
		}
		else if (deathType == DeathType.DeathArea_Urchin)
		{
			sfx = AudioLibrary.instance.critterSpiked;
		}
		else if (deathType == DeathType.DeathArea_Lava)
		{
			sfx = AudioLibrary.instance.critterLavaburn;
		}
		else if (deathType == DeathType.DeathArea_Tar)
		{
			sfx = AudioLibrary.instance.critterLavaburn;
		}
		else if (deathType == DeathType.Laser)
		{
			sfx = AudioLibrary.instance.critterLasered;
		}
	
		if (sfx != null)
		{
			this.brent.SFXTrigger(sfx);
		}

		if (!isEnemy)
		{
			AnalyticsTracker.OnFriendlyCritterDeath(deathType);
			if (GameController.instance != null)
			{
				GameController.instance.CritterDied(this);
			}
		}
		
		StartCoroutine(_DieAnimation(xScaler));
	}

	/// <summary>
	/// Frees rotation and adds a spin of base plus random extra with a random sign. It turns off
	/// the collider, sets vertical velocity to deathVelocity and gives gravity its death scale.
	/// After a moment it moves in depth, tweens the scale back to unit size with the x sign kept,
	/// and destroys the object after three seconds.
	/// </summary>
	private IEnumerator _DieAnimation(float bounceXscaler)
	{
		this.PlayIdleAnim();

		meshRenderer.sortingOrder = defaultSortingOrder;
		Flasher f = this.gameObject.AddComponent<Flasher>();
		f.SetData(this.config.deathColor, brent, config.deathFlashInterval, config.deathFlashHold);

		body.constraints = RigidbodyConstraints2D.None;
		body.AddTorque((config.deathNumBaseSpins + (config.deathNumRandomSpins * UnityEngine.Random.value)) * ((UnityEngine.Random.value < 0.5f ? 1f : -1f)));

		this.GetComponent<Collider2D>().enabled = false;
		body.velocity = new Vector2(body.velocity.x * bounceXscaler, config.deathVelocity);
		body.gravityScale = config.deathGravityScale;

		yield return new WaitForSeconds(0.001f);
		
		this.xform.SetLocalZ(config.deathPosZ);

		Vector3 targetScale = this.xform.localScale;
		targetScale.y = 1;
		targetScale.x = 1 * Mathf.Sign(targetScale.x);
		this.xform.TweenLocalScaleVec(targetScale, config.deathScaleTween.duration, config.deathScaleTween.easeType);
		soundConfig.die.Play(transform);

		yield return new WaitForSeconds(3);

		Destroy(this.gameObject);
	}

	/// <summary>
	/// Disabled friendlies, such as dead, departed or chomped ones, are skipped. Reach is
	/// enemyChompRadius plus the friendly's radius, plus extraAttackRadius for attackers. Meeting
	/// an attacker sets canKill to false for good.
	/// </summary>
	private void RunEnemyCollisions()
	{
		for (int i = 0; i < ObjectRegistry.friendlyCritters.Count; ++i)
		{
			WalkyDude dude = ObjectRegistry.friendlyCritters[i];
			if (!dude.enabled)
				continue;
			
			float otherRadius = dude.radius;
			if (dude.killsEnemies)
			{
				otherRadius += dude.extraAttackRadius;
			}
			if (Vector2.Distance(dude.transform.position, this.transform.position) < config.enemyChompRadius + otherRadius)
			{
				if (dude.killsEnemies)
				{
					dude.attackState.Attack(this);
					this.canKill = false;
				}
				else if (this.canKill)
				{
					Chomp(dude);
				}
			}
		}
	}

	/// <summary>
	/// Emptying the queues restarts stuck detection, so a power pause is not read as being stuck.
	/// </summary>
	public void SetPowered(bool val)
	{
		this.powerLevel = val ? 1 : 0;
		
		this.lastPositionQueue.Clear();
		this.lastUnsplitPositionQueue.Clear();
		this.lastPlatformPositionQueue.Clear();
	}

	// occurs when a tap occurs, but we're still waiting for it to
	// initiate the tap state (which makes us speed up)
	public bool CanBeTapped
	{
		get
		{
			// True once 0.2 seconds have passed since the last tap; lastTapTime starts at -1.
			return Time.time - lastTapTime > 0.2f;
		}
	}

	/// <summary>
	/// Boosts speed, pops the scale at random and eases it back. The stored scaleTween keeps
	/// CheckPinchPoints from writing scale until it completes. It also lifts the Spine visual 0.2
	/// and tweens it back. The 100th tap starts the secret state unless cancelEaster is set.
	/// </summary>
	public void GetTapped()
	{
		this.tapSpeedScaler = tapSpeedup;

		
		Go.killAllTweensWithTarget(xform); 
		Vector3 newScale = new Vector3(1, 1, 1);
		newScale.x = 1f + UnityEngine.Random.Range(0.1f, 0.3f);
		newScale.y = 1f + UnityEngine.Random.Range(0.1f, 0.15f);
		xform.localScale = newScale;
		if (tapScaleConfig == null)
		{
			this.tapScaleConfig = Go.GetConfig.scale(Vector3.one, false).setEaseType(GoEaseType.BounceOut);
		}
		this.scaleTween = Go.to(xform, 1f + UnityEngine.Random.value*0.5f, this.tapScaleConfig);
			
		if (tapPosConfig == null)
		{
			this.tapPosConfig = Go.GetConfig.localPosition(origBrentPos, false).setEaseType(GoEaseType.LinearClampOvershoot);
		}
		this.brent.transform.SetLocalY(origBrentPos.y + 0.2f);
		Go.to(this.brent.transform, 0.2f, tapPosConfig);
		

		CritterBlink blink = brent.GetComponent<CritterBlink>();
		if (blink != null)
		{
			blink.BlinkNow(1.5f);
		}
		
		this.brent.SFXTrigger(AudioLibrary.instance.critterSquished);
		
		numTimesTapped++;
		if (numTimesTapped == 100 && !this.cancelEaster)
		{
			CritterSecretState secretState = new CritterSecretState();
			this.InitState(secretState);
			secretState.ActivateSecret();
		}
		
		lastTapTime = Time.time;
	}
	
	private int numTimesTapped;
	[NonSerialized]
	public float tapSpeedScaler = 1f;
	[NonSerialized]
	public float overlapSpeedScaler = 1f;
	public float customSpeedScaler = 1f;
	public float waterSpeedScaler = 1f;
	
	private float lastTapTime = -1f;
	public float tapSpeedResetTime = 0.5f;
	[Tooltip("How much faster the critter will go once tapped on.")]
	public float tapSpeedup = 1.5f;
	public float tapAnimSpeedup = 1.5f;

	GoTween scaleTween;
	GoTweenConfig tapScaleConfig, tapPosConfig;
	
	[NonSerialized]
	public bool cancelEaster = false;
	
	/// <summary>
	/// The boost ends once tapSpeedResetTime passes with no new tap; force resets it at once.
	/// </summary>
	void ResetTapSpeed(bool force = false)
	{
		if (force)
		{
			tapSpeedScaler = 1f;
		}
		if (tapSpeedScaler > 1f
			&& Time.time - lastTapTime > tapSpeedResetTime)
		{
			tapSpeedScaler = 1f;
		}
	}
	
	public Direction direction;
	
	public enum Direction
	{
		Right,
		Left
	}
	
	/// <summary>
	/// direction drives DirectionScaler, which the sensors and hops use; the skeleton flip is
	/// visual only.
	/// </summary>
	public void SetDirection(Direction dir)
	{
		direction = dir;
		this.SetAnimScale(dir == Direction.Right ? 1f : -1f, 1f);
	}

	public void FlipDirection()
	{
		this.SetDirection(this.direction == Direction.Left ? Direction.Right : Direction.Left);
	}
	
	public float DirectionScaler
	{
		get
		{
			return this.direction == Direction.Left ? -1f : 1f;
		}
	}
	
	public bool printHopLogs;
	
	public float MovementScaler
	{
		get
		{
			// Left wins when both motors are set.
			if (this.leftMotor)
				return -1f;
			if (this.rightMotor)
				return 1f;
			return 0f;
		}
	}
	
	public bool logStateChanges = false;
	public CritterAIState currentState;
	public CritterWalkState walkState;
	public CritterWaitState waitState;
	public CritterEdgeBalanceState edgeBalanceState;
	public CritterJumpState jumpState;
	public CritterGapHopState gapHopState;
	public CritterStuckState stuckState;
	public CritterFallState fallState;
	public CritterLevelStartState levelStartState;
	public CritterPlayAnimState playAnimState;
	public CritterRagdollState ragdollState;
	public CritterPrisonState prisonState;
	public CritterAttackState attackState;

	/// <summary>
	/// Setting the current state again only calls ReEnter, with no Exit or Enter. Null is allowed:
	/// the old state exits and FixedUpdate and Update then skip state calls.
	/// </summary>
	public void SetState(CritterAIState state)
	{
		if (state == currentState)
		{
			state.ReEnter();
			return;
		}
		
		if (currentState != null)
		{
			currentState.Exit();
		}

		currentState = state;
		if (currentState != null)
		{
			currentState.Enter();	
		}
	}

	/// <summary>
	/// attackState, jumpState and gapHopState stay null unless their flag is true during Awake.
	/// </summary>
	private void CreateStates()
	{
		this.InitState(walkState = new CritterWalkState());
		this.InitState(waitState = new CritterWaitState());
		this.InitState(edgeBalanceState = new CritterEdgeBalanceState());
		this.InitState(stuckState = new CritterStuckState());
		this.InitState(fallState = new CritterFallState());
		this.InitState(levelStartState = new CritterLevelStartState());
		this.InitState(playAnimState = new CritterPlayAnimState());
		this.InitState(ragdollState = new CritterRagdollState());
		this.InitState(prisonState = new CritterPrisonState());

		if (this.killsEnemies)
		{
			this.InitState(attackState = new CritterAttackState());
		}

		if (this.jumpOffEdges)
		{
			this.InitState(jumpState = new CritterJumpState());
		}
		if (this.canHopGaps)
		{
			this.InitState(gapHopState = new CritterGapHopState());
		}
	}

	public void InitState(CritterAIState state)
	{
		state.SetDude(this);
	}
	
	public float deathAreaRadiusModifier;
	
	public WalkyDudeSpineEventHandler spineEvents;
}
