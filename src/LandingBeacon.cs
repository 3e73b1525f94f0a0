/*
 * Makes a wired beacon the spaceship's landing target and plays its activation sequence. Start
 * records the landing position and subscribes CheckStatus to switch and power changes. When either
 * input is on and the ship targets another beacon, the old target is disabled, this one takes its
 * place and the activation coroutine runs. The coroutine marks the mesh dynamic, plays the
 * activate animation and calls the ship down after shipArrivalDelay. It then waits for the Spine
 * Complete handler to count down the signal animations, unhooks the sound events and returns the
 * mesh to static.
 */
using System.Collections;
using UnityEngine;

using Spine.Unity;

public class LandingBeacon : MonoBehaviour
{
	public SkeletonAnimation spineAnim;
	public SplittableMesh splittableMesh;

	[System.NonSerialized]
	public Vector3 landingPosition;

	public Transform customLandingPad;

	[Tooltip("How high off the ground the ship will be on approach.")]
	public Vector3 hoverOffset = new Vector3(0, -1, 0);

	public SuperSimpleTweenSettings approachTweenSettings;
	public SuperSimpleTweenSettings landingTweenSettings;

	public float shipArrivalDelay = 3f;
	public float signalStopDelay = 1f;

	public bool alwaysDynamic;

	[System.NonSerialized]
	public bool activated;

	const string DEPLOY_EVENT = "extend";
	const string TURN_EVENT = "turndish";
	const string SIGNAL_EVENT = "signal";

	public int signalsToTransmit = 3;
	int numSignals = 3;

	bool signalsBroadcasting;



	void Start()
	{
		numSignals = signalsToTransmit;

		// Updating the skeleton and running its late update right away applies the disabled pose
		// before the first render.
		spineAnim.PlayAnimation("disabled", false, 1f);
		spineAnim.Update();
		((SkeletonRenderer)spineAnim).LateUpdate();

		if (customLandingPad != null)
		{
			landingPosition = customLandingPad.position;
		}
		else
		{
			landingPosition = GameController.instance.exitArea.transform.position;
		}


		// Listen to wires
		Switchable.Initialize(this, CheckStatus, CheckStatus);
		Powered.Initialize(this, CheckStatus, CheckStatus);

	}

	void OnEnable()
	{
		ObjectRegistry.landingBeacons.Add(this);
	}

	void OnDisable()
	{
		ObjectRegistry.landingBeacons.Remove(this);
	}

	void CheckStatus()
	{
		// Either power or the switch is enough, and while this beacon is already the ship's
		// target, further calls don't restart the sequence.
		if (Powered.HasPower(this) || Switchable.IsSwitchedOn(this))
		{
			if (GameController.instance.spaceship.landingBeacon != this)
			{
				// Disable last active beacon
				if (GameController.instance.spaceship.landingBeacon != null)
				{
					GameController.instance.spaceship.landingBeacon.Disable();
				}

				// This is now the active beacon
				GameController.instance.spaceship.landingBeacon = this;

				ActivateSequence();
			}
		}
	}

	void ActivateSequence()
	{
		StartCoroutine(_ActivationSequence());
	}


	IEnumerator _ActivationSequence()
	{
		activated = true;
		spineAnim.state.Event += SpineAnim_state_Event;

		// The mesh is only toggled when it isn't marked alwaysDynamic, so such a beacon is never
		// made static at the end.
		if (!alwaysDynamic)
			splittableMesh.MarkDynamic(true, true);
		signalsBroadcasting = true;
		spineAnim.PlayAnimation("activate", false, 1f);
		spineAnim.state.Complete += OnActivateAnimComplete;

		AudioLibrary.sfxPoint(AudioLibrary.instance.landingBeaconActivate, transform, 1);

		yield return new WaitForSeconds(shipArrivalDelay);

		// Tell spaceship to come down
		GameController.instance.spaceship.LandingSequence();

		// OnActivateAnimComplete clears this flag after the last signal animation finishes.
		while (signalsBroadcasting)
		{
			yield return null;
		}

		spineAnim.state.Event -= SpineAnim_state_Event;

		// Waiting for the end of the frame puts the mesh change after this frame's rendering.
		yield return new WaitForEndOfFrame();

		if (!alwaysDynamic)
			splittableMesh.MarkDynamic(false, false);
	}

	void SpineAnim_state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		string eventName = e.Data.Name;

		if (eventName == DEPLOY_EVENT)
		{
			this.SFXTrigger(AudioLibrary.instance.satelliteUp);
		}
		else if (eventName == TURN_EVENT)
		{
			this.SFXTrigger(AudioLibrary.instance.satelliteTopTurn);
		}
		else if (eventName == SIGNAL_EVENT)
		{
			this.SFXTrigger(AudioLibrary.instance.satelliteSignal);
		}
	}

	void OnActivateAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Every completed animation counts, the activate animation included: with numSignals 3,
		// completions leave 2, 1 and 0, each replaying the signal, and the fourth gives -1 and
		// stops, so three signals follow activation.
		numSignals--;

		if (numSignals < 0)
		{
			numSignals = 0;
			spineAnim.state.Complete -= OnActivateAnimComplete;
			signalsBroadcasting = false;
		}
		else
		{
			spineAnim.PlayAnimation(SIGNAL_EVENT, false, 1f);
		}
	}

	public void Disable()
	{
	}






	[ContextMenu("Test Sequence")]
	void _TestSequence()
	{
		ActivateSequence();
	}
}
