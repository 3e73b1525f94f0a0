/*
 * Shows the line the player is about to fold along and plays its sounds. BeginPreviewing turns the
 * line on, tweens its width up from zero and starts the preview and rotate sounds. As the drag
 * moves, UpdateFoldLines re-aims the line and feeds the smoothed angle change into the rotate
 * sound. EndPreviewing stops the sounds. On cancel it shrinks the line away; otherwise it plays a
 * commit tween that hides the line and activates the current split's line visuals. The commit
 * animation uses lastStart and lastEnd, which UpdateFoldLines records.
 */
using UnityEngine;

public class SplitPreviewer : MonoBehaviour
{
    public SplitManager splitManager;
    public float rotationSpeed = 2f;

    /// <summary>
    /// Degrees, taken from the direction pointing from the drag end back toward its start.
    /// </summary>
    float currentAngle = 0;
    float rotationVelocity = 0f;

    public SuperSimpleTweenSettings activateTween;
    public SuperSimpleTweenSettings deactivateTween;

    public SuperSimpleTweenSettings commitTween;

    public float commitAlpha = 1f;
    public float commitWidth = 1f;
    public TornEdgeGeometry previewLine;
    /// <summary>
    /// Captured in Awake as the full size that the activate tween grows to and the cancel tween
    /// shrinks from along X.
    /// </summary>
    Vector2 origPreviewDimensions;
    public tk2dSlicedSprite splitAnimationLine;

    [Tooltip("Scales the rotate sound RTPC param. Rotation degree delta per frame will be scaled by this to make the rtpc value.")]
    public float rotateSoundScaler = 1f;

    TatInstance previewSound;
    TatInstance rotationSound;
    float soundParam;
    float currentDeltaAngle;
    float deltaAngleVelo;

    public SmoothDampSettings soundParamSmoothing = new SmoothDampSettings(0.1f);
    public float angleSmoothing = 0.2f;

    public Color animStartColor;
    public Color animEndColor;
    public Vector3 animStartScale;
    public Vector3 animEndScale;

    public float animDuration = 1f;
    public float offsetDistance = 5f;
    public GoEaseType colorEaseType;
    public GoEaseType positionEaseType;
    public GoEaseType scaleEaseType;
    public float swipeAnimDistance = 10f;

    public bool useOldCommitAnim;

    Vector2 lastStart;
    Vector2 lastEnd;
    
    public float previewLinePadding = 20f;
    Vector3 prevStart, prevEnd;

    float prevAngle;


    void Awake()
    {
        origPreviewDimensions = previewLine.dimensions;
        splitAnimationLine.gameObject.SetActive(false);
        previewLine.gameObject.SetActive(false);
    }
    
    public void BeginPreviewing(Vector3 from, Vector3 to)
    {
        // prevAngle is set to this angle, so the first UpdateFoldLines call measures only the
        // change since this call.
        var dir = (from - to).normalized;
        
        var newAngle = Extensions.VectorToRad(dir);
        currentAngle = newAngle * Mathf.Rad2Deg;

        rotationVelocity = 0f;

        splitAnimationLine.gameObject.SetActive(false);
        previewLine.gameObject.SetActive(true);

        UpdatePreviewRotation(from, to);

        Go.killAllTweensWithTarget(previewLine);
        // Width X restarts at zero so the line grows in, and MaskEndY is reset to 1 because a
        // commit tween leaves it at -0.2.
        previewLine.Dimensions = origPreviewDimensions.SetX(0);
        previewLine.MaskEndY = 1f;
        previewLine.Regenerate();

        Go.to(previewLine, activateTween.duration,
            activateTween.Config.vector2Prop("Dimensions", origPreviewDimensions));
        currentDeltaAngle = 0f;
        deltaAngleVelo = 0f;

        soundParam = 0f;
        soundParamSmoothing.Reset();
        
        prevAngle = currentAngle;

        if (!GameModel.instance.MuteSFX)
        {
            previewSound = AudioLibrary.sfx(AudioLibrary.instance.splitPreviewStart);
        }
        // Like the preview sound, the rotate sound stays silent while SFX are muted.
        rotationSound = GameModel.instance.MuteSFX ? null : AudioLibrary.sfx(AudioLibrary.instance.splitRotateStart);
    }

    void UpdatePreviewRotation(Vector2 from, Vector2 to)
    {
        var dir = to - from;
        previewLine.transform.position = from;
        // Places the line at the drag start, rotated to the drag direction plus 90 degrees.
        previewLine.transform.rotation = Quaternion.AngleAxis(dir.VectorToDeg() + 90f, Vector3.forward);
    }

    /// <summary>
    /// Smooths the per-call angle change over angleSmoothing seconds. Its magnitude is scaled by
    /// rotateSoundScaler and clamped to 0..1 for the rotate sound; with a scaler of 0.1, 4 degrees
    /// gives 0.4 and 15 degrees clamps to 1.
    /// </summary>
    void UpdateRotationDelta(float deltaDegrees)
    {
        deltaAngleVelo = MathUtil.FixVelo(deltaAngleVelo);
        currentDeltaAngle = Mathf.SmoothDampAngle(currentDeltaAngle, deltaDegrees, ref deltaAngleVelo, angleSmoothing);

        // Update the sound param
        var rotateSoundParam = Mathf.Clamp01(Mathf.Abs(currentDeltaAngle) * rotateSoundScaler);

        if (rotationSound != null)
        {
            rotationSound.InputParameter01 = rotateSoundParam;
        }
    }


