/*
 * Turns a one-finger drag into a split. Activate anchors at the press. Until the drag reaches
 * minimumSplitDragDist times validDistanceScaler, the hold drives the speedup; once reached, the
 * split is valid and a fold between anchor and finger is previewed each frame. Releasing a valid
 * drag performs the split through the optional validate and snap callbacks, while a short quick
 * release counts as a tap. If no split may start, the anchor is shown invalid and undo-button
 * feedback follows the drag.
 */
using UnityEngine;

public class SplitInputState : BaseInputSystem.InputState {
    protected SplitManager splitManager;
    public InputSystem system = null;

    protected BaseInputSystem.TouchData primaryTouch;
    protected Vector3 anchorPos;
    /// <summary>
    /// Screen position of the press. While the split is not valid, the world anchor is reprojected
    /// from it every frame.
    /// </summary>
    protected Vector2 anchorScreenPos;

    protected bool valid;

    protected float pressTime;

    /// <summary>
    /// Set by HitSplitLimit. While set, the undo highlight tracks the drag, and the abort, invalid
    /// and deactivate paths clear it through EndSplitLimit.
    /// </summary>
    bool isAtSplitLimit = false;

    /// <summary>
    /// Multiplies the drag threshold.
    /// </summary>
    protected float validDistanceScaler = 1f;

    public SplitInputState(InputSystem system) : base(system) {
        splitManager = system.splitManager;
        this.system = system;
    }

    public bool IsValid { get { return valid; } }

    public virtual void Activate(BaseInputSystem.TouchData primaryTouch, Vector3 anchorPos) {
        system.SetState(this);

        pressTime = Time.time;

        this.primaryTouch = primaryTouch;
        
        this.anchorPos = anchorPos;
        anchorScreenPos = primaryTouch.currentPosition;

        // Deactivate second touch immediately.
        primaryTouch.otherTouch.Deactivate();
        primaryTouch.otherTouch.visuals.UpdatePosition(anchorPos);

        valid = false;

        // The start notice goes only to an unlocked current split; Deactivate sends the matching
        // cancel.
        if(splitManager.CurrentSplit != null && splitManager.CurrentSplit.lineVisuals != null && splitManager.CurrentSplit.locked == false) {
            splitManager.CurrentSplit.lineVisuals.OnNewSplitStarted();
        }
    }

    public void OnQuickTap() {
        // Priority order: tap-anywhere unsplits one step if allowed; otherwise the tap toggles the
        // line lock; otherwise it taps objects near the finger.
        if(Globals.instance.tapAnywhereUnsplit) {
            if(splitManager.CanUnsplit && system.allowUnsplits) {
                PerformUnsplit();
            }
        } else {
            if(Globals.instance.tapToToggleLineLock) {
                system.ToggleLockSplitLine();
            }else {
                system.TapOnNearbyObject(primaryTouch.currentWorldPosition);
            }
        }
    }

    public override void Update() {


        if(isAtSplitLimit) {
            UpdateSplitLimit();
        }

        if(primaryTouch.Released) {
            // If the currently dragged line isn't part of something we're actively splitting, and the otherTouch is still
            // being pressed, it becomes the primary for splitting.
            if(primaryTouch.otherTouch.IsTouching && Globals.instance.twoTouchSplitting) {
                // The anchor moves to where the lifted finger left the screen.
                anchorPos = primaryTouch.currentWorldPosition;
                primaryTouch = system.touchOne;
                system.touchTwo.visuals.UpdatePosition(anchorPos);
            }else{
                // the one that had been down first was let go - finish the split
                Deactivate();
                // Deactivate runs first but still sees valid, so a valid drag sends no cancel
                // notice. A quick tap needs the release to fall within quickHandlePressUnsplitTime
                // and within minimumSplitDragDist of the anchor.
                bool isNearbyStart = Vector2.Distance(primaryTouch.currentWorldPosition, anchorPos) < system.minimumSplitDragDist;
                if(valid) {
                    PerformSplit();
                } else {
                    if(Time.time - primaryTouch.downTime <= splitManager.input.quickHandlePressUnsplitTime && isNearbyStart == true) {
                        OnQuickTap();
                    }
                }
                return;
            }
        }
        
        if(valid == false) {
            // make anchor pos update a lot - incase we're in a 'snapping' mode and the 'initial' snap pos
            // isn't summarily exact
            anchorPos = system.GetWorldPoint(anchorScreenPos);
        }

        // Distance of the drag from the anchor
        float dist = Vector2.Distance(primaryTouch.currentWorldPosition, anchorPos);
        
        // Toggles whether we consider the split 'valid'
        if(dist >= system.minimumSplitDragDist * validDistanceScaler && !system.isPressureSpeedingUp) {
            // With minimumSplitDragDist 1 and scaler 1, a drag of 0.8 stays a hold and a drag of
            // 1.0 validates.
            if(valid == false) {
                system.ResetSpeedup();

                // Should only be included during /actual gameplay/, which is the only time when we can activate splits.
                if(system.CanStartNewSplit) {
                    valid = true;
                    
                    OnSplitValid();
                } else {
                    // Still-valid visuals mean this is the first refused frame. Marking them
                    // invalid below keeps the callback or limit sound from repeating.
                    if(primaryTouch.otherTouch.visuals.IsValid) {
                        if(system.OnStartInvalidSplit != null) {
                            system.OnStartInvalidSplit();
                        }else {
                            HitSplitLimit();
                        }
                    }

                    primaryTouch.otherTouch.Activate(anchorPos, true);

                    primaryTouch.otherTouch.visuals.SetIsValid(false, 1f);
                }
            }
        }else{
            // Back inside the threshold, a valid split or an anchor shown invalid is reset;
            // otherwise the short hold drives the speedup.
            if(valid || !primaryTouch.otherTouch.visuals.IsValid) {
                primaryTouch.otherTouch.visuals.SetIsValid(true, 1f);
                valid = false;
                OnSplitInvalid();
            }else{
                system.RunSpeedup(pressTime, primaryTouch.index);
            }
        }

        // only do pan-transfer when valid
        if(valid) {
            if(primaryTouch.otherTouch.Pressed) {
                // Possibly transfer out to being a pan, only if valid
                float holdTime = Time.time - pressTime;
                // A second finger within quickPanTouchTime of the press aborts to a pan. Later,
                // with twoTouchSplitting, the anchor moves under that finger instead.
                if(holdTime <= system.quickPanTouchTime) {
                    Abort();
                    system.panState.Activate();
                } else {
                    if(Globals.instance.twoTouchSplitting) {
                        anchorPos = primaryTouch.otherTouch.currentWorldPosition;
                        primaryTouch.otherTouch.visuals.UpdatePosition(primaryTouch.otherTouch.currentWorldPosition);
                    }
                }
            }

            primaryTouch.UpdateVisuals();
            
            // For drawing
            float factor = (system.splitTouchScaleDistance - Vector2.Distance(anchorPos, primaryTouch.currentWorldPosition) + system.minimumSplitDragDist)
                / system.splitTouchScaleDistance;

            // The anchor visual shrinks as the drag grows. With scale distance 1 and minimum 1,
            // drags up to 1 stay full size, 1.5 gives half and 2 or more gives zero, scaled by the
            // original x scale.
            factor = Mathf.Clamp01(factor) * primaryTouch.otherTouch.visuals.originalScale.x;
            primaryTouch.otherTouch.visuals.Scale = factor;
            
            PreviewSplit();
        }else{
            if(primaryTouch.otherTouch.Pressed) {
                OnInvalidSecondTouch();
            }
        }
    }

