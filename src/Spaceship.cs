/*
 * Moves the level's ship through landing, takeoff and a split (disabled) versus whole (enabled)
 * state, and spreads the ShippyDude riders it carries across slots. Landing runs ResplitSequence
 * and _FinalApproachSequence side by side: the first pushes the ship's position into the split
 * mesh and exit area every frame while doResplit is set, and the second clears that flag once the
 * ship has settled. Takeoff lifts the ship in stages, then moves it into a temporary container
 * that FlyOffSequence slides away and destroys. SetEnabled swaps the split and unsplit animations,
 * gates rider entry through _TransitionSequence, and runs a spark loop while the ship is disabled.
 * Engine audio lives in audioInstance and is opened and closed only through ToggleShipAudio.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

#endregion

public class Spaceship : MonoBehaviour
{
    [NonSerialized]
    public Transform xform;

    public SkeletonAnimation spineAnim;
    public SplittableMesh splittableMesh;
    public ShakeyShip shakeyShip;

    public Transform critterQuarters;

    public Transform critterQuartersContainer;
    public CritterExitArea exitArea;
    public RTPCSpeedModifier rtpcSpeedModifier;

    [NonSerialized]
    public SpaceshipStartPosition startPosition;

    public Vector3 firstLiftoffDelta = new Vector3(0f, 10f, 0f);
    public Vector3 secondLiftoffDelta = new Vector3(0f, 30f, 0f);

    public SuperSimpleTweenSettings firstLiftoffTween;
    public SuperSimpleTweenSettings secondLiftoffTween;

    [NonSerialized]
    public LandingBeacon landingBeacon;

    public Vector3 critterSlotOffset;
    public Vector3 critterSlotRandomOffset;
    public Vector3 shipLocalOffset;

    public int flyingSortOrder;
    public int critterFlyingSortOrder;

    /// <summary>
    /// Cached in Awake before SetFlying can change the renderer, so SetFlying(false) can restore
    /// the scene's order.
    /// </summary>
    [NonSerialized]
    public int normalSortOrder;

    public string splitAnimName;
    public string unsplitAnimName;
    public string splitLoopAnimName;

    /// <summary>
    /// The ship's scene position at Awake; it is the final approach target and the base of
    /// HoverPosition.
    /// </summary>
    Vector3 landingPosition;
    /// <summary>
    /// The quarters container's local offset at Awake, used both in the whole state and on top of
    /// the split-mapped position.
    /// </summary>
    Vector3 quartersOffset;

    public SpaceshipWobbler wobbler;

    public float critterSlotWidth;

    [NonSerialized]
    public List<ShippyDude> shipDudes = new List<ShippyDude>();
    public float zOffsetPerCritter = 0.001f;

    TatInstance disableAudioLoop;
    /// <summary>
    /// This and transitionCoroutine keep the running enumerators so SetEnabled can stop them before
    /// it starts new ones.
    /// </summary>
    IEnumerator disableSequence;

    IEnumerator transitionCoroutine;

    public RandomSettings sparkRandomTime;
    public RandomSettings sparkRandomX;
    public RandomSettings sparkRandomY;
    public GameObject sparkPrefab;
    public TatSoundObject sparkSound;

    /// <summary>
    /// Track time in seconds after which riders are deactivated during a disable transition.
    /// </summary>
    public float disableHideTime = 0.4f;

    bool _isEnabled = true;

    public bool canDudesEnter = true;

    protected void Awake()
    {
        rtpcSpeedModifier.enabled = false;
        wobbler.enabled           = false;
        xform                     = transform;
        normalSortOrder           = splittableMesh.GetComponent<MeshRenderer>().sortingOrder;
        // Overwrites any inspector value with the Spine child's local position; ResplitSequence
        // adds it to the ship position.
        shipLocalOffset           = spineAnim.transform.localPosition;
        quartersOffset            = critterQuartersContainer.transform.localPosition;
        landingPosition           = transform.position;

        // Registers the ship so other components, such as SpaceshipStartPosition, can reach it
        // through GameController.
        if (GameController.instance != null)
        {
            GameController.instance.spaceship = this;
        }
    }

    void Start()
    {
    }

    void Update()
    {
        if (critterQuartersContainer != null)
        {
            // While the mesh is cut, the quarters follow the split-mapped copy of the ship's
            // unsplit position; otherwise they snap back to their local offset.
            if (splittableMesh.IsCut)
            {
                if (GameController.instance != null && splittableMesh != null)
                {
                    critterQuartersContainer.position = GameController.instance.splitManager.GetSplitPosition(splittableMesh.UnsplitPosition) + quartersOffset;
                }
            }
            else
            {
                critterQuartersContainer.localPosition = quartersOffset;
            }
        }
    }

    /// <summary>
    /// Passing false restores only the ship's sort order; riders keep critterFlyingSortOrder.
    /// </summary>
    public void SetFlying(bool val)
    {
        splittableMesh.meshRenderer.sortingOrder = val ? flyingSortOrder : normalSortOrder;

        if (val)
        {
            foreach (ShippyDude dude in shipDudes)
            {
                dude.spineAnim.GetComponent<MeshRenderer>().sortingOrder = critterFlyingSortOrder;
            }
        }
    }

    [ContextMenu("start takeoff sound")]
    public void OnTakeoffBegin()
    {
        foreach (ShippyDude dude in shipDudes)
        {
            dude.GetPumped();
        }

        // Uses the bypassFade engine variant; ToggleShipAudio still fades it in from zero.
        ToggleShipAudio(true, true);

        AudioLibrary.instance.saucerLiftoff.Play(spineAnim.transform);
    }

    public void OnTakeoffEnd()
    {
        ToggleShipAudio(false);
    }

    /// <summary>
    /// Returns the same offset for every rider; per-rider spread comes from slotPosition.
    /// </summary>
    public Vector3 GetCritterSlot()
    {
        return critterSlotOffset;
    }

    public void AddShippyDude(ShippyDude dude)
    {
        shipDudes.Add(dude);

        // Slots are re-sorted and respread before any rider moves, so every rider heads for its
        // updated slot.
        ReassignCritterSlots();
        AllCrittersToSlots();

        wobbler.GetTapped();
    }

    /// <summary>
    /// Sorts riders by current local x so they keep their left-to-right order, then spreads
    /// slotPosition evenly from -critterSlotWidth to +critterSlotWidth. With width 2 and three
    /// riders the step is 2, giving slots -2, 0 and 2. A single rider sits at 0, and with no riders
    /// the loop does nothing.
    /// </summary>
    public void ReassignCritterSlots()
    {
        shipDudes.Sort(ShipDudeSorter);

        float width;
        float currentWidth = -critterSlotWidth;

        if (shipDudes.Count == 1)
        {
            currentWidth = 0f;
            width        = 0f;
        }
        else
        {
            // The step is 2 * critterSlotWidth / (count - 1), so the first and last riders land
            // exactly on the outer edges.
            width = 1f / (float) (shipDudes.Count - 1) * critterSlotWidth * 2f;
        }

        for (var i = 0; i < shipDudes.Count; i++)
        {
            shipDudes[i].slotPosition = currentWidth;
            currentWidth += width;
        }
    }

    public void AllCrittersToSlots()
    {
        foreach (ShippyDude shippyDude in shipDudes)
        {
            shippyDude.MoveToSlot();
        }
    }

    private int ShipDudeSorter(ShippyDude dudeOne, ShippyDude dudeTwo)
    {
        return dudeOne.transform.localPosition.x.CompareTo(dudeTwo.transform.localPosition.x);
    }

    /// <summary>
    /// Stops any running transition and spark loop first, so only one of each runs at a time.
    /// </summary>
    public void SetEnabled(bool val)
    {
        if (transitionCoroutine != null)
        {
            StopCoroutine(transitionCoroutine);
        }

        if (disableSequence != null)
        {
            StopCoroutine(disableSequence);
        }

        _isEnabled = val;

        // Dudes can't enter while the transition plays. _TransitionSequence turns entry back on once
        // the track ends.
        exitArea.canDudesEnter = false;
        // The mesh is marked dynamic for the transition. _TransitionSequence clears this only if the
        // ship ends up enabled.
        splittableMesh.MarkDynamic(true);

        string currentAnimName     = spineAnim.AnimationName;
        TrackEntry trackEntry      = spineAnim.state.GetCurrent(0);
        // The share of the current track still to play, or 0 with no track. Reversing midway
        // starts the new animation that far in: an unsplit track 30% done gives 0.7, so a 2 s
        // split animation starts at 1.4 s.
        float      remainingTrackFraction = trackEntry != null ? (trackEntry.EndTime - trackEntry.Time) / trackEntry.Animation.Duration : 0f;

        if (!val)
        {
            spineAnim.PlayAnimation(splitAnimName, false, 2f);

            // The carried-over time is applied only when reversing the opposite transition;
            // otherwise the new animation starts from its own beginning.
            if (currentAnimName == unsplitAnimName)
            {
                trackEntry      = spineAnim.state.GetCurrent(0);
                trackEntry.Time = remainingTrackFraction * trackEntry.Animation.Duration;
            }

            wobbler.enabled = false;

            // The one-shot sound plays only when the ship is on screen; the loop below starts
            // either way.
            if (GameController.instance.cameraController.IsPointOnscreen(xform.position))
            {
                spineAnim.SFXTrigger(AudioLibrary.instance.saucerDisable);
            }

            disableAudioLoop = spineAnim.SFXTrigger(AudioLibrary.instance.saucerDisableLoop);

            disableSequence = _DisableSequence();
            StartCoroutine(disableSequence);
        }
        else
        {
            spineAnim.PlayAnimation(unsplitAnimName);

            if (currentAnimName == splitAnimName)
            {
                trackEntry      = spineAnim.state.GetCurrent(0);
                trackEntry.Time = remainingTrackFraction * trackEntry.Animation.Duration;
            }

            wobbler.enabled = true;

            // Riders come back at once, because only a disable transition hides them.
            foreach (ShippyDude dude in shipDudes)
            {
                dude.gameObject.SetActive(true);
            }

            if (GameController.instance.cameraController.IsPointOnscreen(xform.position))
            {
                spineAnim.SFXTrigger(AudioLibrary.instance.saucerEnable);
            }

            if (disableAudioLoop != null)
            {
                disableAudioLoop.Stop();
            }
        }

        // Dudes are hidden during the transition only when the ship is being disabled.
        var hideDudes = !val;
        transitionCoroutine = _TransitionSequence(true, hideDudes);
        StartCoroutine(transitionCoroutine);
    }

    /// <summary>
    /// Loops until SetEnabled stops it. Each pass picks a random point around the unsplit position
    /// and maps it through the split manager, so sparks appear where the cut pieces currently are.
    /// The red circle marks the unsplit point and the yellow one the mapped point.
    /// </summary>
    IEnumerator _DisableSequence()
    {
        while (true)
        {
            Vector3 randomPtOnShip = splittableMesh.UnsplitPosition + new Vector3(sparkRandomX.GetValue(), sparkRandomY.GetValue(), -0.5f);
            DebugUtil.DebugDrawCircle(randomPtOnShip, 1f, Color.red, 0.3f);

            randomPtOnShip = GameController.instance.splitManager.GetSplitPosition(randomPtOnShip);

            DebugUtil.DebugDrawCircle(randomPtOnShip, 1f, Color.yellow, 0.3f);

            Instantiate(sparkPrefab, randomPtOnShip, Quaternion.identity);

            AudioLibrary.sfxPoint(sparkSound, randomPtOnShip);

            yield return new WaitForSeconds(sparkRandomTime.GetValue());
        }
    }

    /// <summary>
    /// Polls the track that was current at start each frame until its time reaches EndTime. The
    /// hasDisabled flag ensures riders are hidden only once.
    /// </summary>
    IEnumerator _TransitionSequence(bool doResplit, bool hideDudes)
    {
        bool hasDisabled = false;

        TrackEntry track = spineAnim.state.GetCurrent(0);

        while (track != null && track.Time < track.EndTime)
        {
            if (hideDudes && !hasDisabled && track.Time > disableHideTime)
            {
                hasDisabled = true;

                foreach (ShippyDude dude in shipDudes)
                {
                    dude.gameObject.SetActive(false);
                }
            }

            yield return null;
        }

        // An enabled ship returns its mesh to non-dynamic. A disabled one keeps the mesh dynamic
        // and loops the split animation.
        if (_isEnabled)
        {
            splittableMesh.MarkDynamic(false);
        }
        else
        {
            spineAnim.PlayAnimation(splitLoopAnimName, true);
        }

        exitArea.canDudesEnter = true;

        // Clearing the handle tells SetEnabled there is nothing left to stop.
        transitionCoroutine = null;
    }

    [NonSerialized]
    public static bool flyOffAnyways;

    public Vector3 flyoffOffset                   = new Vector3(100f, 0f, 0f);
    public SuperSimpleTweenSettings flyoffTween   = new SuperSimpleTweenSettings(2.5f, GoEaseType.SineIn);
    public SuperSimpleTweenSettings flyoffFadeOutTween   = new SuperSimpleTweenSettings(2f, GoEaseType.SineIn);
    public float flyoffDelay = 1f;

    public Transform takeoffPointOne;
    public Transform takeoffPointTwo;
    public float takeoffPitch = 1f;
    public bool skipFlyoutTransition = false;

    /// <summary>
    /// Waits half a second, starts the engine, shake and takeoff animation, disables the camera
    /// controller, then tweens to takeoffPointOne. The sort order switches to flying halfway
    /// through the tween. With skipFlyoutTransition the ship just tweens on to takeoffPointTwo;
    /// otherwise it is handed to FlyOffSequence.
    /// </summary>
    public IEnumerator TakeoffSequence()
    {
        // Reset at the start of each takeoff.
        flyOffAnyways = false;

        wobbler.enabled = false;

        yield return new WaitForSeconds(0.5f);

        OnTakeoffBegin();

        shakeyShip.enabled = true;
        shakeyShip.BeginTween();

        spineAnim.state.SetAnimation(0, "takeoff", false);

        AudioLibrary.sfxPoint(AudioLibrary.instance.shipLegsRetract, xform);

        CameraController camController = GameController.instance.cameraController;
        camController.enabled = false;

        Transform oldCameraTransformParent = camController.xform.parent;

        Vector3 basePos = shakeyShip.followTarget.position;

        xform.TweenPosition(takeoffPointOne.position, firstLiftoffTween.duration, firstLiftoffTween.easeType);

        yield return new WaitForSeconds(firstLiftoffTween.duration * 0.5f);

        SetFlying(true);

        yield return new WaitForSeconds(firstLiftoffTween.duration * 0.5f);

        if (skipFlyoutTransition)
        {
            xform.TweenPosition(takeoffPointTwo.position, secondLiftoffTween.duration, secondLiftoffTween.easeType);
            yield break;
        }

        camController.xform.parent = oldCameraTransformParent;

        // The container starts at shakeyShip's position, so reparenting the ship and its follow
        // target moves neither of them, and the whole group can then slide together.
        var shipContainer = new GameObject("ShipContainer");
        shipContainer.transform.position = shakeyShip.transform.position;

        shakeyShip.transform.parent = shipContainer.transform;
        shakeyShip.followTarget.parent = shipContainer.transform;

        // The coroutine runs on shakeyShip rather than on this component.
        shakeyShip.StartCoroutine(FlyOffSequence(shipContainer));
    }

    /// <summary>
    /// After flyoffDelay, fades the engine and slides the container by flyoffOffset.
    /// killOnSceneLoad is false, so the tween survives a scene load. After the slide it stops the
    /// audio and destroys the container along with the ship inside it.
    /// </summary>
    IEnumerator FlyOffSequence(GameObject shipContainer)
    {
        yield return new WaitForSeconds(flyoffDelay);

        if (audioInstance != null)
        {
            audioInstance.TweenVolume(0f, flyoffFadeOutTween.duration, flyoffFadeOutTween.easeType, false);
        }

        shipContainer.transform.TweenLocalPosition(shipContainer.transform.localPosition + flyoffOffset, flyoffTween.duration, flyoffTween.easeType).killOnSceneLoad = false;
        
        yield return new WaitForSeconds(flyoffTween.duration);

        OnTakeoffEnd();
        Destroy(shipContainer);
    }

    /// <summary>
    /// A placed start position always wins. Otherwise a first attempt starts at HoverPosition, and
    /// a retry keeps the current position. A first attempt freezes the landing animation on frame 0
    /// with TimeScale 0. The explicit Update and LateUpdate apply that pose immediately.
    /// </summary>
    public void LevelLoaded(bool isRetry)
    {
        if (startPosition != null)
        {
            transform.position = startPosition.transform.position;
        }
        else if (!isRetry)
        {
            transform.position = HoverPosition;
        }

        if (!isRetry)
        {
            spineAnim.state.SetAnimation(0, "landing", false, 0f);
            spineAnim.state.Tracks.Items[0].TimeScale = 0f;
            spineAnim.Update();
            spineAnim.LateUpdate();
        }
        else
        {
            spineAnim.state.SetAnimation(0, "idle", true, 0f);
            spineAnim.Update();
            spineAnim.LateUpdate();
        }
    }

    void OnDestroy()
    {
        if (audioInstance != null)
        {
            audioInstance.Stop(0.2f);
        }
    }

    public TatInstance audioInstance;

    /// <summary>
    /// On, an existing instance is reused. A new one starts at zero volume and rises to 1 over 0.7
    /// s; bypassFade only picks which sound plays. Off, the engine stops with the default fade and
    /// the field is cleared, so the next call creates a fresh instance.
    /// </summary>
    public void ToggleShipAudio(bool val, bool bypassFade = false)
    {
        rtpcSpeedModifier.enabled = val;

        if (val)
        {
            if (audioInstance == null)
            {
                if (bypassFade)
                {
                    audioInstance = AudioLibrary.instance.saucerEngineBypassFade.Play(spineAnim.transform);
                }
                else
                {
                    audioInstance = AudioLibrary.instance.saucerEngine.Play(spineAnim.transform);
                }
                
                audioInstance.SetVolumeMultiplier(0f);
                audioInstance.TweenVolume(1f, 0.7f, GoEaseType.Linear, true);
            }

            rtpcSpeedModifier.soundInstance = audioInstance;
        }
        else if (audioInstance != null)
        {
            audioInstance.Stop(Globals.instance.rtpcFadeoutDefault);
            audioInstance = null;
        }
    }

    /// <summary>
    /// Runs only without a placed start position, when LevelLoaded has put the ship at
    /// HoverPosition, so the final approach descends from there. ResplitSequence runs alongside it
    /// until the approach clears doResplit.
    /// </summary>
    public void LevelStartSequence()
    {
        if (startPosition == null)
        {
            exitArea.enabled = false;

            shakeyShip.enabled = true;
            shakeyShip.Scaler  = 1f;

            ToggleShipAudio(true);

            doResplit = true;

            StartCoroutine(ResplitSequence());
            StartCoroutine(_FinalApproachSequence());
        }
    }

    public void LandingSequence()
    {
        // The object is activated before StartCoroutine, since a coroutine cannot start on an
        // inactive object.
        gameObject.SetActive(true);
        StartCoroutine(_LandingSequence());
    }

    /// <summary>
    /// Waits one frame, hides the quarters until the final approach shows them again, tweens to
    /// HoverPosition, then waits for the final approach to finish.
    /// </summary>
    IEnumerator _LandingSequence()
    {
        yield return null;

        ToggleShipAudio(true);
        SetFlying(true);

        spineAnim.state.SetAnimation(0, "landing", false, 0f);
        exitArea.enabled = false;

        if (critterQuartersContainer != null)
        {
            critterQuartersContainer.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogError("critter quarters is null somehow. impossible!");
        }

        gameObject.SetActive(true);

        shakeyShip.enabled = true;
        shakeyShip.Scaler  = 1f;

        doResplit = true;
        StartCoroutine(ResplitSequence());

        xform.TweenPosition(HoverPosition, approachTweenSettings.duration, approachTweenSettings.easeType);

        yield return new WaitForSeconds(approachTweenSettings.duration);

        yield return StartCoroutine(_FinalApproachSequence());
    }

    public SuperSimpleTweenSettings approachTweenSettings;

    public void LandingAnim()
    {
        spineAnim.state.SetAnimation(0, "landing", false);
        AudioLibrary.sfxPoint(AudioLibrary.instance.shipLegsExtend, xform);
    }

    public void LandingBounceAnim()
    {
        spineAnim.state.SetAnimation(0, "landing_bounce", false);
        spineAnim.SFXTrigger(AudioLibrary.instance.saucerLand);
    }

    [Tooltip("How high off the ground the ship will be on final approach.")]
    public Vector3 hoverOffset = new Vector3(0f, -1f,0f);
    public float landingGearDelay = 1f;


    public SuperSimpleTweenSettings landingTweenSettings;

    /// <summary>
    /// The shake fades to zero while the ship tweens to landingPosition. The gear animation plays
    /// at landingGearDelay and the bounce when the tween ends. With a duration of 2 and a delay of
    /// 1, the gear plays at 1 s, the bounce at 2 s, and the ship settles at 2.3 s. A delay longer
    /// than the duration makes the second wait negative.
    /// </summary>
    IEnumerator _FinalApproachSequence()
    {
        shakeyShip.Tween(0f, landingTweenSettings.duration, landingTweenSettings.easeType);
        SetFlying(false);

        xform.TweenPosition(landingPosition, landingTweenSettings.duration, landingTweenSettings.easeType);

        yield return new WaitForSeconds(landingGearDelay);

        LandingAnim();

        yield return new WaitForSeconds(landingTweenSettings.duration - landingGearDelay);

        LandingBounceAnim();

        yield return new WaitForSeconds(0.3f);

        shakeyShip.enabled = false;
        shakeyShip.ResetPosition();

        critterQuartersContainer.gameObject.SetActive(true);

        wobbler.enabled = true;

        ToggleShipAudio(false);

        exitArea.enabled = true;
        exitArea.DynamicResplit();

        // Ends the ResplitSequence loop once the exit area has done its own resplit.
        doResplit = false;

        yield break;
    }

    /// <summary>
    /// Each frame, the exit area gets the ship's position, and the mesh gets that position plus
    /// shipLocalOffset at the mesh's own z. A ship at (5,0,0) with offset (0,1,0) and mesh z 2
    /// gives (5,1,2).
    /// </summary>
    IEnumerator ResplitSequence()
    {
        while (doResplit)
        {
            Vector3 targPos = transform.position;
            exitArea.unsplitPosition = targPos;
            targPos += shipLocalOffset;
            targPos.z = splittableMesh.transform.position.z;
            splittableMesh.UnsplitPosition = targPos;

            yield return null;
        }
    }

    /// <summary>
    /// Shared between the landing coroutines: set before ResplitSequence starts and cleared by
    /// _FinalApproachSequence.
    /// </summary>
    bool doResplit;

    /// <summary>
    /// Landing position plus hoverOffset. With the default offset, a landing at (3,2,0) hovers at
    /// (3,1,0).
    /// </summary>
    public Vector3 HoverPosition => landingPosition + hoverOffset;
}
