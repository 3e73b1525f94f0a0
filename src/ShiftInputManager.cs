/*
 * Turns a drag on one side of the active split into a sliding offset of that side's meshes, cut
 * areas, world objects and particles, with the other side moving the opposite way. BeginShifting
 * anchors the press point and starts the sound and the tangent pull. FixedUpdate then projects the
 * pointer onto the split line each step, limits overslide past maxSplitDist and calls PerformShift
 * for both sides. OnStopShifting settles the split through ShiftTween, which replays tweened
 * values as incremental PerformShift calls. PerformShift adds to per-frame totals that LateUpdate
 * applies to particle systems and then clears, and queued unsplits drain in FixedUpdate whenever
 * the animator is idle.
 */
using UnityEngine;
using System;

public class ShiftInputManager : MonoBehaviour
{
	public Camera inputCamera;
	public SplitManager splitManager;
	public CameraController camController;
	public UndoButton undoButton;

	/// <summary>
	/// When true, every FixedUpdate prints and then clears the MeshClassifier performance counters.
	/// </summary>
	public bool enableClassifierPerfLogs = true;

	/// <summary>
	/// World point where the drag started; each shift step measures the pointer against this
	/// point's projection onto the split line.
	/// </summary>
	private Vector3 mouseDownPos;
	/// <summary>
	/// Pointer position that trails the real pointer, moving at most maxSlideDist per fixed step.
	/// </summary>
	private Vector3 mouseCurrentPos;

	/// <summary>
	/// Projected pointer point from the previous shift step; each step shifts by the difference
	/// from it.
	/// </summary>
	private Vector3 lastShiftPoint = Vector3.zero;

	private bool isValid;

	private bool isShifting;
	public bool IsValid { get { return isValid; } }
	public bool IsShifting { get { return isShifting; } }

	public float minDist = 0.1f;

	public Vector2 lastShiftAmount;
	public bool lastShiftSide;

	/// <summary>
	/// Which side the drag moves directly: true selects the right lists and offsets in
	/// PerformShift, false the left.
	/// </summary>
	private bool shiftSide;

	public Action OnShiftStart;

	public float timeSlowdown = 0.05f;
	public float unfoldTapSpeed = 0.2f;

	public Color invalidRedColor = new Color( .90588235294f, .27058823529f, .27058823529f, 1.0f );

	public float quickHandlePressUnsplitTime = 0.1f;
	public float quickHandlePressDistanceThreshold = 0.2f;
	public float quickHandlePressShiftThreshold = 0.2f;

	/// <summary>
	/// Largest distance mouseCurrentPos may move toward the real pointer per FixedUpdate, so a fast
	/// drag is spread over several steps.
	/// </summary>
	public float maxSlideDist = 1.0f;

	[Range (0, 1)][Tooltip("When colliders are pushed into a critter, the shift will be pushed back by this much to give the physics a chance to resolve.")]
	public float colliderStabCorrection = 0.9f;

	void Awake()
	{
		Input.multiTouchEnabled = true;
	}

	private void Update()
	{
		UpdateUndoButton();
	}

	/// <summary>
	/// Shows the undo button when there are two or more splits, or exactly one that is not
	/// animating; Show is called only when the wanted state differs from isShowing.
	/// </summary>
	public void UpdateUndoButton()
	{
		bool showButton = false;
		if (splitManager.NumSplits > 1)
		{
			showButton = true;
		}
		else if (splitManager.NumSplits == 1)
		{
			if (!splitManager.animator.IsBusy)
			{
				showButton = true;
			}
		}

		if (showButton && !undoButton.isShowing)
		{
			undoButton.Show(true);
		}
		else if (!showButton && undoButton.isShowing)
		{
			undoButton.Show(false);
		}
	}

	/// <summary>
	/// Ends a drag in progress so the camera is re-enabled and the split is settled when this
	/// component stops.
	/// </summary>
	void OnDisable()
	{
		if (isShifting)
			OnStopShifting();
	}

	void OnDestroy()
	{
		CancelTweens();
	}

	/// <summary>
	/// Hides and disables undo and stops any shift tween once the level ends.
	/// </summary>
	public void OnWinLoseLevel()
	{
		undoButton.Show(false);
		undoButton.Disabled = true;

		CancelTweens();
	}

