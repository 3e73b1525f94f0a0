/*
 * Drives this transform through a looping list of waypoints and makes a SplittableMesh follow it.
 * Each FixedUpdate copies this position onto the target, adding the target's starting offset and
 * localOffset, and records per-step position and rotation deltas. A coroutine waits for level
 * start and startDelay, then tweens to each waypoint in turn and back to the start pose. Switch or
 * power loss pauses the tween. Each arrival can trigger a ground impact and a pause. Loop audio
 * follows movement, stopping for pauses and muted legs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class MovingPlatform : MonoBehaviour
{
	public SplittableMesh target;

	public bool applyPosition = true;
	public bool tweenRotation;
	public bool applyRotation;

	public bool runInEditor = true;

	[System.NonSerialized]
	public Transform xform;

	public MovingPlatformAudioLibrary audioConfig;
	SoundSpeedModifier audioSpeedModifier;
	
	public Vector3 LocalOffset
	{
		get
		{
			return localOffset;
		}
		set
		{
			localOffset = value;
		}
	}
	public Vector3 localOffset = Vector3.zero;

	// Deltas per update frame
	public Vector3 deltaPosition;
	public float deltaRotation;

	Vector3 lastPos;
	float lastRotation;

	Vector3 offsetPos;

	public bool isActive = true;

	TatInstance loopSound;

	public bool waitForLevelStart;
	public float delayBetweenWaypoints;

	public float startDelay;

	public bool autostartAudio;

	Vector3 origPos;
	Vector3 origLocalPos;
	Vector3 origOffset;

	[Tooltip("If set, the smash ground effect will trigger when that waypoint finishes playing. screenshake etc.")]
	public List<int> impactGroundIndex = new List<int>();

	#region waypoint settings
	public FastList<WalkyDude> dudes = new FastList<WalkyDude>(2);

	public SuperSimpleTweenSettings tweenSettings;

	int currentWaypoint;
	GoTweenConfig tweenConfig;
	PositionTweenProperty tweenPositionProperty;

	RotationQuaternionTweenProperty tweenRotationProperty;

	public List<float> customDelayWaypoints = new List<float>();
	public List<Transform> waypoints = new List<Transform>();

	public List<float> tweenSettingsByWaypoint = new List<float>();

	public List<int> muteWaypoints = new List<int>();

	Vector3 startPos;
	Quaternion startRotation;

	AbstractGoTween currentTween;

	public int CurrentWaypoint
	{
		get
		{
			return currentWaypoint;
		}
	}
	#endregion


	void Awake()
	{
		xform = transform;

		// Tweening rotation implies applying it, otherwise the tweened rotation would never reach
		// the target.
		if (tweenRotation)
		{
			applyRotation = true; 
		}

		// The speed modifier only exists when a loop sound is configured, matching the loopSound
		// and useModifier checks before each use.
		if (audioConfig != null && audioConfig.loopSFX != null)
		{
			audioSpeedModifier = audioConfig.speedModifier.Clone();
		}


		Switchable.Initialize(this, CheckActiveStatus, CheckActiveStatus);
		Powered.Initialize(this, CheckActiveStatus, CheckActiveStatus);
		// Running once here sets isActive from the current wiring before the waypoint coroutine
		// reads it.
		CheckActiveStatus();


		if (target != null && !target.isDynamic)
		{
			Debug.LogWarning("MovingPlatform's target is not dynamic. ", this);
		}

		target.movingPlatform = this;
	}

	void Start()
	{
		origPos = target.transform.position;
		origLocalPos = target.transform.localPosition;

		if (target != null)
		{
			// The target's position in this transform's local space; when the target has a parent,
			// FixedUpdate turns it back into a world vector each step so the offset follows this
			// transform's rotation and scale.
			offsetPos = xform.InverseTransformPoint(target.transform.position);
			origOffset = offsetPos;

			target.canPhysicsSnap = false;
		}

		// Setup waypoints
		InitWaypoints();

		lastPos = xform.position;

		if (autostartAudio)
			StartSFX();
	}

	public void StartSFX()
	{
		// An existing loop means audio is already running, so repeated calls from the waypoint
		// loop don't stack loops.
		if (audioConfig == null || loopSound != null)
		{
			return;
		}

		if (audioConfig.startSFX != null)
		{
			this.SFXTrigger(audioConfig.startSFX);
		}
		if (audioConfig.loopSFX != null)
		{
			loopSound = this.SFXTriggerTracked(audioConfig.loopSFX);

			if (audioConfig.useModifier)
			{
				audioSpeedModifier.Init(xform.position);
			}
		}
	}

	public void StopSFX()
	{
		if (audioConfig == null)
		{
			return;
		}

		if (audioConfig.stopSFX != null)
		{
			this.SFXTrigger(audioConfig.stopSFX);
		}
		if (loopSound != null)
		{
			// Fade out stop the loop
			if (audioConfig.useModifier)
			{
				audioSpeedModifier.Reset();
			}

			loopSound.Stop(Globals.instance.rtpcFadeoutDefault, false);
			
			loopSound = null;
		}
	}

	public void AddDude(WalkyDude dude)
	{
		dudes.Add(dude);
	}

	public void RemoveDude(WalkyDude dude)
	{
		dudes.Remove(dude);
	}

	void Update()
	{
		if (loopSound != null && audioConfig.useModifier)
		{
			audioSpeedModifier.Update(xform.position, loopSound);
		}
	}

	void CheckActiveStatus()
	{
		bool prevVal = isActive;

		// Both power and the switch are required here; only a change of isActive pauses or resumes
		// the tween.
		if (Powered.HasPower(this) && Switchable.IsSwitchedOn(this))
		{
			isActive = true;
		}
		else
		{
			isActive = false;
		}

		if (prevVal != isActive)
		{
			if (isActive)
			{
				PauseTween(false);
			}
			else
			{
				PauseTween(true);
			}
		}
	}


	void EditorUpdate()
	{
		if (target != null)
		{
			target.transform.position = this.transform.position;
		}
	}



	void UpdatePosition()
	{
		Vector3 pos = xform.position;

		if (applyPosition)
		{
			// Writing both the transform and unsplitPosition keeps the mesh and its unsplit record
			// in agreement.
			pos += offsetPos + localOffset;

			target.xform.position = pos;
			target.unsplitPosition = pos;
		}


		// Find unsplit position of target in case target's position was altered by another script
		Vector3 unsplitPos = target.unsplitPosition;

		// A target at (3,0,0) last step and (3.5,0,0) now gives a delta of (0.5,0,0).
		deltaPosition = unsplitPos - lastPos;
		lastPos = unsplitPos;
	}

	void UpdateRotation()
	{
		Quaternion rot = xform.rotation;
		// Angles wrap, so turning from 350 to 10 degrees gives a delta of about -5.93 radians
		// rather than 0.35.
		float rotationZ = rot.eulerAngles.z * Mathf.Deg2Rad;

		if (applyRotation)
		{
			target.xform.rotation = rot;
		}

		deltaRotation = rotationZ - lastRotation;
		lastRotation = rotationZ;
	}
	
	void FixedUpdate()
	{
		if (target != null && target.xform.parent != null)
		{
			offsetPos = xform.TransformVector(origOffset);
		}

		UpdatePosition();

		if (applyRotation)
		{
			UpdateRotation();
		}
	}



	#region waypoints
	void InitWaypoints()
	{
		// Tween config
		tweenConfig = tweenSettings.Config;

		tweenPositionProperty = new PositionTweenProperty(Vector3.zero);
		tweenRotationProperty = new RotationQuaternionTweenProperty(Quaternion.identity);

		tweenConfig.addTweenProperty(tweenPositionProperty);

		if (tweenRotation)
		{
			tweenConfig.addTweenProperty(tweenRotationProperty);
		}

		// The tween moves this transform in FixedUpdate, in step with the FixedUpdate that copies
		// its position to the target.
		tweenConfig.setUpdateType(GoUpdateType.FixedUpdate);

		// The starting pose is the destination of the last leg of each cycle.
		startPos = transform.position;
		startRotation = transform.rotation;

		if (Application.isPlaying && waypoints.Count > 0)
		{
			StartCoroutine(WaypointsSequence());
		}
	}

	IEnumerator WaypointsSequence()
	{
		// Can be used to wait until level start before doing stuff
		if (waitForLevelStart)
		{
			while (!GameController.instance.HasLevelStarted)
			{
				yield return null;
			}
		}


		if (startDelay > 0)
		{
			yield return new WaitForSeconds(startDelay);
		}

		while (true)
		{
			while (!isActive)
			{
				yield return null;
			}

			// Is current waypoint muted
			bool isMuted = muteWaypoints.Contains(currentWaypoint);
			if (!isMuted)
			{
				StartSFX();
			}
			else
			{
				StopSFX();
			}
			

			TweenToNextWaypoint();

			// A paused tween still counts as unfinished, so a switch-off mid-leg holds the
			// coroutine here until the tween resumes and completes.
			while (currentTween.state == GoTweenState.Paused || currentTween.state == GoTweenState.Running)
			{
				yield return null;
			}

			// Apply screen shake
			if (impactGroundIndex.Contains(currentWaypoint))
			{
				// The index has already advanced, so arriving at waypoints[i] checks i + 1, and
				// the return to the start checks 0; the delay lookup below uses the same index.
				ImpactGroundEffect();
			}


			float delay = delayBetweenWaypoints;
			// With delayBetweenWaypoints 1 and customDelayWaypoints[2] at 0.5, the pause after
			// that leg is 1.5 s.
			if (currentWaypoint < customDelayWaypoints.Count)
			{
				delay += customDelayWaypoints[currentWaypoint];
			}
			

			// Sound stops for any pause, and StartSFX resumes it on the next leg unless that index
			// is muted.
			if (delay > 0)
			{
				StopSFX();
				yield return new WaitForSeconds(delay);
			}
			
		}
	}
	void TweenToNextWaypoint()
	{
		Vector3 targetPos;
		Quaternion targetRot;

		// Loop back to start
		if (currentWaypoint >= waypoints.Count)
		{
			// With 3 waypoints the legs go to waypoints 0, 1 and 2, then back to the start, so
			// each cycle has Count + 1 legs.
			targetPos = startPos;
			targetRot = startRotation;

			currentWaypoint = 0;
		}
		else
		{
			targetPos = waypoints[currentWaypoint].position;
			targetRot = waypoints[currentWaypoint].rotation;

			currentWaypoint++;
		}

		tweenPositionProperty.resetWithNewEndValue(targetPos);
		tweenRotationProperty.resetWithNewEndValue(targetRot);

		// Durations use the advanced index, so tweenSettingsByWaypoint[1] times the leg to
		// waypoints[0] and index 0 times the return leg.
		if (currentWaypoint < tweenSettingsByWaypoint.Count)
		{
			currentTween = Go.to(xform, tweenSettingsByWaypoint[currentWaypoint], tweenConfig);
		}
		else
		{
			currentTween = Go.to(xform, tweenSettings.duration, tweenConfig);
		}
	}
	#endregion

	// Pipe in custom methods
	public void TweenLocalOffset(Vector3 newPos, float duration, GoEaseType easeType)
	{
		// Tweens LocalOffset by property name; UpdatePosition adds it to the target's position
		// each physics step.
		Go.to(this, duration, new GoTweenConfig().vector3Prop("LocalOffset", newPos).setEaseType(easeType));
	}

	[ContextMenu("Print Current Waypoint")]
	void PrintCurrentWaypoint()
	{
		Debug.Log("curr waypoint " + currentWaypoint);
	}

	void PauseTween(bool val)
	{
		if (currentTween != null)
		{
			if (val)
			{
				currentTween.pause();
			}
			else
			{
				currentTween.play();
			}
		}
	}

	void ImpactGroundEffect()
	{
		// Shake strength is 1 within 5 units of the camera and falls to 0 at 45; at 25 units it is
		// 1 - 20/40 = 0.5.
		float shakeStrength = 1 - Mathf.Clamp01((Vector2.Distance(GameController.instance.cameraController.xform.position, xform.position) - 5) / 40);

		GameController.instance.cameraController.shaker.Shake(shakeStrength, 0.5f);
		if (audioConfig != null && audioConfig.impactSFX != null)
		{
			this.SFXTrigger(audioConfig.impactSFX);
		}
	}
}