    void UpdateSoundParams(float param)
    {
        TatRtpcDict.SetValue(AudioLibrary.instance.splitRotateParam, param);
    }

    /// <summary>
    /// Returns at once if the preview line is gone. Otherwise stops both sounds and kills every
    /// tween on both lines, so the tween started next does not compete with one still running.
    /// </summary>
    public void EndPreviewing(float timeScaler = 1f, bool wasCancelled = false)
    {
        if (previewLine == null)
        {
            return;
        }
        if (previewSound != null)
        {
            previewSound.Stop(0.3f);
        }
        if (rotationSound != null)
        {
            rotationSound.Stop(0.3f);
        }

        Go.killAllTweensWithTarget(splitAnimationLine.transform);
        Go.killAllTweensWithTarget(splitAnimationLine);
        Go.killAllTweensWithTarget(previewLine);
        if (wasCancelled)
        {
            // Cancel path: shrinks the width back to zero, then hides both lines.
            Go.to(previewLine, deactivateTween.duration, 
                deactivateTween.Config.vector2Prop("Dimensions", origPreviewDimensions.SetX(0))
                .onComplete(DeactivateLine));
        }
        else
        {
            // Commit the fold, the split actually happened.

            SplitData data = GameController.instance.splitManager.CurrentSplit;

            // startPoint comes from the viewport intersection for the midpoint of the last
            // previewed line and its reversed direction. The swipe then runs swipeAnimDistance
            // along the direction, 10 units by default.
            Vector2 delta = (lastEnd - lastStart).normalized;
            Vector2 avg = (lastEnd + lastStart) * 0.5f;
            Vector2 startPoint = 
                (Vector2)MathUtil.GetViewportIntersectionPoint(avg, -delta, 
                    GameController.instance.gameCamera);
            
            Vector2 endPoint = startPoint + delta * swipeAnimDistance;

            if (useOldCommitAnim)
            {
                OldCommitAnim(startPoint, endPoint);
            }
                
            // MaskEndY starts at 1 - 0.2 = 0.8 and tweens to -0.2, a sweep of 1.0; on completion
            // the line is hidden and the current split's visuals are activated.
            float percentMaskToCut = 0.2f;
            
            float targetMaskEnd = 1f - percentMaskToCut;
            previewLine.MaskEndY = targetMaskEnd;
            Go.to(previewLine, commitTween.duration, 
                commitTween.Config.floatProp("MaskEndY", -percentMaskToCut)
                .onComplete(OnCompleteSplitAnim));
        }
    }

    void OldCommitAnim(Vector2 startPoint, Vector2 endPoint)
    {
        splitAnimationLine.gameObject.SetActive(true);
        splitAnimationLine.transform.position = startPoint;
        // Uses the same plus-90-degree convention as the preview line, so both sprites lie along
        // the drag.
        splitAnimationLine.transform.rotation = Quaternion.AngleAxis(Extensions.VectorToRad(lastEnd - lastStart)
                                                                     *
                                                                     Mathf.Rad2Deg + 90f, Vector3.forward);

        splitAnimationLine.color = animStartColor;
        splitAnimationLine.scale = animStartScale;

        splitAnimationLine.transform.TweenPosition(endPoint, animDuration,
            positionEaseType);

        splitAnimationLine.TweenColor(animEndColor, animDuration, colorEaseType);
        splitAnimationLine.TweenScale(animEndScale, animDuration, scaleEaseType);
    }

    void OnCompleteSplitAnim(AbstractGoTween tween)
    {
        DeactivateLine(tween);

        // Activates the visuals of whichever split is current when the tween finishes.
        var data = GameController.instance.splitManager.CurrentSplit;
        if (data != null && data.lineVisuals != null)
        {
            data.lineVisuals.Activate();
        }
    }

    void DeactivateLine(AbstractGoTween tween)
    {
        if (previewLine != null)
        {
            previewLine.gameObject.SetActive(false);
        }
        splitAnimationLine.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Unit vector for currentAngle, pointing from the last 'to' toward 'from'.
    /// </summary>
    public Vector2 GetEasedDir()
    {
        return (Extensions.RadToVector(currentAngle * Mathf.Deg2Rad)).normalized;
    }

    public void UpdateFoldLines(Vector2 from, Vector2 to, float minFoldSize = 0f)
    {
        previewLine.gameObject.SetActive(true);

        var dir = (from - to).normalized;
        
        var newAngle = Extensions.VectorToRad(dir);
        currentAngle = newAngle * Mathf.Rad2Deg;
        // DeltaAngle wraps to -180..180, so crossing the boundary reads as a small step: prev 170
        // and current -170 gives a magnitude of 20, not 340.
        UpdateRotationDelta(Mathf.DeltaAngle(currentAngle, prevAngle));

        
        lastStart = from;
        lastEnd = to;

        prevStart = from - dir * previewLinePadding;
        prevEnd = to + dir * previewLinePadding;

        prevAngle = currentAngle;
        
        UpdatePreviewRotation(from, to);
    }
    
    /// <summary>
    /// Kills tweens aimed at these objects so none keep running against destroyed targets.
    /// </summary>
    void OnDestroy()
    {
        Go.killAllTweensWithTarget(splitAnimationLine.transform);
        Go.killAllTweensWithTarget(splitAnimationLine);
        Go.killAllTweensWithTarget(previewLine);
    }

}