	/// <summary>
	/// Starts a drag on the given side; scripted drags skip the OnShiftStart callback. isShifting
	/// must be set before StartShiftSound, because the sound update returns early otherwise.
	/// </summary>
	public void BeginShifting( bool rightSide, bool scripted = false )
	{
		if (!scripted && OnShiftStart != null)
			OnShiftStart();

		isShifting = true;
		currentOverslide = 0;

		mouseDownPos = GetWorldInputPoint(0);

		this.shiftSide = rightSide;

		CancelTweens();

		if (GameController.instance)
			GameController.instance.cameraController.SetEnabled(false);

		// The press point is projected onto the split line so the first FixedUpdate step measures
		// movement from there, not from the raw press point.
		lastShiftPoint = GetShiftPoint(mouseDownPos, splitManager.splitter.PreviousSplit.splitLine);

		// TangentValue ramps from 0 to 1 over pullTangentTween, easing in the sideways pull and
		// the jitter applied in FixedUpdate.
		this.TangentValue = 0;

		Go.to(this, pullTangentTween.duration, new GoTweenConfig().floatProp("TangentValue", 1, false).setEaseType(pullTangentTween.easeType));

		StartShiftSound();

		// Both pointer trackers start at the press point, so the first step has no jump.
		trackedMousePos = mouseDownPos;

		mouseCurrentPos = mouseDownPos;
	}

	public void EndShifting()
	{
		if (!isShifting)
		{
			return;
		}

		OnStopShifting();
	}

	/// <summary>
	/// Applies the shift that PerformShift accumulated this frame to every splittable particle
	/// system once, updates the drag sound, then zeroes the accumulators for the next frame.
	/// </summary>
	void LateUpdate()
	{
		if (splitManager.NumSplits > 0)
		{
			if (perFrameLeftShift.sqrMagnitude > 0 || perFrameRightShift.sqrMagnitude > 0)
			{
				foreach (SplittableParticleSystem system in SplittableParticleSystem.particleSystems)
				{
					ShiftParticleSystem(system, splitManager.CurrentSplit, perFrameLeftShift, perFrameRightShift);
				}
			}
		}

		UpdateShiftSoundUpdate();

		perFrameRightShift = Vector2.zero;
		perFrameLeftShift = Vector2.zero;
	}

	public SuperSimpleTweenSettings pullTangentTween;
	public float pullTangentAmount = 0.5f;

	public float TangentValue { get; set; }

	/// <summary>
	/// Sums of every PerformShift delta on each side since the last LateUpdate.
	/// </summary>
	private Vector2 perFrameRightShift = Vector2.zero;
	private Vector2 perFrameLeftShift = Vector2.zero;

	public SineWaveSettings slideJitterSine1;
	public SineWaveSettings slideJitterSine2;

	public float slideRandomTangentJitter = 0.1f;

