/*
 * Folds the level along a line and undoes those folds. Split orders the two endpoints and asks the
 * splitter to push a new SplitData onto its stack. It then places the fold line, starts the
 * animation and raises OnPerformSplit. If the animator is busy, the request is stored as one
 * pending split and replayed from Update once it is idle, so a newer request replaces an older
 * one. Unsplit animates the top split away, and its completion handler pops the stack and returns
 * the visuals and data to their pools. GetSplitPosition and GetUnsplitPosition map a world point
 * forward and backward through the stacked split offsets.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SplitManager : MonoBehaviour
{
	public Splitter splitter;
    public SplitPreviewer previewer;
    public SplitAnimator animator;
    public ShiftInputManager input;

    public DynamicSplitter dynamicSplitter;
    
    public int maxSplits = 3;
    public float maxSplitDist = 20f;

    public System.Action<SplitData> OnPerformSplit;
    public System.Action<SplitData> OnUnSplit;
    
    float startupTime;
    
    public bool HasSplit
    {
        get
        {
            return splitter.splitStack.Count > 0;
        }
    }
    
    public SplitData CurrentSplit
    {
        get
        {
            return splitter.PreviousSplit;
        }
    }
    
    public int NumSplits
    {
        get
        {
            return splitter.splitStack.Count;
        }
    }
    
    public SplitData GetSplit(int index)
    {
        return splitter.splitStack[index];
    }

    public bool CanSplit
    {
        get
        {
            // Splitting is allowed below maxSplits, or at the limit while the top split reports
            // IsUsed false; with maxSplits 3 and three splits stacked, a fourth is allowed only in
            // that case.
            return (splitter.splitStack.Count < maxSplits ||
                   (CurrentSplit != null && !CurrentSplit.IsUsed));
        }
    }
    
    void Awake()
    {
        startupTime = Time.time;
    }
    
    void Update()
    {
        CheckQueuedSplit();
    }
    
    /// <summary>
    /// Only one pending split is held; QueueSplit overwrites any earlier endpoints.
    /// </summary>
    bool queuedSplit = false;
    Vector2 queuedSplitStart;
    Vector2 queuedSplitEnd;

    void QueueSplit(Vector2 v0, Vector2 v1)
    {
        queuedSplit = true;
        queuedSplitStart = v0;
        queuedSplitEnd = v1;
    }

    void CheckQueuedSplit()
    {
        if (queuedSplit && !animator.IsBusy)
        {
            Split(queuedSplitStart, queuedSplitEnd, false);
            queuedSplit = false;
        }
    }
    
    public void Split(Vector2 v0, Vector2 v1, bool unsplitUnusedLines)
    {
        if (animator.IsBusy)
        {
            QueueSplit(v0, v1);
            return;
        }
        
        // Moves v1 slightly off an exactly horizontal or vertical line, so (0,5) to (10,5) becomes
        // (0,5) to (10,5.001).
        if (Mathf.Approximately(v0.y, v1.y))
        {
            v1.y += 0.001f;
        }
        if (Mathf.Approximately(v0.x, v1.x))
        {
            v1.x += 0.001f;
        }
        

        bool onOtherSide = false;

	    // When a consistent cut direction is required, the endpoints are ordered by y, then x, and
	    // swapped if needed. onOtherSide records the swap and is passed to both Split and
	    // PlaceFoldLine so they agree; with handleOnOtherSide false, (0,0) to (0,10) is swapped to
	    // (0,10) to (0,0).
	    if (Globals.instance.consistentCutDirection) {
	        if (Globals.instance.handleOnOtherSide){
	            onOtherSide = v0.y > v1.y || (v0.y == v1.y && v0.x > v1.x);
	        }
	        else {
	            onOtherSide = v0.y < v1.y || (v0.y == v1.y && v0.x < v1.x);
	        }

	        if (onOtherSide) {
                var tmp = v1;
                v1 = v0;
                v0 = tmp;
	        }

	    }

        input.CancelTweens();

        // The old top split is notified before the splitter pushes the new one, while CurrentSplit
        // still refers to it.
        if (CurrentSplit != null && CurrentSplit.lineVisuals != null)
        {
            CurrentSplit.lineVisuals.OnNewSplitCreated();
        }
        
        var newSplit = splitter.Split(v0, v1, onOtherSide);
        
        // Seconds since this component's Awake, not since the game started.
        newSplit.time = Time.time - startupTime;
        
        // Put the line object where it's supposed to go, or revert the transform
        splitter.PlaceFoldLine(newSplit, onOtherSide);
        
        animator.AnimateSplit(newSplit);

        AudioLibrary.sfx(AudioLibrary.instance.split);
        if (OnPerformSplit != null)
        {
            OnPerformSplit(newSplit);
        }

	    // Receives the stack size after the push.
	    AnalyticsTracker.OnSplit(splitter.splitStack.Count);

	}
	
    public bool CanUnsplit
    {
        get
        {
            return (!animator.IsBusy && HasSplit);
        }
    }
    
    public void Unsplit(float timeScaler = 1f, bool stopTime = true)
    {
        // The split is read but not removed; the stack is popped only in OnFinishUnsplitAnim, so
        // HasSplit and CurrentSplit still report it during the animation.
        var split = splitter.PreviousSplit;
        
        // Make sure data is removed when the anim is over
        animator.OnCompleteAnim += OnFinishUnsplitAnim;

        AudioLibrary.sfx(AudioLibrary.instance.splitUndo);
        
        // Do the unsplit anim
        animator.AnimateUnsplit(split, timeScaler, stopTime);
    }
    
    /// <summary>
    /// Unsubscribes itself so it runs once per Unsplit, and raises OnUnSplit before the pop so
    /// listeners still see the split on top. Afterwards CurrentSplit is the split underneath, whose
    /// line is shown again if revealOldSplit is true and it is not locked.
    /// </summary>
    void OnFinishUnsplitAnim(SplitData data, bool revealOldSplit)
    {
        // Clear everything
        if (OnUnSplit != null) OnUnSplit(data);
        animator.OnCompleteAnim -= OnFinishUnsplitAnim;
        
        splitter.Unsplit();
        if (data != null)
        {
            data.lineVisuals.PoolReset();
            splitter.splitLineObjectPool.PutObject(data.lineVisuals.gameObject);
            data.PoolReset();
            GlobalPools.splitDataPool.PutObject(data);
        }
        if (CurrentSplit != null && revealOldSplit && !CurrentSplit.locked)
        {
            CurrentSplit.lineVisuals.ShowEnabled(true);
        }
    }
    
    /// <summary>
    /// Single-argument form that always reveals the split underneath.
    /// </summary>
    void OnFinishUnsplitAnim(SplitData data)
    {
        OnFinishUnsplitAnim(data, true);
    }
    
    /// <summary>
    /// Coroutine that unwinds the stack one split at a time: each Unsplit passes stopTime false,
    /// then waits until the animator is idle plus one more frame before checking CurrentSplit
    /// again.
    /// </summary>
    public IEnumerator UnsplitAllSequence(float timeScaler = 2f)
    {
        while (CurrentSplit != null)
        {
            Unsplit(timeScaler, false);

            while(animator.IsBusy)
            {
                yield return null;
            }

            yield return null;
        }
    }
    
    public void PreviewFold(Vector2 from, Vector2 to)
    {
        previewer.UpdateFoldLines(from, to);
    }
    
    public bool IsSplitValid(Vector3 v0, Vector3 v1)
    {
        // We should always allow splits to be made.
        return true;
    }
    
    public Vector3 GetSplitPosition(Vector3 worldPos)
    {
        // This checks relative to world positions to see if a bit of geometry
        // should be offset due to a recent split.
        for (int i = 0; i < splitter.splitStack.Count; ++i)
        {
            var split = splitter.splitStack[i];
            // The side test uses the point as already shifted by earlier splits, so splits are
            // applied oldest first and the order matters.
            if (split.GetSide(worldPos))
            {
                worldPos += (Vector3)split.rightOffset;
            }
            else
            {
                worldPos += (Vector3)split.leftOffset;
            }
        }
        
        return worldPos;
    }
    
    /// <summary>
    /// Inverts GetSplitPosition by walking the stack newest first and subtracting offsets. For an
    /// unlocked split with positive tangent width, a point nearer the line than that side's tangent
    /// shift is first snapped to the line plus the shift; e.g. a point 1 unit away with a shift of
    /// length 2 (1 &lt; 4) is moved.
    /// </summary>
    public Vector3 GetUnsplitPosition(Vector3 worldPos)
    {
        // This checks relative to world positions to see if a bit of geometry
        // should be offset due to a recent split.
        for (int i = splitter.splitStack.Count - 1; i >= 0; --i)
        {
            var split = splitter.splitStack[i];
            bool right = split.GetSide(worldPos);

            if (!split.locked && split.TangentWidthSqr > 0f)
            {
                var lineDist = split.splitLine.DistanceToPoint(worldPos);
                var tangentDistSqr = right 
                    ? split.rightTangentShift.sqrMagnitude
                    : split.leftTangentShift.sqrMagnitude;
                
                if (lineDist * lineDist < tangentDistSqr)
                {
                    worldPos = split.splitLine.GetClosestPoint(worldPos)
                        + (right
                               ? split.rightTangentShift
                               : split.leftTangentShift);
                }
            }
            if (right)
            {
                worldPos -= (Vector3)split.rightOffset;
            }
            else
            {
                worldPos -= (Vector3)split.leftOffset;
            }
        }
        
        return worldPos;
        
    }
    
    public void RemoveMeshFromData(SplittableMesh mesh)
    {
        dynamicSplitter.ReturnChildren(mesh, 0);        
    }


}
