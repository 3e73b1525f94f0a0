/*
 * Reveals a hint button after a delay. When pressed, it draws growing lines between pairs of this
 * object's child transforms. The children are collected in Awake in hierarchy order and read in
 * pairs: (0,1), (2,3) and so on. Activate starts HintSequence, which undoes every split, moves the
 * camera if a pair is off screen, draws each line and then brings the button back. The running
 * flag blocks another activation until the sequence ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelHint : MonoBehaviour
{
    /// <summary>
    /// True when there is at least one start/end pair of child markers.
    /// </summary>
    public bool HasHint { get { return cutMarkers.Count >= 2; } }

    List<Transform> cutMarkers = new List<Transform>();
    public int revealTime = 20;
    public float reappearDelay = 3;

    public GameObject hintLinePrefab;
    public SuperSimpleTweenSettings buttonShowTween = new SuperSimpleTweenSettings(1, GoEaseType.BackOut);
    public SuperSimpleTweenSettings buttonHideTween = new SuperSimpleTweenSettings(1, GoEaseType.BackIn);
    public SuperSimpleTweenSettings lineTween;

    private int activationCount = 0;
    public bool running = false;

    private void Awake()
    {
        foreach (Transform cutMarker in transform)
        {
            cutMarkers.Add(cutMarker);
        }
    }

    /// <summary>
    /// Subscribes to the button at once, but shows it only after the intro sequence ends and then
    /// revealTime more seconds pass. The button's scale is captured before it is set to zero and
    /// grown with a tween. One frame later the captured scale is written to CommonButton's
    /// BaseScale.
    /// </summary>
    private IEnumerator Start()
    {
        GameController.instance.hintButton.OnClick += Activate;
        while (GameController.instance.introSequenceRunning)
            yield return null;
        yield return new WaitForSeconds(revealTime);

        GameController.instance.hintButton.gameObject.SetActive(true);

        Go.killAllTweensWithTarget(GameController.instance.hintButton.transform);
        var origButtonBaseScale = GameController.instance.hintButton.transform.localScale;
        GameController.instance.hintButton.gameObject.SetActive(true);
        GameController.instance.hintButton.transform.localScale = Vector3.zero;
        GameController.instance.hintButton.transform.TweenLocalScale(1f, buttonShowTween.duration, buttonShowTween.easeType);
        yield return null;
        GameController.instance.hintButton.GetComponent<CommonButton>().BaseScale = origButtonBaseScale;
    }

    [ContextMenu("Activate")]
    public void Activate()
    {
        if (running)
            return;
        if (!HasHint)
        {
            Debug.LogError("No markers!");
            return;
        }
        Go.killAllTweensWithTarget(GameController.instance.hintButton.transform);
        GameController.instance.hintButton.transform.TweenLocalScale(0f, buttonHideTween.duration, buttonHideTween.easeType);
        GameController.instance.hintButton.enabled = false;

        running = true;
        AnalyticsTracker.OnUseHint(activationCount);
        StartCoroutine(HintSequence());
        activationCount++;
    }

    private IEnumerator HintSequence()
    {
        var firstCutPos = (cutMarkers[1].position + cutMarkers[0].position) * 0.5f;
        SetTrackerPaused(true);
        var moveDuration = MoveToHint(cutMarkers[0], cutMarkers[1], 1);
        var unsplitStartTime = Time.unscaledTime;
        var splitManager = GameController.instance.splitManager;
        // Unsplits one level at a time and waits until the split animator is idle before the next,
        // until no split remains.
        while (splitManager.CurrentSplit != null)
        {
            splitManager.Unsplit();
            while (splitManager.animator.IsBusy)
                yield return null;
            yield return null; // It seems like there may be a weird condition where C# event methods might get called late. This should fix any outstanding operations by the time we start the next unsplit.
        }
        // The camera move started before the unsplitting, so only the remaining time is waited
        // for. For example, a 1 s move with 0.4 s of unsplitting waits 0.6 s more.
        if (Time.unscaledTime - unsplitStartTime < moveDuration) // in case camera move is still ongoing
            yield return new WaitForSeconds(moveDuration - (Time.unscaledTime - unsplitStartTime)); 
        yield return new WaitForSeconds(0.3f);

        for (int i=0; i<cutMarkers.Count; i += 2)
        {
            var cutStart = cutMarkers[i];
            var cutEnd = cutMarkers[i + 1];

            // The first pair's camera move already happened before unsplitting, so only later
            // pairs move here. Each waits for its move plus 0.3 s, then for its line to finish
            // growing.
            if (i > 0)
            {
                moveDuration = MoveToHint(cutStart, cutEnd, 1);
                yield return new WaitForSeconds(moveDuration + 0.3f);
            }
           
            CreateHintLine(cutStart, cutEnd);
            yield return new WaitForSeconds(lineTween.duration);
        }

        // Tracker input resumes, and the button grows back and is re-enabled after reappearDelay.
        SetTrackerPaused(false);
        yield return new WaitForSeconds(reappearDelay);
        running = false;
        GameController.instance.hintButton.transform.TweenLocalScale(1f, buttonShowTween.duration, buttonShowTween.easeType);
        GameController.instance.hintButton.enabled = true;

     
    }

    private void SetTrackerPaused(bool val)
    {
        GameController.instance.critterTracker.enabled = !val;
    }

    /// <summary>
    /// Returns how long to wait. The result is 0 if both ends are already on screen. Otherwise the
    /// camera is sent to the midpoint, its FoV is tweened to minFoV, and moveDuration is returned.
    /// </summary>
    private float MoveToHint(Transform start, Transform end, float moveDuration)
    {
        var camController = GameController.instance.cameraController;
        bool pointsOnScreen = camController.IsPointOnscreen(start.position) && camController.IsPointOnscreen(end.position);
        if (!pointsOnScreen)
        {
            var dest = (start.position + end.position) * 0.5f;
            camController.Goto(dest, moveDuration);
            Go.to(camController.cam, moveDuration, new GoTweenConfig().floatProp("fieldOfView", camController.minFoV));
        }
        else
            moveDuration = 0;
        return moveDuration;
    }

    /// <summary>
    /// Places a tiled sprite at start, rotated toward end, and grows its height from 0 to the
    /// distance rounded up to whole tiles (100 px per unit). For example, distance 3, scaleY 1 and
    /// cell height 32 give ceil(300/32) = 10 slices, a height of 320. The line fades over 1 s after
    /// a 4 s delay and is destroyed at 5.5 s, after the fade ends.
    /// </summary>
    private GameObject CreateHintLine(Transform start, Transform end)
    {
        var hintLine = Instantiate(hintLinePrefab) as GameObject;
        var xform = hintLine.transform;
        xform.position = start.position;
        xform.rotation = Quaternion.AngleAxis(Extensions.VectorToDeg(end.position - start.position) - 90, Vector3.forward);
        var sprite = hintLine.GetComponent<tk2dTiledSprite>();

        var cellHeight = sprite.dimensions.y;
        var dist = Vector2.Distance(end.position, start.position);
        var slicesNeeded = Mathf.Ceil(dist / sprite.scaleY * 100 / cellHeight);
        var hitLength = slicesNeeded * cellHeight;
        sprite.dimensions = sprite.dimensions.SetY(0);
        var targDimensions = sprite.dimensions.SetY(hitLength);
        Go.to(sprite, lineTween.duration, lineTween.Config.vector2Prop("dimensions", targDimensions));

        Go.to(sprite, 1, Go.GetConfig.floatProp("Alpha", 0).setEaseType(GoEaseType.ExpoOut).setDelay(4));
        Destroy(hintLine, 5.5f);
        return hintLine;
    }
}