	/// <summary>
	/// Queued unsplits are handled first: each waits for the animator to be idle, runs with a time
	/// scaler shrunk by timeSpeedupPerQueuedSplit and ends the step. With the default 0.8, the
	/// first queued unsplit runs at 0.8 and the next at 0.64, never below 0.1; an empty queue
	/// resets the scaler to 1.
	/// </summary>
	void FixedUpdate()
	{
		if (queuedUnsplits > 0)
		{
			if (!splitManager.animator.IsBusy)
			{
				queuedUnsplits--;

				queuedUnsplitTimeScaler *= timeSpeedupPerQueuedSplit;
				queuedUnsplitTimeScaler = Mathf.Max(0.1f, queuedUnsplitTimeScaler);

				var thisTimeScaler = queuedUnsplitTimeScaler;

				TryUnsplit(false, thisTimeScaler);
				return;
			}
			else
			{
				// A busy animator with no split left means nothing remains to unsplit, so the
				// queue is dropped.
				if (!splitManager.HasSplit)
				{
					queuedUnsplits = 0;
				}
			}
		}

		else
		{
			queuedUnsplitTimeScaler = 1;
		}

		if (enableClassifierPerfLogs)
		{
			MeshClassifier.PrintPerfCounters();
			MeshClassifier.ClearPerfCounters();
		}

		if (isShifting)
		{
			var activeSplit = splitManager.splitter.PreviousSplit;

			if (isShifting && activeSplit == null)
			{
				Debug.LogError("Something bad happened - we're shifting and there's no active split. Aborting.");
				isShifting = false;
				return;
			}

			// Reads the real pointer, then moves the trailing point toward it by at most
			// maxSlideDist.
			trackedMousePos = GetWorldInputPoint(0);

			mouseCurrentPos = Vector3.MoveTowards(mouseCurrentPos, trackedMousePos, maxSlideDist);

			bool shiftSide = GetShiftSide();

			Vector3 mouseDownShiftPoint = GetShiftPoint(mouseDownPos, activeSplit.splitLine);
			Vector3 mouseCurrentShiftPoint = GetShiftPoint(mouseCurrentPos, activeSplit.splitLine);
			Vector2 shiftDelta = ((Vector2) mouseCurrentShiftPoint) - ((Vector2) lastShiftPoint);

			int frameCount = Time.frameCount;

			// FixedUpdate can run several times per rendered frame; a step with no movement is
			// skipped only when this frame already had a step, so each frame still does at least
			// one.
			if (shiftDelta.sqrMagnitude == 0 && frameCount == lastFrameCount)
				return;

			lastFrameCount = frameCount;

			// Predicts the gap between the sides after this step: the driven side moves by
			// shiftDelta and the other by its negative, so the left-minus-right difference changes
			// by twice shiftDelta, negated when the right side is driven.
			var predictedShiftDist = (activeSplit.leftShift - activeSplit.rightShift + shiftDelta * (shiftSide ? -1 : 1) + -shiftDelta * (shiftSide ? 1 : -1) ).magnitude;
			if (predictedShiftDist > splitManager.maxSplitDist)
			{
				var overslideDist = predictedShiftDist - splitManager.maxSplitDist;
				// target falls from 1 toward 0 as the overslide grows: with overslideScaler 1 and
				// 0.5 units past maxSplitDist it is 1/1.5, about 0.67, giving an overslide effect
				// of about 0.33.
				var target = 1 / (overslideScaler * overslideDist + 1);

				activeSplit.lineVisuals.OverslideEffect = 1 - target;

				var shakeMagnitude = target * overslideDist * overshiftShakeScaler;

				GameController.instance.cameraController.shaker.Shake(shakeMagnitude, 0.2f);

				float reverseShiftAmount = (predictedShiftDist - splitManager.maxSplitDist) * 0.5f;
				reverseShiftAmount -= overslideDist * target * overslideFinalScaler;

				// The pull-back runs along the line from the projected press point to the current
				// projected point, and shiftDelta is recomputed from the corrected point.
				var reverseShiftNormal = mouseCurrentShiftPoint - mouseDownShiftPoint;

				mouseCurrentShiftPoint += reverseShiftNormal.normalized * -reverseShiftAmount;
				shiftDelta = mouseCurrentShiftPoint - lastShiftPoint;

				OnOverslide(1 - target);
			}
			else
			{
				activeSplit.lineVisuals.OverslideEffect = 0;

				OnOverslide(0);
			}

			// The corrected point becomes the base for the next step, so the same correction is
			// not applied twice.
			lastShiftPoint = mouseCurrentShiftPoint;

			// Only the right side's shift after this step is checked against 1.3 times
			// maxSplitDist before shifting.
			predictedShiftDist = (activeSplit.rightShift + shiftDelta).magnitude;

			Vector2 tangentShift = Vector2.zero;

			// Two sine waves over the right shift length wobble the tangent pull, scaled by
			// slideRandomTangentJitter and faded in by TangentValue.
			float tJitter = 1f + (slideJitterSine1.GetValue(activeSplit.rightShift.magnitude) + slideJitterSine2.GetValue(activeSplit.rightShift.magnitude)) * slideRandomTangentJitter * TangentValue;

			if (shiftSide)
			{
				tangentShift = activeSplit.tangent * TangentValue * pullTangentAmount * tJitter;
			}
			else
			{
				tangentShift = -activeSplit.tangent * TangentValue * pullTangentAmount * tJitter;
			}

			if (predictedShiftDist < splitManager.maxSplitDist * 1.3f)
			{
				// Only the change from the tangent shift already applied to the driven side is
				// passed, since PerformShift adds deltas.
				Vector2 deltaTangent = Vector2.zero;
				
				if (shiftSide)
				{
					deltaTangent = tangentShift - activeSplit.rightTangentShift;
				}
				else
				{
					deltaTangent = tangentShift - activeSplit.leftTangentShift;
				}

				// The driven side gets the drag plus the tangent change; the other side moves the
				// opposite way with no tangent.
				PerformShift(activeSplit, shiftSide, shiftDelta, deltaTangent);
				PerformShift(activeSplit, !shiftSide, -shiftDelta, Vector2.zero);

				UpdateShiftSoundFixedUpdate(shiftDelta);

				// If a critter ends up inside a collider, most of the step is undone: with
				// colliderStabCorrection 0.9, each side keeps only 10% of this step's movement.
				if (AnyCrittersInside())
				{
					PerformShift(activeSplit, shiftSide, -shiftDelta * colliderStabCorrection, Vector2.zero);
					PerformShift(activeSplit, !shiftSide, shiftDelta * colliderStabCorrection, Vector2.zero);
				}
			}
			else
			{
				Debug.LogWarning("shift went too far somehow. skipping!");
			}

			activeSplit.lineVisuals.rightHandle.UpdateHandlePosition();

			lastShiftAmount = shiftDelta;
			this.lastShiftSide = shiftSide;
		}
	}