    void HitSplitLimit() {
        // hit a softlock
        AudioLibrary.sfx(AudioLibrary.instance.splitFail, -1f);

        isAtSplitLimit = true;

        var sm = GameController.instance.splitManager;
        sm.input.undoButton.Highlight();
    }
    
    void UpdateSplitLimit() {
        // Highlight strength follows the straight-line distance from the press point to the
        // finger.
        var diff = (primaryTouch.currentWorldPosition - primaryTouch.downWorldPosition).magnitude;
        splitManager.input.undoButton.SetHighlightMagnitude(diff);
    }

    void EndSplitLimit() {
        isAtSplitLimit = false;
        splitManager.input.undoButton.StopHighlight();
    }
    
    void OnHoldInvalid() {
    }

    public override void Abort() {
        // Ends the preview and limit feedback only; the system state and touches are left to the
        // caller.
        if(splitManager != null) {
            // End split preview.
            splitManager.previewer.EndPreviewing(0.5f, true);
        }

        if(isAtSplitLimit) {
            EndSplitLimit();
        }
    }

    protected virtual void OnInvalidSecondTouch() {
        system.panState.Activate();
    }
    
    void OnSplitValid(){
        // if drags validly enough
        primaryTouch.otherTouch.Activate(anchorPos, false);

        if(splitManager != null)
			splitManager.previewer.BeginPreviewing(primaryTouch.currentWorldPosition, anchorPos);
    }

    void OnSplitInvalid() {
        primaryTouch.otherTouch.Deactivate();

        if(splitManager != null)
            splitManager.previewer.EndPreviewing(0.5f, true);

        if(isAtSplitLimit) {
            EndSplitLimit();
        }
    }

    void PreviewSplit() {
        if(splitManager != null)
            splitManager.PreviewFold(anchorPos, primaryTouch.currentWorldPosition);
    }

    void PerformSplit() {
        if(splitManager == null) return;

        Vector3 dir = splitManager.previewer.GetEasedDir();

        Vector2 perform1 = anchorPos;
        // Example: anchor (0,0), finger (3,4) and eased direction (0.6,0.8) give length 5 and a
        // second point of (−3,−4), opposite the eased direction.
        Vector2 perform2 = anchorPos + -dir * (primaryTouch.currentWorldPosition - anchorPos).magnitude;

        bool canFold = true;

        if(system.SplitValidateFunc != null) {
            bool validate = system.SplitValidateFunc(perform1, perform2);
            if(validate == false) {
                canFold = false;
            }
        }

        if(canFold) {
            if(system.SplitSnapFunc != null) {
                var seg = new LineSegment(perform1, perform2);
                seg = system.SplitSnapFunc(seg);
                perform1 = seg.start;
                perform2 = seg.end;
            }

            splitManager.Split(perform1, perform2, unsplitUnusedLines: true);
        }

        // The preview ends even when validation rejected the split.
        splitManager.previewer.EndPreviewing(1f);
    }

    void PerformUnsplit() {
        splitManager.Unsplit(1, true);
        splitManager.input.undoButton.OnTapAnywhere();
    }
    
    private void Deactivate() {
        if(isAtSplitLimit) {
            EndSplitLimit();
        }

        system.SetState(null);
        touchOne.visuals.Deactivate();
        touchTwo.visuals.Deactivate();

        system.ResetSpeedup();
        
        // notify that we (havent) started a new split
        if(splitManager.CurrentSplit != null && valid == false && splitManager.CurrentSplit.lineVisuals != null && splitManager.CurrentSplit.locked == false) {
            splitManager.CurrentSplit.lineVisuals.OnNewSplitCancelled();
        }
    }
}
