/*
 * Drives a draggable handle sprite that rides on one split line: it follows the split's offset,
 * fades with camera movement and mouse distance, and grows on hover. SetData binds it to a
 * SplitData and its owning SplitLineVisuals and calls Init, which hides and shrinks the sprite and
 * then shows it again through SetEnabled. Pressing hands control to the split manager's input
 * through BeginShifting, and releasing calls EndShifting; while pressed, Update keeps moving the
 * sprite from the split data. Alpha and colour alpha run on separate Go tweens, and each is
 * destroyed before a new one starts.
 */
using UnityEngine;
using System;

public class SplitLineHandle : MonoBehaviour
{
    public float targYsmoothSpeed = 0.2f; //dat smooth!
    private float targY;
    private float targYvelo;

    public tk2dBaseSprite sprite;
    public BoxCollider collider;
    public tk2dUIItem uiItem;
    public Shaker shaker;

    /// <summary>
    /// Moved along its parent's local Y by UpdateLinePosition, so the handle sits at the middle of
    /// the visible part of the split line.
    /// </summary>
    public Transform container;

    public Transform centerTransform;

    public bool isPressing;

    /// <summary>
    /// These values feed the sprite's ColorAlpha, which is set apart from the Alpha that
    /// TweenAlpha, Init and the highlight drive.
    /// </summary>
    public float pressedAlpha = 1f;
    public float normalAlpha = 1f;

    public bool isRight;

    public SplitData splitData;

    private SplitLineVisuals parentLine;

    public SimpleTweenSettings initTween;
    public SuperSimpleTweenSettings destroyTween;

    /// <summary>
    /// origScale is the sprite's authored size and the target of the show and hover-out tweens;
    /// offScale is the hidden size.
    /// </summary>
    private Vector3 origScale;
    public Vector3 offScale;

    /// <summary>
    /// Multiplied with the camera controller's Scaler in LateUpdate to give the uniform scale of
    /// the whole handle.
    /// </summary>
    public PerPlatformFloat platformScale = new PerPlatformFloat(1f);

    /// <summary>
    /// Applied to the collider in Awake, and only on desktop.
    /// </summary>
    public Vector3 desktopColliderCenter;
    public Vector3 desktopColliderSize;

    // Use this for initialization
    void Awake()
    {
        // Awake runs before Start, so this reads the sprite's size before Init shrinks it to
        // offScale.
        origScale = sprite.scale;
        if (PlatformDetector.IsDesktop())
        {
            collider.center = desktopColliderCenter;
            collider.size = desktopColliderSize;
        }

        uiItem.isHoverEnabled = true;
        // Registered once here; the two handlers swap hoverTween between the enlarged and the
        // original scale.
        uiItem.OnHoverOver += OnHoverOverHandle;
        uiItem.OnHoverOut += OnHoverOutHandle;
    }

    void Start()
    {
        Init();
    }

    public void Init()
    {
        // Destroying a leftover alpha tween first keeps it from overwriting the reset values
        // below.
        if (alphaTween != null)
        {
            alphaTween.destroy();
            alphaTween = null;
        }

        // Start hidden at offScale with hover blocked; SetEnabled(true, 0) then turns the collider
        // and component back on and starts the scale-in, whose completion sets canHover.
        collider.enabled = false;
        sprite.scale = offScale;
        sprite.Alpha = 0;
        sprite.ColorAlpha = normalAlpha;
        canHover = false;
        isHovering = false;
        SetEnabled(true, 0);

        // UpdateHandlePosition reads parentLine, so SetData must have set it before Init runs.
        UpdateLinePosition();
        UpdateHandlePosition();
    }

    /// <summary>
    /// Invoked only by presses that come from the user, not by scripted presses.
    /// </summary>
    public System.Action OnPress;

    public void SetData(bool isRight, SplitData data, SplitLineVisuals parentLine)
    {
        this.isRight = isRight;
        this.splitData = data;
        this.parentLine = parentLine;

        Init();
    }