	float currentOverslide = 0;

	public float overslideScaler = 1f;
	public float overslideFinalScaler = 1f;
	public float overshiftShakeScaler = 0.2f;
	public float overshiftHandleShakeScaler = 1f;

	/// <summary>
	/// Drives the rumble sound from the overslide amount: a rise from zero starts a new instance, a
	/// fall to zero stops it with the global fade, and otherwise only its parameter is updated. The
	/// parameter is set before a new instance starts, so that instance gets its value on the next
	/// call.
	/// </summary>
	void OnOverslide(float val)
	{
		float prev = currentOverslide;
		currentOverslide = val;

		if (rumbleSound != null)
			rumbleSound.InputParameter01 = val;

		if (prev <= 0 && val > 0)
		{
			rumbleSound = AudioLibrary.sfx(AudioLibrary.instance.splitRumbleStart, -1);
		}
		else if (prev > 0 && val <= 0)
		{
			rumbleSound.Stop(Globals.instance.rtpcFadeoutDefault);
		}
	}

	TatInstance rumbleSound = null;

	/// <summary>
	/// Returns true as soon as any registered critter reports being inside a collider.
	/// </summary>
	bool AnyCrittersInside()
	{
		var critters = ObjectRegistry.allCritters;

		foreach (WalkyDude critter in critters)
		{
			if (critter.IsInsideCollider)
				return true;
		}

		return false;
	}

	public bool GetShiftSide()
	{
		return shiftSide;
	}

	Vector3 trackedMousePos;

	/// <summary>
	/// Ends the drag, then unsplits at once when allowed. When that is not allowed, the animator is
	/// busy and queueIfBusy is set, the running unsplit tween is sped up 1.5 times and one more
	/// unsplit is queued for FixedUpdate; otherwise nothing more happens.
	/// </summary>
	public void TryUnsplit(bool queueIfBusy = false, float timeScaler = 1.0f)
	{
		if (isShifting)
		{
			StopShiftSound();
		}

		isShifting = false;
		
		if (splitManager.CanUnsplit)
		{
			DoUnsplit(timeScaler);
		}
		else
		{
			if (splitManager.animator.IsBusy)
			{
				if (queueIfBusy)
				{
					splitManager.animator.SpeedupTweens(1.5f);
					queuedUnsplits++;
				}
			}
		}
	}

	public bool enableAutoAlign = true;
	public bool enableAutoAlignUnsplit = true;

	[Tooltip("How close the split needs to be to 'zero' before it will auto-align back to zero and unsplit.")]
	public float splitRealignThreshold = 0.35f;

	[Tooltip("How close two ledges need to be so they will auto-snap together.")]
	public float autoAlignDistanceThreshold = 1.3f;

	public SuperSimpleTweenSettings autoAlignTween;
	public SuperSimpleTweenSettings overshiftResetTween;

