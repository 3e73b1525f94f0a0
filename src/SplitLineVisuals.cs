/*
 * Draws a split's torn edge as two TornEdgeGeometry2 meshes, one for the geometry and one for the
 * shading, and owns the split's right handle. OnCreate binds a SplitData, sets sorting by the
 * split's stack index, passes the data to the handle and plays a mask tween that reveals the tear.
 * Each LateUpdate, UpdateTearLines turns the split's shift values into UV offsets, moves the
 * geometry by the change in the average tangent shift, sets its width and places the shading
 * against it. ShowEnabled(false) tweens into a locked look through WidthOffset and shading alpha,
 * which CancelLockTweens and PoolReset undo or clear.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class SplitLineVisuals : MonoBehaviour
{
    public tk2dSprite sprite;
    public SplitLineHandle rightHandle;
    public SuperSimpleTweenSettings tweenOutSettings;
    public SuperSimpleTweenSettings tweenInSettings;

    public SuperSimpleTweenSettings tearIntroTween;
    public SuperSimpleTweenSettings tearOutroTween;

    SplitData data;
    Vector3 originalSpriteScale;
    public TornEdgeGeometry2 tornEdgeGeometry;
    public TornEdgeGeometry2 tornEdgeShading;
    /// <summary>
    /// Mask range for the intro. Flipped splits tween MaskEndY from 0.375 to 0.625; others tween
    /// MaskStartY from 0.625 to 0.375. Completion snaps both masks to the full 0 to 1.
    /// </summary>
    public float animationStartVal = 0.375f;
    public float animationEndVal = 0.625f;

    /// <summary>
    /// Built on first use and then reused for every later mask tween of that kind.
    /// </summary>
    GoTweenConfig maskEndConfig;
    GoTweenConfig maskStartConfig;

    /// <summary>
    /// Captured in Awake: the authored edge width, which UpdateTearLines adds to the tangent width,
    /// and the shading's authored local X.
    /// </summary>
    float baseEdgeWidth;
    float baseShadingOffset;

    public bool updateTearLines = true;

    bool oversliding = false;
    float overslideEffect;

    public RandomSettings overslideRandomJitter;

    public AnimationCurve scalingDistanceCurve;

    float widthOffset;
    public bool updateTearLinesDimensions = true;

    public SuperSimpleTweenSettings lockTween;

    void Awake()
    {
        baseEdgeWidth = tornEdgeGeometry.dimensions.x;
        baseShadingOffset = tornEdgeShading.transform.localPosition.x;
    }

    /// <summary>
    /// Previous tangent shift in geometry local space; only the difference from it is applied, so
    /// moves made by other code are kept. Cleared in PoolReset.
    /// </summary>
    Vector3 lastTangentPos = Vector3.zero;

    #region Events
    public void OnCreate(SplitData data, bool wasFlipped)
    {
        this.data = data;

        // Two sorting slots per split draw later splits above earlier ones; at index 3, each mesh
        // sorts at its base plus 6.
        int index = GameController.instance.splitManager.splitter.splitStack.IndexOf(data);
        tornEdgeGeometry.meshRenderer.sortingOrder = tornEdgeGeometry.baseSortOrder + index * 2;
        tornEdgeShading.meshRenderer.sortingOrder = tornEdgeShading.baseSortOrder + index * 2;

        // With true, ShowEnabled only records the flag and starts no tween.
        ShowEnabled(true, 0);
        rightHandle.SetData(true, data, this);

        tornEdgeGeometry.gameObject.SetActive(true);
        tornEdgeShading.gameObject.SetActive(true);

        float from, to;
        from = animationStartVal;
        to = animationEndVal;
        if (wasFlipped)
        {
            MaskEndTween(tornEdgeGeometry, from, to, tearIntroTween);
            MaskEndTween(tornEdgeShading, from, to, tearIntroTween);
        }
        else
        {
            MaskStartTween(tornEdgeGeometry, to, from, tearIntroTween);
            MaskStartTween(tornEdgeShading, to, from, tearIntroTween);
        }


    }

    private void MaskEndTween(TornEdgeGeometry2 geom, float fromVal, float targetVal, SuperSimpleTweenSettings tween)
    {
        // The start value is applied and the mesh rebuilt before the tween starts, so the first
        // frame already shows the masked edge.
        geom.MaskEndY = fromVal;
        geom.Regenerate();

        if (maskEndConfig == null)
        {
            // Each tween step calls OnMaskTweenUpdate to rebuild both meshes, and completion calls
            // OnMaskTweenEnd.
            maskEndConfig = tween.Config.floatProp("MaskEndY", targetVal).onUpdate(OnMaskTweenUpdate).onComplete(OnMaskTweenEnd);
        }
        Go.to(geom, tween.duration, maskEndConfig);
    }

    /// <summary>
    /// Whichever mask tween finishes resets both meshes to the full 0 to 1 mask and kills the
    /// tweens still running on either.
    /// </summary>
    private void OnMaskTweenEnd(AbstractGoTween tween)
    {
        tornEdgeGeometry.MaskStartY = 0f;
        tornEdgeGeometry.MaskEndY = 1f;
        tornEdgeGeometry.Regenerate();
        tornEdgeShading.MaskStartY = 0f;
        tornEdgeShading.MaskEndY = 1f;
        tornEdgeShading.Regenerate();
        Go.killAllTweensWithTarget(tornEdgeShading);
        Go.killAllTweensWithTarget(tornEdgeGeometry);
    }

    private void OnMaskTweenUpdate(AbstractGoTween tween)
    {
        tornEdgeGeometry.Regenerate();
        tornEdgeShading.Regenerate();
    }

    private void MaskStartTween(TornEdgeGeometry2 geom, float fromVal, float targetVal, SuperSimpleTweenSettings tween)
    {
        geom.MaskStartY = fromVal;
        geom.Regenerate();

        if (maskStartConfig == null)
        {
            maskStartConfig = tween.Config.floatProp("MaskStartY", targetVal).onUpdate(OnMaskTweenUpdate).onComplete(OnMaskTweenEnd);
        }

        Go.to(geom, tween.duration, maskStartConfig);
    }




    public void Activate()
    {
        if (!_enabled)
        {
            return;
        }
    }

    public float OverslideEffect
    {
        get
        {
            return overslideEffect;
        }
        set
        {
            overslideEffect = value;
        }
    }

    void LateUpdate()
    {
        UpdateTearLines();
    }

    public void UpdateTearLines(bool force = false)
    {

        if (updateTearLines || force)
        {
            //texture tear positions
            float inverseTexSizeRight = 1f / tornEdgeGeometry.texSize.y;
            // Shift divided by texture height gives the V offset; a shift of 2 on a height of 8
            // gives 0.25. The right shift goes to the first UV set, the left to the second.
            tornEdgeGeometry.UVOffset = tornEdgeGeometry.UVOffset.SetY(data.RightShiftFloat * inverseTexSizeRight);
            tornEdgeGeometry.UV2Offset = tornEdgeGeometry.UV2Offset.SetY(data.LeftShiftFloat * inverseTexSizeRight);

            // Average of the left and right tangent shifts, turned into the geometry's local
            // space.
            Vector3 tweenTearShift = tornEdgeGeometry.xform.InverseTransformVector((data.leftTangentShift + data.rightTangentShift) * 0.5f);
            Vector3 tweenTearShiftDelta = tweenTearShift - lastTangentPos;

            if (tweenTearShiftDelta.sqrMagnitude > 0f)
            {
                tornEdgeGeometry.xform.Translate(tweenTearShiftDelta, Space.Self);
            }

            //wire width
            float tangentWidth = data.TangentWidth + widthOffset;
            // Width is TangentWidth plus widthOffset plus baseEdgeWidth. AnimateDestroy switches
            // this off so its own width tween is not overwritten.
            if (updateTearLinesDimensions)
                tornEdgeGeometry.Dimensions = tornEdgeGeometry.Dimensions.SetX(tangentWidth + baseEdgeWidth);

            //dat center
            tornEdgeShading.xform.localPosition = new Vector3(baseShadingOffset - (tangentWidth) * 0.5f, -data.LeftShiftFloat, 0f) + tornEdgeGeometry.xform.localPosition;
            lastTangentPos = tweenTearShift;
        }

    }


    /// <summary>
    /// Returns the visuals to their default state so a pooled object can serve a new split.
    /// </summary>
    public void PoolReset()
    {
        highlightTime = 0;
        Go.killAllTweensWithTarget(sprite);
        sprite.Alpha = 1f;
        WidthOffset = 0;

        tornEdgeGeometry.Reset();
        tornEdgeGeometry.MaskStartY = 0f;
        tornEdgeGeometry.MaskEndY = 1f;
        tornEdgeGeometry.Alpha = 1f;
        tornEdgeShading.Reset();
        tornEdgeShading.MaskStartY = 0f;
        tornEdgeShading.MaskEndY = 1f;
        tornEdgeShading.Alpha = 1f;
        lastTangentPos = Vector3.zero;
        Go.killAllTweensWithTarget(tornEdgeGeometry);
        Go.killAllTweensWithTarget(tornEdgeShading);
        Go.killAllTweensWithTarget(this);

        updateTearLines = true;
        updateTearLinesDimensions = true;
    }

    #endregion
    #region Properties
    /// <summary>
    /// Exposed as a property so ShowEnabled's tween can drive it by name.
    /// </summary>
    public float WidthOffset
    {
        get
        {
            return widthOffset;
        }
        set
        {
            widthOffset = value;
        }
    }
    public float animationScaler = 1;
    /// <summary>
    /// The offset tween aims at lockedSplitWidth minus baseEdgeWidth, so with a TangentWidth of
    /// zero the locked edge ends 0.38 wide.
    /// </summary>
    public float lockedSplitWidth = 0.38f;
    public float lockedShadingX = -0.16f;
    public float lockedShadingAlpha = 0.6f;

    #endregion



    #region Enabling/Disabling

    bool _enabled;

    GoTween offsetTween;
    GoTween shadingTween;
    /// <summary>
    /// Only false starts tweens; true just sets the flag and does not undo an earlier lock.
    /// </summary>
    public void ShowEnabled(bool val, float duration = 1)
    {
        if (!val)
        {
            offsetTween = Go.to(this, duration, Go.GetConfig
                .floatProp("WidthOffset", lockedSplitWidth - baseEdgeWidth)
                .setEaseType(lockTween.easeType)
            );

            shadingTween = Go.to(tornEdgeShading, duration, Go.GetConfig
                .floatProp("Alpha", lockedShadingAlpha)
                .setEaseType(GoEaseType.SineOut)
            );
        }

        _enabled = val;
    }

    /// <summary>
    /// A running width tween is completed, so WidthOffset jumps to its locked target, while a
    /// running shading tween is destroyed and alpha stays where it is. The forced UpdateTearLines
    /// then applies the result even when updateTearLines is off.
    /// </summary>
    public void CancelLockTweens()
    {
        if (offsetTween != null && offsetTween.state == GoTweenState.Running)
        {
            offsetTween.complete();
            offsetTween = null;
        }
        if (shadingTween != null && shadingTween.state == GoTweenState.Running)
        {
            shadingTween.destroy();
            shadingTween = null;
        }
        UpdateTearLines(true);
    }

    #endregion

    #region Split manager callbacks

    public void OnNewSplitStarted()
    {
    }

    public void OnNewSplitCancelled()
    {
    }

    public void OnNewSplitCreated()
    {
        CancelLockTweens();
    }



    public float highlightTime;
    public SineWaveSettings highlightSineWave;
    private float highlightStartTime;

    /// <summary>
    /// The first quarter of duration is a delay and the rest tweens the width and shading alpha to
    /// zero in unscaled time; duration 1 gives a 0.25 delay and 0.75 of tweening.
    /// </summary>
    public void AnimateDestroy(float duration)
    {
        updateTearLinesDimensions = false;

        float delay = duration * 0.25f;
        float tweenDuration = duration * 0.75f;
        Go.to(tornEdgeGeometry, tweenDuration, Go.GetConfig
            .vector2Prop("Dimensions", tornEdgeGeometry.Dimensions.SetX(0))
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
            .setDelay(delay)
            .setEaseType(GoEaseType.Linear));
        Go.to(tornEdgeShading, tweenDuration, Go.GetConfig
            .floatProp("Alpha", 0)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
            .setDelay(delay)
            .setEaseType(GoEaseType.SineOut));
    }

    public void Highlight(float duration = 3f)
    {
        highlightTime = duration;
        highlightStartTime = Time.time;
    }

    public void UpdateHighlight()
    {

        if (highlightTime > 0)
        {
            highlightTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Lets Highlight(10) be run from the Unity inspector's context menu.
    /// </summary>
    [ContextMenu("Test Highlight")]
    void TestHighlight()
    {
        Highlight(10f);
    }
    #endregion

}
