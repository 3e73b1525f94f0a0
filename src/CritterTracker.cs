/*
 * Moves and zooms the main camera so that tracked game objects stay inside a configurable safe
 * zone of the screen. Each frame Update rebuilds the target list from the object registry or the
 * debug override, and UpdateTargetArea reduces that list to a bounding rect. Update then derives a
 * position offset and a field-of-view change from where that rect sits against safe rects cut out
 * of the camera's screen rect. A shared 0-to-1 scaler, driven by a lockout timer and by player
 * input, multiplies every movement, so the tracker yields to the player and eases back in
 * afterwards. Boundary objects register one per side and clamp the result.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CritterTracker : MonoBehaviour {
    /// <summary>
    /// Fetched in Start, so it is null before then; OnDrawGizmosSelected checks for that.
    /// </summary>
    CameraController cameraController;

    public CritterTrackerSettings settings;

    /// <summary>
    /// Start copies this into lockout. A nonzero value also starts scaler at 0, so the camera stays
    /// still until the countdown ends.
    /// </summary>
    [Tooltip("Delay the start of the critter tracker by this many seconds, after the intro/tutorial finishes.")]
    public float initialLockout;

    /// <summary>
    /// When set, each laser turret adds one target: its beam endpoint while the beam is active,
    /// otherwise the turret's own position.
    /// </summary>
    public bool trackLaserEndpoints;

    /// <summary>
    /// Only flagged axes have their position moved. With both false, the zoom test measures each
    /// edge's overshoot instead of comparing sizes.
    /// </summary>
    public bool trackX;
    public bool trackY;

    /// <summary>
    /// Auto-centering on an axis also needs zoomToFit, and a target rect narrower or shorter than
    /// the safe rect on that axis.
    /// </summary>
    public bool autoCenterX;
    public bool autoCenterY;

    [Tooltip("Camera will prefer returning to the origin X coord if it's been pushed away from it.")]
    public bool preferOriginX;

    [Tooltip("Camera will prefer returning to the origin Y coord if it's been pushed away from it.")]
    public bool preferOriginY;

    /// <summary>
    /// Replaces the scene camera start as CamStartPos, which feeds originPos and the offset grab.
    /// </summary>
    public Transform customOrigin;

    [Tooltip("Camera will automatically grab the offset AFTER the initial lockout finishes.")]
    public bool grabOffsetAfterLockout;
    /// <summary>
    /// When set, CalculateOffset measures from this transform's position instead of from the target
    /// center.
    /// </summary>
    public Transform customOffsetStartPosition;

    /// <summary>
    /// World-unit amounts added to one side of the target rect. Negative values extend the low edge
    /// and positive values extend the high edge, so the rect center moves by half the value.
    /// </summary>
    public float cameraOffsetX;
    public float cameraOffsetY;

    /// <summary>
    /// A nonzero percentage replaces cameraOffsetX in CalculateOffset with that fraction of half
    /// the screen width.
    /// </summary>
    [Range(-1.0f, 1.0f)]
    public float cameraOffsetPercentageX;

    [Range(-1.0f, 1.0f)]
    public float cameraOffsetPercentageY;

	[Header("Tracking")]
    public bool trackFriendlyCritters = true;
    public bool trackEnemyCritters = true;

    /// <summary>
    /// Eases the camera position toward its new target on each tracked axis.
    /// </summary>
    public SmoothDampSettings smoothX = new SmoothDampSettings(0.5f);
    public SmoothDampSettings smoothY = new SmoothDampSettings(0.5f);

	[Header("Offset")]
    public bool grabOffsetXOnStart = true;
    public bool grabOffsetYOnStart = true;

	[Header("Safe Zone")]
    public bool hasSafeZoneX;
    public bool hasSafeZoneY;

    /// <summary>
    /// Fractions of the screen width measured from its left edge; GetSafeZoneRect keeps only the
    /// span between start and end.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float safeZoneXStart = 0.1f;

    [Range(0.0f, 1.0f)]
    public float safeZoneXEnd = 0.9f;

    [Range(0.0f, 1.0f)]
    public float safeZoneYStart = 0.1f;

    [Range(0.0f, 1.0f)]
    public float safeZoneYEnd = 0.9f;

	[Header("Zoom")]
    [Tooltip("Tracker will prefer zooming to fit everything on the screen instead.")]
    public bool zoomToFit;
    /// <summary>
    /// zoomInSpeed applies when the target rect fits inside the zoom safe rect; zoomOutSpeed
    /// applies when it overshoots.
    /// </summary>
    public float zoomInSpeed = 10.0f;
    public float zoomOutSpeed = 1.0f;

	[Header("Zoom Safe Zone")]
    [Range(0.0f, 1.0f)]
    public float zoomSafeZoneXStart = 0.5f;

    [Range(0.0f, 1.0f)]
    public float zoomSafeZoneXEnd = 0.5f;

    [Range(0.0f, 1.0f)]
    public float zoomSafeZoneYStart = 0.5f;

    [Range(0.0f, 1.0f)]
    public float zoomSafeZoneYEnd = 0.5f;

    /// <summary>
    /// Rebuilt from scratch by UpdateTargets on every call.
    /// </summary>
    List<Vector3> targets = new List<Vector3>();
    /// <summary>
    /// When the target rect exceeds the maximum size in settings, these choose which edge stays
    /// fixed while the opposite edge is pulled in.
    /// </summary>
    public bool lockTargetRectLeft = true;
    public bool lockTargetRectBottom = true;

    /// <summary>
    /// Seconds left before the tracker may move the camera again. It counts down in Update and
    /// player input raises it.
    /// </summary>
    [Header("Misc")]
    private float lockout;

    /// <summary>
    /// One boundary per side, filled by RegisterBoundary; a null side leaves that direction
    /// unclamped.
    /// </summary>
    CritterTrackerBounds leftBounds;
    CritterTrackerBounds rightBounds;
    CritterTrackerBounds topBounds;
    CritterTrackerBounds bottomBounds;

    /// <summary>
    /// The camera start position captured in Start; the preferOrigin options pull the camera back
    /// toward it.
    /// </summary>
    [System.NonSerialized]
    public Vector3 originPos;

    /// <summary>
    /// Set by CritterTrackerDebug. When its useTargets is on, its transforms replace all tracked
    /// targets.
    /// </summary>
    [System.NonSerialized]
    public CritterTrackerDebug debug;

    private Vector2 _targetCenter;
    private Rect _targetRect;
    private Rect _unclampedTargetRect;
    /// <summary>
    /// Multiplier from 0 (frozen) to 1 (full tracking) applied to position offsets, zoom changes
    /// and bounds corrections.
    /// </summary>
    float scaler = 1f;
    /// <summary>
    /// Rate per second at which scaler climbs back to 1. Which settings value applies depends on
    /// the last kind of interruption.
    /// </summary>
    private float _scalerResumeSpeed;

    /// <summary>
    /// Smoothed 0-to-1 weights that ease auto-centering in and out instead of switching it on and
    /// off at once.
    /// </summary>
    float centerXSpeedScaler;
    float centerYSpeedScaler;
    public SmoothDampSettings centerXSpeedSmoothing;
    public SmoothDampSettings centerYSpeedSmoothing;

    /// <summary>
    /// Registering in Awake lets CritterTrackerBounds and CritterTrackerDebug find the tracker in
    /// their Start.
    /// </summary>
    void Awake() {
        GameController.instance.critterTracker = this;
    }

    void Start() {
        _scalerResumeSpeed = settings.scalerDefaultResumeSpeed;
        cameraController = GameController.instance.cameraController;
        // Targets are gathered first so that CalculateOffset has a target center to measure
        // against.
        UpdateTargets();
        originPos = CamStartPos;
        lockout = initialLockout;
        scaler = lockout > 0 ? 0 : 1;
        // With a lockout and grabOffsetAfterLockout, the offset is measured only when the
        // countdown reaches zero, from the targets' positions at that moment.
        if (!grabOffsetAfterLockout || lockout == 0) {
            CalculateOffset();
        }
        else {
            StartCoroutine(PostLockoutGrabOffset());
        }
    }

    /// <summary>
    /// Polls once per frame. Since lockout only decreases in Update, this also waits through the
    /// intro and the tutorial.
    /// </summary>
    IEnumerator PostLockoutGrabOffset() {
        while (lockout > 0) {
            yield return null;
        }
        CalculateOffset();
    }

    public Vector3 CamStartPos {
        get {
            if (customOrigin != null) {
                return customOrigin.position;
            }
            else {
                return GameController.instance.camStart.transform.position;
            }
        }
    }
    
    /// <summary>
    /// One slot per side; registering a second bound of the same type replaces the first.
    /// </summary>
    public void RegisterBoundary(CritterTrackerBounds bounds) {
        if (bounds.type == CritterTrackerBounds.Type.Left) {
            leftBounds = bounds;
        }
        if (bounds.type == CritterTrackerBounds.Type.Right) {
            rightBounds = bounds;
        }
        if (bounds.type == CritterTrackerBounds.Type.Top) {
            topBounds = bounds;
        }
        if (bounds.type == CritterTrackerBounds.Type.Bottom) {
            bottomBounds = bounds;
        }
        
    }

    /// <summary>
    /// Registers every active CritterTrackerBounds in the scene; when several share a type, the
    /// last one found wins.
    /// </summary>
    void FindBoundaries() {
        CritterTrackerBounds[] allBounds = FindObjectsOfType<CritterTrackerBounds>();
        for (int i = 0; i < allBounds.Length; i++) {
            RegisterBoundary(allBounds[i]);
        }
    }

    /// <summary>
    /// An active debug component with useTargets set takes over completely and adds only its active
    /// transforms.
    /// </summary>
    void UpdateTargets() {
        targets.Clear();
        
        if (debug != null && debug.useTargets) {
            foreach(Transform t in debug.targets) {
                if (!t.gameObject.activeInHierarchy) continue;
                targets.Add(t.position);
            }
            return;
        }

        if (trackFriendlyCritters) {
            for (int i = 0; i < ObjectRegistry.friendlyCritters.Count; i++) {
                WalkyDude w = ObjectRegistry.friendlyCritters[i];
                // Inactive or disabled critters are skipped, and enemies are also skipped once
                // dead.
                if (!w._gameObject.activeInHierarchy) continue;
                if (!w.enabled) continue;
                targets.Add(w.xform.position);
            }
        }
        if (trackEnemyCritters) {
            for (int i = 0; i < ObjectRegistry.enemyCritters.Count; i++) {
                WalkyDude w = ObjectRegistry.enemyCritters[i];
                if (w.isDead) continue;
                if (!w._gameObject.activeInHierarchy) continue;
                if (!w.enabled) continue;
                targets.Add(w.xform.position);
            }
        }
        if (trackLaserEndpoints) {
            for (int i = 0; i < ObjectRegistry.lasers.Count; i++) {
                BeamTurret laser = ObjectRegistry.lasers[i];
                if (laser.beamActive) {
                    targets.Add(laser.endpoint);
                }
                else {
                    targets.Add(laser.xform.position);
                }
            }
        }
    }

    /// <summary>
    /// Grabs offsets that put the target rect's center on the camera start position. The difference
    /// is doubled because UpdateTargetArea adds the offset to one edge only, which moves the center
    /// by half. Example: targets span x 2 to 6 (center 4), start x is 10 and the offset is 0; the
    /// offset becomes 12, the rect grows to 2..18, and its center is 10.
    /// </summary>
    void CalculateOffset() {
        Vector3 pos = CamStartPos;
        Rect rect = cameraController.ScreenRect;

        // The rect is built with the offsets already set, and the grabbed amount is added to them.
        UpdateTargetArea();
        Vector3 targetPos = _targetCenter;

        if (customOffsetStartPosition != null) {
            targetPos = customOffsetStartPosition.position;
        }

        if (grabOffsetXOnStart) {
            cameraOffsetX += (pos.x - targetPos.x) * 2;
        }
        if (grabOffsetYOnStart) {
            cameraOffsetY += (pos.y - targetPos.y) * 2;
        }

        // The percentage form overrides any grabbed or inspector offset on that axis.
        if (cameraOffsetPercentageX != 0) {
            cameraOffsetX = cameraOffsetPercentageX * rect.width * 0.5f;
        }
        if (cameraOffsetPercentageY != 0) {
            cameraOffsetY = cameraOffsetPercentageY * rect.height * 0.5f;
        }
    }

    public Vector2 TargetCenter {
        get {
            return _targetCenter;
        }
    }

    public Rect TargetRect {
        get {
            return _targetRect;            
        }
    }

    public Rect UnclampedTargetRect {
        get {
            return _unclampedTargetRect;
        }
    }

    /// <summary>
    /// Builds the axis-aligned box around all targets, stretches it by the camera offset, then caps
    /// its size. With no targets it returns early, keeping the previous rect and center.
    /// </summary>
    void UpdateTargetArea() {
        if (targets.Count == 0) return; // super edge cases

        Vector3 firstTarget = targets[0];
        Vector2 bottomLeft = firstTarget;
        Vector2 topRight = firstTarget;
        for (int i = 1; i < targets.Count; i++) {
            Vector3 target = targets[i];
            
            bottomLeft.x = Mathf.Min(bottomLeft.x, target.x);
            bottomLeft.y = Mathf.Min(bottomLeft.y, target.y);
            topRight.x = Mathf.Max(topRight.x, target.x);
            topRight.y = Mathf.Max(topRight.y, target.y);
        }

        // Example: cameraOffsetX of -4 moves the left edge 4 units further left; +4 moves the
        // right edge 4 units right.
        if (cameraOffsetX < 0) {
            bottomLeft.x += cameraOffsetX;
        }
        else {
            topRight.x += cameraOffsetX;
        }

        if (cameraOffsetY < 0) {
            bottomLeft.y += cameraOffsetY;
        }
        else {
            topRight.y += cameraOffsetY;
        }

        // Example: height 50 with maxTargetHeight 30 and lockTargetRectBottom set lowers the top
        // edge by 20 and leaves the bottom in place.
        float height = topRight.y - bottomLeft.y;
        if (height > settings.maxTargetHeight) {
            if (lockTargetRectBottom) {
                topRight.y -= (height - settings.maxTargetHeight);
            }
            else {
                bottomLeft.y += (height - settings.maxTargetHeight);
            }
        }

        float width = topRight.x - bottomLeft.x;
        if (width > settings.maxTargetWidth) {
            if (lockTargetRectLeft) {
                topRight.x -= (topRight.x - bottomLeft.x - settings.maxTargetWidth);
            }
            else {
                bottomLeft.x += (topRight.x - bottomLeft.x - settings.maxTargetWidth);
            }
        }

        _unclampedTargetRect = Rect.MinMaxRect(bottomLeft.x, bottomLeft.y, topRight.x, topRight.y);

        _targetRect = Rect.MinMaxRect(bottomLeft.x, bottomLeft.y, topRight.x, topRight.y);
        _targetCenter = (bottomLeft + topRight) * 0.5f;
    }

    void Update() {

        UpdateTargets();
        if (targets.Count == 0) return;
        
        // Don't interfere with certain things.
        if (GameController.instance.introSequenceRunning) return;
        if (GameController.instance.tutorialRunning) return;
        if (GameController.instance.disableCritterTracker) return;

        // Lockout timer.
        if (lockout > 0) {
            // The countdown sits after the early returns, so lockout does not expire during the
            // intro or tutorial, or while the tracker is disabled. It is clamped so it never goes
            // negative.
            lockout -= Time.deltaTime;
            if (lockout < 0) {
                lockout = 0;
            }
        }

        // The majority of the following logic handles what happens if the user is giving us interference.
        // By "interference", we mean: the user tapping anything (beacon, button, etc...)
        // Usually this results in halting scrolling or resetting lockout timers.
        // We shouldn't fight the user.

        if (IsShifting()) {
            // Shifting takes precedence over panning, and panning over other input. Each freezes
            // scaler and raises lockout to at least its own time, never shortening a longer
            // remaining lockout.
            scaler = 0;
            lockout = Mathf.Max(lockout, settings.inputLockoutTime);
            _scalerResumeSpeed = settings.scalerShiftResumeSpeed;
        }
        else if (IsPanning()) {
            scaler = 0;
            lockout = Mathf.Max(lockout, settings.panInputLockoutTime);
            _scalerResumeSpeed = settings.scalerPanResumeSpeed;
        }
        else if (IsInputHappening() || lockout > 0) {
            scaler = 0;
            if (IsInputHappening()) {
                lockout = Mathf.Max(lockout, settings.inputLockoutTime);
                _scalerResumeSpeed = settings.scalerDefaultResumeSpeed;
            }
        }
        else {
            if (lockout <= 0) {
                // Example: with a resume speed of 1, scaler goes from 0 back to 1 over one second
                // after lockout ends.
                scaler = Mathf.MoveTowards(scaler, 1, Time.deltaTime * _scalerResumeSpeed);
            }
        }

        // Actual positioning logic.

        Vector3 pos = cameraController.xform.position;
        // World-space shift the camera should make this frame, before scaler and smoothing are
        // applied.
        Vector2 offset = Vector2.zero;

        UpdateTargetArea();
        Rect screenRect = cameraController.ScreenRect;
        Rect safeRect = GetSafeZoneRect(screenRect);
        Rect targetRect = _targetRect;
        // Keeps the pre-move camera position, because pos is overwritten further down.
        Vector3 originalCamPos = cameraController.xform.position;
        Vector2 targetCenter = _targetCenter;

        // The aim point is kept inside the registered boundaries, so auto-centering never pulls
        // toward a spot beyond them.
        targetCenter = ConstrainPoint(targetCenter, screenRect);

        // The weight is always smoothed toward 1 or 0, so centering fades out gradually when its
        // conditions stop holding.
        if (autoCenterX && targetRect.width < safeRect.width && zoomToFit) {
            centerXSpeedScaler = centerXSpeedSmoothing.GetValue(centerXSpeedScaler, 1);
            offset.x += (targetCenter.x - originalCamPos.x) * centerXSpeedScaler;
        }
        else {
            centerXSpeedScaler = centerXSpeedSmoothing.GetValue(centerXSpeedScaler, 0);
        }
        
        if (autoCenterY && targetRect.height < safeRect.height && zoomToFit) {
            centerYSpeedScaler = centerYSpeedSmoothing.GetValue(centerYSpeedScaler, 1);
            offset.y += (targetCenter.y - originalCamPos.y) * centerYSpeedScaler;
        }
        else {
            centerYSpeedScaler = centerYSpeedSmoothing.GetValue(centerYSpeedScaler, 0);
        }
        
        
        // Example: safeRect.x of 2 and targetRect.x of 0 give offset.x of -2. That shifts the
        // camera, and its safe rect, left until the target's left edge is back inside.
        if (targetRect.x < safeRect.x) {
            offset.x -= safeRect.x - targetRect.x;
        }
        if (targetRect.xMax > safeRect.xMax) {
            offset.x += targetRect.xMax - safeRect.xMax;
        }
        
        if (targetRect.y < safeRect.y) {
            offset.y -= safeRect.y - targetRect.y;
        }
        if (targetRect.yMax > safeRect.yMax) {
            offset.y += targetRect.yMax - safeRect.yMax;
        }

        // When the targets fit, the camera drifts toward the origin by no more than the gap
        // between the target edge and the safe edge. Example: deltaX -5 and a gap of -3 move it by
        // -3, so the targets stay inside.
        if (preferOriginX && targetRect.width < safeRect.width) {
            float deltaX = originPos.x - originalCamPos.x;
            if (deltaX < 0 && targetRect.xMax < safeRect.xMax) {
                offset.x += Mathf.Max(deltaX, targetRect.xMax - safeRect.xMax);
            }
            else if (deltaX > 0 && targetRect.x > safeRect.x) {
                offset.x += Mathf.Min(deltaX, targetRect.x - safeRect.x);
            }
        }
        if (preferOriginY && targetRect.height < safeRect.height) {
            float deltaY = originPos.y - originalCamPos.y;
            
            if (deltaY < 0 && targetRect.yMax < safeRect.yMax) {
                offset.y += Mathf.Max(deltaY, targetRect.yMax - safeRect.yMax);
            }
            else if (deltaY > 0 && targetRect.y > safeRect.y) {
                offset.y += Mathf.Min(deltaY, targetRect.y - safeRect.y);
            }
        }

        // val, set just below, is a signed overshoot in world units: positive when the target rect
        // exceeds the zoom safe rect, negative when it fits. Its -10 floor caps how fast zooming
        // in can go.
        if (zoomToFit) {

            // Find out the largest amount to determine how far we want to zoom.

            float val = -10;
            Rect zoomSafeRect = GetZoomSafeRect(screenRect);

            // zoom in and out if you overshoot your boundaries one way or another


            // ok so: if we're measuring for x and y, we want to find out of the target width / height
            // is outside of a combined rect between the width and the height
            // if trackX and trackY are false, we'll go back to checking the four borders automatically

            if (trackX || trackY) {
                
                val = Mathf.Max(val, _unclampedTargetRect.width - zoomSafeRect.width);
                val = Mathf.Max(val, _unclampedTargetRect.height - zoomSafeRect.height);
            }
            else {
                val = Mathf.Max(val, _unclampedTargetRect.xMax - zoomSafeRect.xMax);
                val = Mathf.Max(val, zoomSafeRect.x - _unclampedTargetRect.x);
                val = Mathf.Max(val, _unclampedTargetRect.yMax - zoomSafeRect.yMax);
                val = Mathf.Max(val, zoomSafeRect.y - _unclampedTargetRect.y);
                
            }

            // A positive val widens the field of view and a negative val narrows it. The change is
            // scaled by scaler, so zoom also freezes during lockout, and the result is clamped to
            // the camera's range.
            float zoomSpeed = val > 0 ? zoomOutSpeed : zoomInSpeed;
            
            // Execute the following FoV changes
            float camTargetFoV = cameraController.targetFoV + (zoomSpeed * Time.deltaTime * val) * scaler;
            camTargetFoV = Mathf.Clamp(camTargetFoV, cameraController.minFoV, cameraController.maxFoV);

            cameraController.TargetFoV = camTargetFoV;
        }


        // Only tracked axes move. The offset is scaled by scaler and then eased through that
        // axis's SmoothDampSettings.
        if (trackX) {
            pos.x = smoothX.GetValue(pos.x, pos.x + offset.x * scaler);
        }
        if (trackY) {
            pos.y = smoothY.GetValue(pos.y, pos.y + offset.y * scaler);
        }

        // Clamps by this tracker's bounds, then by the camera controller's own; the difference is
        // the overshoot. Scaling it by scaler enforces bounds only partly while tracking eases in.
        // Example: 2 units past the right bound with scaler 0.5 pulls back 1 unit this frame.
        Vector3 intermediatePos = pos;
        intermediatePos = ConstrainPoint(intermediatePos, screenRect);
        intermediatePos = cameraController.ConstrainPoint(intermediatePos, screenRect);
        Vector2 constraintOffset = (Vector2)(pos - intermediatePos);

        constraintOffset *= scaler;
        
        // If the above repositioning exceeds our bounds, then pull back in.
        pos -= (Vector3)constraintOffset;

        cameraController.xform.position = pos;
    }

    /// <summary>
    /// Example: width 20, start 0.1 and end 0.9 give x + 2 and width 20 - 2 - 2 = 16. An axis
    /// without a safe zone keeps the full screen span.
    /// </summary>
    public Rect GetSafeZoneRect(Rect screenRect) {
        Rect safeRect = screenRect;

        if (hasSafeZoneX) {
            safeRect.x += safeZoneXStart * screenRect.width;
            safeRect.width -= safeZoneXStart * screenRect.width;
            safeRect.width -= (1 - safeZoneXEnd) * screenRect.width;
        }
        if (hasSafeZoneY) {
            safeRect.y += safeZoneYStart * screenRect.height;
            safeRect.height -= safeZoneYStart * screenRect.height;
            safeRect.height -= (1 - safeZoneYEnd) * screenRect.height;
        }
        return safeRect;
    }

    /// <summary>
    /// Same computation as GetSafeZoneRect, but applied on both axes unconditionally.
    /// </summary>
    public Rect GetZoomSafeRect(Rect screenRect) {
        Rect safeRect = screenRect;

        safeRect.x += zoomSafeZoneXStart * screenRect.width;
        safeRect.width -= zoomSafeZoneXStart * screenRect.width;
        safeRect.width -= (1 - zoomSafeZoneXEnd) * screenRect.width;

        safeRect.y += zoomSafeZoneYStart * screenRect.height;
        safeRect.height -= zoomSafeZoneYStart * screenRect.height;
        safeRect.height -= (1 - zoomSafeZoneYEnd) * screenRect.height;

        return safeRect;
    }

    /// <summary>
    /// Clamps each axis independently to whichever sides are registered. Vector2 callers pass z as
    /// 0 through the implicit conversion.
    /// </summary>
    Vector3 ConstrainPoint(Vector3 point, Rect screenRect) {
        if (leftBounds != null) {
            point.x = Mathf.Max(point.x, leftBounds.worldPos.x);
        }
        if (rightBounds != null) {
            point.x = Mathf.Min(point.x, rightBounds.worldPos.x);
        }
        if (topBounds != null) {
            point.y = Mathf.Min(point.y, topBounds.worldPos.y);
        }
        if (bottomBounds != null) {
            point.y = Mathf.Max(point.y, bottomBounds.worldPos.y);
        }
        return point;
    }

    public bool IsShifting() {
        return GameController.instance.splitManager.input.IsShifting;
    }

    public bool IsPanning() {
        return cameraController.IsMovingAround;
    }

    public bool IsSplitting() {
        return GameController.instance.inputSystem.IsSplitting;
    }

    /// <summary>
    /// Counts shifting, splitting, active panning and recent zooming as interference. It reads
    /// cameraController.isPanning, which is separate from the IsMovingAround check used by
    /// IsPanning.
    /// </summary>
    public bool IsInputHappening() {
        if (IsShifting()) {
            return true;
        }
        if (IsSplitting()) {
            return true;
        }
        if (cameraController.isPanning) {
            return true;
        }
        if (cameraController.HasZoomedRecently) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Lets tracking resume at once; scaler still ramps up at the current resume speed.
    /// </summary>
    public void ResetLockout() {
        lockout = 0;
    }

    /// <summary>
    /// Sets the shared flag that makes Update return early, and shows the camera button.
    /// </summary>
    public void Disable() {
        GameController.instance.disableCritterTracker = true;
        GameController.instance.cameraButton.Show();
    }

    /// <summary>
    /// Draws only the two vertical edges of the horizontal safe zone. Because cameraController is
    /// null until Start, nothing is drawn outside play.
    /// </summary>
    void OnDrawGizmosSelected() {
        if (cameraController == null) return;
        Rect screenRect = cameraController.ScreenRect;
        float zPos = -cameraController.transform.position.z;

        Gizmos.color = Color.cyan;

        if (hasSafeZoneX) {
            float x1 = screenRect.min.x + (screenRect.width * safeZoneXStart);
            float x2 = screenRect.min.x + (screenRect.width * safeZoneXEnd);
            Gizmos.DrawLine(new Vector3(x1, screenRect.yMin, zPos), new Vector3(x1, screenRect.yMax, zPos));
            Gizmos.DrawLine(new Vector3(x2, screenRect.yMin, zPos), new Vector3(x2, screenRect.yMax, zPos));
        }
    }
}