	/// <summary>
	/// Settles the split after a drag in one of three ways. An overshifted split snaps back to half
	/// of maxSplitDist when the global setting allows. Otherwise it snaps to the closest pair of
	/// onscreen ledge points within autoAlignDistanceThreshold. Failing both, it tweens to a pure
	/// normal offset of the same length with the tangents cleared.
	/// </summary>
	public void OnStopShifting()
	{
		if (isShifting)
		{
			StopShiftSound();
		}

		isShifting = false;

		if (GameController.instance)
			GameController.instance.cameraController.SetEnabled(true);

		var split = splitManager.CurrentSplit;

		if (split != null)
		{
			bool skipAlign = false;

			if (split.ShiftDistance > splitManager.maxSplitDist)
			{
				split.lineVisuals.OverslideEffect = 0;

				OnOverslide(0);

				if (Globals.instance.snapBackOvershiftedSplit)
				{
					// The sign of the right shift along the normal picks the direction, and 0.5
					// puts the right side at half of maxSplitDist along it.
					var shiftVal = Mathf.Sign(Vector2.Dot(split.rightShift, split.normal)) * 0.5f;						ShiftTween(split, true, overshiftResetTween.duration, overshiftResetTween.easeType, shiftVal, 0, true);
					skipAlign = true;
				}
			}

			if (!skipAlign)
			{
				bool shouldAlign = false;
				if (enableAutoAlign)
				{
					// Every pair of onscreen snap points, a point with itself included, is tried
					// both ways round: one point shifted with the left side and the other with the
					// right. The closest shifted pair is kept.
					FastValueList<Vector2> points = split.cutOutput.snapPoints;
					float minDistance = float.MaxValue;
					Vector2 bestPoint1 = Vector2.zero, bestPoint2 = Vector2.zero;

					for (int i = 0; i < points.length; i++)
					{
						Vector2 pointOne = points[i];

						if (!camController.cam.IsPointOnscreen(pointOne))
							continue;

						for (int j = i; j < points.length; j++)
						{
							Vector2 pointTwo = points[j];

							if (!camController.cam.IsPointOnscreen(pointTwo))
								continue;

							float dist = 0;

							{
								dist = Vector2.Distance(pointOne + split.leftShift, pointTwo + split.rightShift);
								if (dist < minDistance)
								{
									minDistance = dist;
									bestPoint1 = pointOne + split.leftShift;
									bestPoint2 = pointTwo + split.rightShift;
								}

								dist = Vector2.Distance(pointOne + split.rightShift, pointTwo + split.leftShift);
								if (dist < minDistance)
								{
									minDistance = dist;
									bestPoint1 = pointTwo + split.leftShift;
									bestPoint2 = pointOne + split.rightShift;
								}
							}
						}
					}

					// A nearly closed split with no close ledge pair uses the split center on both
					// sides, so the pair distance is the shift distance itself and a realign
					// toward zero follows.
					if (split.ShiftDistance < splitRealignThreshold && minDistance >= autoAlignDistanceThreshold)
					{
						minDistance = split.ShiftDistance;
						bestPoint1 = split.center + split.leftShift;
						bestPoint2 = split.center + split.rightShift;
					}
					
					if (minDistance < float.MaxValue && minDistance < autoAlignDistanceThreshold)
					{
						// shiftValA is the right shift length in units of half maxSplitDist,
						// signed by the normal; shiftValB is half the gap between the chosen
						// points in the same units. Halved below and multiplied by maxSplitDist in
						// ShiftTween, the target is the right shift plus half the gap along the
						// normal. With maxSplitDist 4, right shift 1 and gap 0.6, shiftVal is 0.65
						// and the target is 1.3.
						var shiftValA = split.rightShift.magnitude / (splitManager.maxSplitDist * 0.5f) * Mathf.Sign(Vector2.Dot(split.rightShift, split.normal));

						var delta = bestPoint1 - bestPoint2;

						var shiftValB = (delta.magnitude * 0.5f / (splitManager.maxSplitDist * 0.5f)) * Mathf.Sign(Vector2.Dot(delta, split.normal));

						var shiftVal = shiftValA + shiftValB;

						// Closer pairs snap faster: with threshold 1.3 and distance 0.65, the
						// duration is halfway between 0.1 and autoAlignTween.duration.
						var snapDuration = Mathf.Lerp(0.1f, autoAlignTween.duration, minDistance / autoAlignDistanceThreshold);

						var t = ShiftTween(split, true, snapDuration, autoAlignTween.easeType, shiftVal * 0.5f, 0, true);

						// A near-zero target means the sides line up with no offset, so the split
						// is unsplit when the snap tween ends.
						if (Mathf.Abs(shiftVal) < 0.01f)
						{
							if (enableAutoAlignUnsplit)
							{
								t.setOnCompleteHandler((x) =>
								{
									splitManager.Unsplit(0, true);
								});
							}
						}

						shouldAlign = true;
					}
				}

				if (!shouldAlign)
				{
					// Keeps the right shift length but moves it onto the normal, signed by its
					// normal component; with tangentVal 0, the tangent offsets also return to zero
					// over one second.
					var shiftVal = 0.5f * split.rightShift.magnitude / (splitManager.maxSplitDist * 0.5f) * Mathf.Sign(Vector2.Dot(split.rightShift, split.normal));

					var t = ShiftTween(split, true, 1.0f, GoEaseType.ExpoOut, shiftVal, 0, true);
				}
			}
		}
	}
	
	#region shifting
	