    /// <summary>
    /// While true, UpdateHandleDistanceAlpha forces full ColorAlpha.
    /// </summary>
    bool isHovering;
    float currRotY;

    public float rotSmoothSpeed = 0.2f;
    private float rotVelo;

    /// <summary>
    /// Mouse distance range, in the container parent's local X, that is mapped onto nearHandleAlpha
    /// down to farHandleAlpha.
    /// </summary>
    public float handleNearX = 1f;
    public float handleFarX = 10f;

    public float nearHandleAlpha = 0.7f;
    public float farHandleAlpha = 0.2f;

    /// <summary>
    /// Holds the current split's ShiftDistance taken at press time.
    /// </summary>
    float startShiftDist;

    public SplitLineHandle otherHandle;

    /// <summary>
    /// Show/hide this handle
    /// </summary>
    public void SetEnabled(bool val, float duration = 0.5f)
    {
        if (val)
        {
            TweenAlpha(1f, duration, GoEaseType.ExpoOut);

            // hoverTween is shared with the hover handlers, so the old scale tween is destroyed
            // first to keep two from fighting over the scale.
            if (hoverTween != null)
            {
                hoverTween.destroy();
            }

            hoverTween = Go.to(sprite, initTween.duration, new GoTweenConfig()
                .setEaseType(initTween.easeType)
                .vector3Prop("scale", origScale)
                .setDelay(initTween.delay)
                .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                .onComplete(x =>
                {
                    canHover = true;
                }));


            enabled = true;
            collider.enabled = true;
        }
        else
        {
            TweenAlpha(0f, duration, GoEaseType.ExpoOut);

            Go.to(sprite, initTween.duration, new GoTweenConfig()
            .setEaseType(initTween.easeType)
            .vector3Prop("scale", offScale)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));


            enabled = false;
            collider.enabled = false;
        }
    }

    /// <summary>
    /// Fades the handle out while the camera moves and back in when it stops.
    /// </summary>
    public void OnCameraStatusChanged(bool isMoving)
    {

        if (!enabled)
        {
            return;
        }
        float dur = 0.5f;
        float alpha = isMoving ? 0 : 1;
        TweenAlpha(alpha, dur, GoEaseType.ExpoOut);

        if (!isMoving)
        {
            // The line centre depends on the camera position, so it is recomputed only once the
            // camera has settled.
            UpdateLinePosition();
        }
    }

    /// <summary>
    /// Projects the camera position onto the split line, casts from there both ways along the
    /// normal to the viewport edges and takes the midpoint's local Y. Example: hits at y = -6 and y
    /// = 2 give a centre at y = -2.
    /// </summary>
    public void UpdateLinePosition()
    {
        Vector2 normal = splitData.normal;
        Vector2 centerPointOnSplitLine = LineSegment.ClosestPointOnLine(GameController.instance.gameCamera.transform.position, splitData.splitLine.start, splitData.splitLine.end);

        Vector2 p1 = MathUtil.GetViewportIntersectionPoint(centerPointOnSplitLine, -normal, GameController.instance.gameCamera);
        Vector2 p2 = MathUtil.GetViewportIntersectionPoint(centerPointOnSplitLine, normal, GameController.instance.gameCamera);

        Vector2 worldCenterOfScene = (p1 + p2) * 0.5f;
        container.SetLocalY(container.parent.InverseTransformPoint(worldCenterOfScene).y);
    }

    public void UpdateHandlePosition()
    {
        // The offset is relative to parentLine's position; only its Y in container-parent space is
        // applied, so the sprite's local X and Z are kept.
        Vector2 pos = ShiftPoint;
        float yPosWithTangents = container.parent.InverseTransformPoint((Vector2)parentLine.transform.position + pos).y;

        Vector3 localPos = sprite.transform.localPosition;
        localPos.y = yPosWithTangents;
        sprite.transform.localPosition = localPos;
    }

    private void UpdateHandleDistanceAlpha()
    {
        // Setting Z to the negated camera z makes the unprojected point fall on the world z = 0
        // plane when the camera sits at negative z.
        Vector3 mouseWorldPos = GameController.instance.gameCamera.ScreenToWorldPoint(Input.mousePosition.SetZ(-GameController.instance.gameCamera.transform.position.z)); //HACKY

        Vector3 mousePos = container.parent.InverseTransformPoint(mouseWorldPos);

        // Only the horizontal distance from the container parent's origin counts. With the
        // defaults, a distance of 5.5 gives InverseLerp 0.5 and an alpha of 0.45.
        float dist = Mathf.Abs(mousePos.x);

        float targetAlpha = Mathf.Lerp(nearHandleAlpha, farHandleAlpha, Mathf.InverseLerp(handleNearX, handleFarX, dist));

        if (isHovering)
        {
            targetAlpha = 1;
        }
        sprite.ColorAlpha = targetAlpha;
    }

    void Update()
    {
        // Distance fading needs a mouse pointer, so it runs only on desktop.
        if (PlatformDetector.IsDesktop())
        {
            UpdateHandleDistanceAlpha();
        }

        UpdateHighlight();
        // While pressed, the sprite follows the split data every frame.
        if (isPressing)
        {
            UpdateHandlePosition();
        }
    }

    void LateUpdate()
    {
        // Example: a Scaler of 0.8 with platformScale 1.25 gives a uniform scale of 1.
        float scalar = GameController.instance.cameraController.Scaler * platformScale;
        this.transform.localScale = new Vector3(scalar, scalar, scalar);
    }

    Vector2 ShiftPoint
    {
        get
        {
            return splitData.rightOffset;
        }
    }

    public void OnPressHandle()
    {
        OnPressHandle(false);
    }

    Vector2 pressMousePos;

    /// <summary>
    /// Scripted presses skip the input-enabled and allowShift gates and do not fire OnPress, but a
    /// disabled handle still ignores them.
    /// </summary>
    public void OnPressHandle(bool scriptedPress)
    {
        if (!enabled)
        {
            return;
        }

        if (!GameController.instance.inputSystem.inputEnabled && !scriptedPress)
        {
            return;
        }
        if (!GameController.instance.inputSystem.allowShift && !scriptedPress)
        {
            return;
        }

        if (!scriptedPress && OnPress != null)
        {
            OnPress();
        }

        pressMousePos = Input.mousePosition;
        GameController.instance.inputSystem.preventClick = true;

        splitData.IsUsed = true;

        // With slideOtherSide set, the opposite side is reported, so a right handle begins
        // shifting as the left side.
        bool isRightActual = isRight;
        if (Globals.instance.slideOtherSide)
        {
            isRightActual = !isRight;
        }
        GameController.instance.splitManager.input.BeginShifting(isRightActual, scriptedPress);

        isPressing = true;

        TweenColorAlpha(pressedAlpha, 0.5f);

        startShiftDist = GameController.instance.splitManager.CurrentSplit.ShiftDistance;
    }

    public void OnReleaseHandle()
    {
        OnReleaseHandle(false);
    }

    /// <summary>
    /// force bypasses the input-enabled gate and also turns auto-align off during EndShifting,
    /// restoring the cached setting afterwards. The colour alpha returns to normalAlpha even when
    /// no press was active.
    /// </summary>
    public void OnReleaseHandle(bool force)
    {
        if (!GameController.instance.inputSystem.inputEnabled && !force)
        {
            return;
        }

        TweenColorAlpha(normalAlpha, 0.5f);

        if (isPressing)
        {
            isPressing = false;
            var splitManager = GameController.instance.splitManager;
            var enableAutoAlignCache = splitManager.input.enableAutoAlign;
            if (force)
            {
                splitManager.input.enableAutoAlign = false;
            }
            splitManager.input.EndShifting();
            if (force)
            {
                splitManager.input.enableAutoAlign = enableAutoAlignCache;
            }
        }
    }

    GoTween alphaTween;
    GoTween colorAlphaTween;

    public void OnHoverOverHandle()
    {
        if (hoverTween != null)
        {
            hoverTween.destroy();
        }

        // With the default hoverScale of 1.1, the sprite grows to 110% of its authored size.
        hoverTween = sprite.TweenScale(origScale * hoverScale, hoverOverTween.duration, hoverOverTween.easeType);
        isHovering = true;
    }

    public void OnHoverOutHandle()
    {
        if (hoverTween != null)
        {
            hoverTween.destroy();
        }

        hoverTween = sprite.TweenScale(origScale, hoverOutTween.duration, hoverOutTween.easeType);

        isHovering = false;

    }

    public SuperSimpleTweenSettings hoverOverTween;
    public SuperSimpleTweenSettings hoverOutTween;
    AbstractGoTween hoverTween;

    bool handleSide = true;

    public float hoverScale = 1.1f;

    bool canHover;



    /// <summary>
    /// Only fades and blocks clicks; the component stays enabled, so NewSplitCancelled can bring it
    /// back.
    /// </summary>
    public void NewSplitStarted(float duration, GoEaseType easeType)
    {
        TweenAlpha(0, duration, easeType);

        collider.enabled = false; //disable clicking
    }

    public void NewSplitCancelled(float duration, GoEaseType easeType)
    {
        TweenAlpha(1, duration, easeType);

        collider.enabled = true;
    }

    public void AnimateDestroy(float duration)
    {
        collider.enabled = false;

        // Timing comes from destroyTween's settings.
        sprite.TweenScale(0, destroyTween.duration, destroyTween.easeType);

        TweenAlpha(0, destroyTween.duration, destroyTween.easeType);
    }



    /// <summary>
    /// Only one alpha tween runs at a time. It uses unscaled time, so fades still play when the
    /// game's time scale is zero.
    /// </summary>
    private void TweenAlpha(float targetVal, float duration, GoEaseType easeType = GoEaseType.ExpoOut)
    {
        if (alphaTween != null)
        {
            alphaTween.destroy();
        }

        alphaTween = sprite.TweenAlpha(targetVal, duration, easeType, updateType: GoUpdateType.TimeScaleIndependentUpdate);
    }

    private void TweenColorAlpha(float targetVal, float duration, GoEaseType easeType = GoEaseType.ExpoOut)
    {
        if (colorAlphaTween != null)
        {
            colorAlphaTween.destroy();
        }

        // Unlike TweenAlpha, this uses Go's default update type.
        colorAlphaTween = sprite.TweenColorAlpha(targetVal, duration, easeType);
    }

    public float highlightTime;
    public SineWaveSettings highlightSineWave;
    private float highlightStartTime;

    /// <summary>
    /// UpdateHighlight then drives sprite.Alpha from the sine wave until the countdown runs out,
    /// overriding any alpha tween meanwhile.
    /// </summary>
    public void Highlight(float duration = 3f)
    {
        highlightTime = duration;
        highlightStartTime = Time.time;
    }

    public void UpdateHighlight()
    {
        if (highlightTime > 0)
        {
            // The countdown uses scaled deltaTime, while the wave is sampled against Time.time
            // from the start.
            highlightTime -= Time.deltaTime;
            float val = highlightSineWave.GetValue(Time.time - highlightStartTime);
            sprite.Alpha = val;
        }
    }

    public void PoolReset()
    {
        highlightTime = 0;
        // Kills every Go tween on the sprite, including hover and scale tweens, so a reused handle
        // starts with no animation running.
        Go.killAllTweensWithTarget(sprite);
        colorAlphaTween = null;
        alphaTween = null;
        sprite.Alpha = 1;
    }
}