	/// <summary>
	/// Moves one side of a split by deltaShift plus deltaTangent. It adds to the split's shift,
	/// tangent and offset totals and to this frame's particle total, then moves that side's meshes,
	/// cut areas and world objects, and reruns the dynamic split. Callers call it once per side
	/// with opposite deltas.
	/// </summary>
	public void PerformShift(SplitData split, bool shiftSide, Vector2 deltaShift, Vector2 deltaTangent)
	{
		FastList<SplittableMesh> list = null;
		FastList<BaseArea.SubArea> cutList = null;

		Vector2 sumDelta = deltaShift + deltaTangent;

		if (shiftSide)
		{
			list = split.rightList;
			cutList = split.areaOutput.rightList;

			split.rightShift += deltaShift;
			split.rightTangentShift += deltaTangent;

			split.rightOffset += sumDelta;
			
			perFrameRightShift += sumDelta;
		}
		else
		{
			list = split.leftList;
			cutList = split.areaOutput.leftList;

			split.leftShift += deltaShift;
			split.leftTangentShift += deltaTangent;

			split.leftOffset += sumDelta;

			perFrameLeftShift += sumDelta;
		}

		var cameraController = GameController.instance.cameraController;

		var camZ = GameController.instance.cameraController.xform.position.z;
		var camFarPlane = cameraController.cam.farClipPlane;

		// Meshes move in proportion to their depth from the camera, which keeps parallax; the far
		// plane cancels out, leaving (z - camZ)/15. A mesh 15 units in front of the camera moves
		// by the full delta, and one 30 units away moves twice as far.
		var parallaxCenterZ = 15;
		var parallaxCenterScale = parallaxCenterZ / camFarPlane;

		foreach (SplittableMesh mesh in list)
		{
			float scaler = ((mesh.xform.position.z - camZ) / camFarPlane) / parallaxCenterScale;

			var pos = mesh.xform.position;

			pos.x += sumDelta.x * scaler;
			pos.y += sumDelta.y * scaler;

			mesh.xform.position = pos;
		}
		
		Vector3 delta = sumDelta;
		foreach (BaseArea.SubArea subArea in cutList)
		{
			subArea.ApplyOffset(delta);
		}

		foreach (WorldObject w in WorldObject.objectList)
		{
			// Objects marked skipOnManualShift are left out; the rest move only when they are on
			// the shifted side of the split line.
			if (w.skipOnManualShift)
				continue;
			
			var objectSide = w.GetSide(split.splitLine);
			if (objectSide == shiftSide)
			{
				w.xform.Translate(delta, Space.World);
			}
		}

		GameController.instance.splitManager.dynamicSplitter.DoDynamicSplit(true);
	}

	#endregion

	#region tweening

	private GoTween currentTween;

	/// <summary>
	/// Only one shift tween runs at a time; this destroys it and drops the reference.
	/// </summary>
	public void CancelTweens()
	{
		if (currentTween != null)
		{
			currentTween.destroy();
			currentTween = null;
		}
	}

	public Vector2 TweenVal { get; set; }
	public Vector2 TweenLeftTangentVal { get; set; }
	public Vector2 TweenRightTangentVal { get; set; }

	/// <summary>
	/// Tweens one side of the split, and with shiftBoth the other side mirrored, to a normal offset
	/// of shiftVal times maxSplitDist and tangent offsets of plus and minus tangentVal. The tweened
	/// properties start at the split's current values. Each update turns their change since the
	/// last update into a PerformShift delta, so the tween adds to the state rather than setting
	/// it. Any earlier shift tween is cancelled first.
	/// </summary>
	public GoTween ShiftTween(SplitData data, bool side, float duration, GoEaseType easeType, float shiftVal, float tangentVal, bool shiftBoth = false, GoUpdateType updateTime = GoUpdateType.Update)
	{
		CancelTweens();

		var targetPos = data.normal * shiftVal * splitManager.maxSplitDist;
		var lastPos = side ? data.rightShift : data.leftShift;

		TweenVal = lastPos;
		
		var rightTangentPos = data.tangent * tangentVal;
		var lastRightTangent = data.rightTangentShift;

		TweenRightTangentVal = lastRightTangent;

		var leftTangentPos = -data.tangent * tangentVal;
		var lastLeftTangent = data.leftTangentShift;

		TweenLeftTangentVal = lastLeftTangent;

		Action<AbstractGoTween> action = x =>
		{
			Vector2 newPos = TweenVal;
			Vector2 delta = newPos - lastPos;

			Vector2 newLeftTangent = TweenLeftTangentVal;
			Vector2 deltaLeftTangent = newLeftTangent - lastLeftTangent;

			Vector2 newRightTangent = TweenRightTangentVal;
			Vector2 deltaRightTangent = newRightTangent - lastRightTangent;

			// Each side gets its own tangent delta: the right tangent for the right side and the
			// left tangent for the left.
			PerformShift(data, side, delta, side ? deltaRightTangent : deltaLeftTangent);
			
			if (shiftBoth)
			{
				PerformShift(data, !side, -delta, side ? deltaLeftTangent : deltaRightTangent);
			}

			data.lineVisuals.rightHandle.UpdateHandlePosition();

			// Remembering the last values makes the next update apply only the new change.
			lastPos = newPos;
			lastLeftTangent = newLeftTangent;
			lastRightTangent = newRightTangent;
		};

		var shiftConfig = new GoTweenConfig()
			.vector2Prop("TweenVal", targetPos, false)
				.vector2Prop("TweenLeftTangentVal", leftTangentPos, false)
				.vector2Prop("TweenRightTangentVal", rightTangentPos, false)
			.setEaseType(easeType)
			.setUpdateType(updateTime)
			.onUpdate(action);

		currentTween = Go.to(this, duration, shiftConfig);

		return currentTween;
	}

#endregion

	public Transform tutorialInputTransform;

	/// <summary>
	/// A set tutorialInputTransform replaces the pointer as the input source.
	/// </summary>
	private Vector3 GetWorldInputPoint(int touchIndex = 0)
	{
		if (tutorialInputTransform != null)
		{
			return tutorialInputTransform.position;
		}
		else
		{
			return GetWorldPoint(TouchUtil.TouchPosition(touchIndex));
		}
	}

	public Vector3 GetWorldPoint( Vector2 inputPos )
	{
		Vector3 screenPoint = (Vector3) inputPos;
		// The depth is the camera's distance to world z = 0, so for a camera looking along z the
		// result lies on that plane.
		screenPoint.z = -this.inputCamera.transform.position.z;
		Vector3 worldPoint = this.inputCamera.ScreenToWorldPoint(screenPoint);
		return worldPoint;
	}

	/// <summary>
	/// Projects the input onto the split line by subtracting the direction to the line scaled by
	/// the distance; the Vector2 conversion drops z.
	/// </summary>
	private Vector3 GetShiftPoint( Vector3 input, LineSegment splitLine)
	{
		Vector2 direction = LineSegment.DirectionToLineSegment(splitLine.start, splitLine.end, input);
		float distance = splitLine.DistanceToPoint(input);
		
		Vector2 closestPoint = (Vector2)input - direction.normalized * Mathf.Abs(distance);
		
		return closestPoint;
	}
	
	public void DoUnsplit(float timeScaler = 1.0f)
	{
		splitManager.Unsplit(timeScaler, true);
	}

	private int queuedUnsplits = 0;

	[Tooltip("Unsplit timescaler will be scaled by this for every queued split.")]
	public float timeSpeedupPerQueuedSplit = 0.8f;
	float queuedUnsplitTimeScaler = 1f;

	int lastFrameCount = -1;
	
	/// <summary>
	/// Shared buffer for reading and writing particles; GetParticles fills at most its 256 slots.
	/// </summary>
	private static ParticleSystem.Particle[] shiftedParticles = new ParticleSystem.Particle[256];
	
	/// <summary>
	/// Adds each side's shift, scaled by slideScaler, to every particle read into the buffer. The
	/// side is taken from the split line at the system's depth, and when slideVelocityScaler is
	/// nonzero the shift times that scaler is also added to the particle's velocity.
	/// </summary>
	void ShiftParticleSystem(SplittableParticleSystem particleSystem, SplitData splitData, Vector3 leftShift, Vector3 rightShift)
	{
		var l = splitData.GetLineAtZ(particleSystem.xform.position.z);
		var sideScaler = particleSystem.slideScaler;

		var velocityScaler = particleSystem.slideVelocityScaler;
		bool tweakVelocity = velocityScaler != 0;	
		
		int numParticlesAlive = particleSystem.system.GetParticles(shiftedParticles);

		for (int i = 0; i < numParticlesAlive; i++)
		{
			Vector3 p = shiftedParticles[i].position;
			bool side = l.GetSide(p);
			if (side)
			{
				p += rightShift * sideScaler;
				if (tweakVelocity)
				{
					shiftedParticles[i].velocity = shiftedParticles[i].velocity + rightShift * velocityScaler;
				}
			}
			else
			{
				p += leftShift * sideScaler;
				if (tweakVelocity)
				{
					shiftedParticles[i].velocity = shiftedParticles[i].velocity + leftShift * velocityScaler;
				}
			}
			
			shiftedParticles[i].position = p;
		}
		
		particleSystem.system.SetParticles(shiftedParticles, numParticlesAlive);
		
		// A slide emitter moves with its side, scaled by depth: with the camera at z -10 and the
		// emitter at z 5, backScaler is 1 - 5/-10 = 1.5.
		if (particleSystem.slideEmitter)
		{
			float backZ = GameController.instance.gameCamera.transform.position.z;
			var pos = particleSystem.xform.position;
			bool useRight = l.GetSide( pos );
			float backScaler = backZ != 0 ? 1.0f - (pos.z / backZ) : 1.0f;

			var localPos = particleSystem.xform.localPosition;
			localPos += (useRight ? rightShift : leftShift) * backScaler;
			particleSystem.xform.localPosition = localPos;
		}
	}

	#region debug classifier
	/// <summary>
	/// Classifies every enabled splittable mesh against the line through the two points and draws
	/// left meshes blue, intersected ones red and right ones green.
	/// </summary>
	void DrawClassifierDebug(Vector2 posOne, Vector2 posTwo)
	{
		MeshClassifier.Output output = new MeshClassifier.Output();

		var line = new LineSegment(posOne, posTwo);
		var dir = (posTwo - posOne).normalized;

		Debug.DrawLine(posOne + dir * 200, posTwo - dir * 200, Color.yellow);

		var m = FindObjectsOfType<SplittableMesh>();

		foreach (var mesh in m)
		{
			if (!mesh.enabled)
				continue;

			MeshClassifier.ClassifyMesh(mesh, line, output);
		}


		foreach (var mesh in output.leftList)
		{
			DebugUtil.DebugDrawMesh(mesh.meshFilter.sharedMesh, mesh.transform, Color.blue);
		}
		
		foreach (var mesh in output.intersectionList)
		{
			DebugUtil.DebugDrawMesh(mesh.meshFilter.sharedMesh, mesh.transform, Color.red);
		}

		foreach (var mesh in output.rightList)
		{
			DebugUtil.DebugDrawMesh(mesh.meshFilter.sharedMesh, mesh.transform, Color.green);
		}
	}
	#endregion
	
	#region sound

	TatInstance shiftSound = null;

	public SmoothDampSettings shiftSoundSmoothing;

	Vector2 shiftSoundDelta = Vector2.zero;

	float shiftSoundMagnitude = 0;

	/// <summary>
	/// Resets the smoothed drag magnitude and starts the shift sound, updating the parameter before
	/// and after the start so the new instance begins at zero.
	/// </summary>
	public void StartShiftSound()
	{
		shiftSoundDelta = Vector2.zero;
		shiftSoundMagnitude = 0;

		shiftSoundSmoothing.Reset();
		UpdateShiftSoundUpdate();

		shiftSound = AudioLibrary.sfx(AudioLibrary.instance.shiftStart, -1f);

		shiftSoundDelta = Vector2.zero;
		UpdateShiftSoundUpdate();
	}

	public void StopShiftSound()
	{
		AudioLibrary.sfx(AudioLibrary.instance.shiftEnd, -1f);
	}

	public float dragSpeedSoundScaler = 1f;

	public void UpdateShiftSoundUpdate()
	{
		if (!isShifting)
		{
			return;
		}

		// The drag distance collected by FixedUpdate since the last frame is smoothed, scaled by
		// dragSpeedSoundScaler, clamped to 0..1 and then cleared; tiny values are zeroed.
		shiftSoundMagnitude = shiftSoundSmoothing.GetValue(shiftSoundMagnitude, shiftSoundDelta.magnitude * dragSpeedSoundScaler);

		shiftSoundMagnitude = Mathf.Clamp01(shiftSoundMagnitude);

		if (shiftSoundMagnitude < 0.0001f)
			shiftSoundMagnitude = 0;

		if (shiftSound != null)
			shiftSound.InputParameter01 = shiftSoundMagnitude;
		
		shiftSoundDelta = Vector2.zero;
	}

	/// <summary>
	/// Called from each FixedUpdate step; sums the deltas until the next frame's update reads them.
	/// </summary>
	public void UpdateShiftSoundFixedUpdate(Vector2 delta)
	{
		shiftSoundDelta += delta;
	}
	#endregion
}
