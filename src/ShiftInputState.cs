/*
 * Drags the current unlocked split line. Activation anchors at the press point and parks the other
 * touch's visual there. Until the finger is minimumShiftDragDist away the hold drives the speedup;
 * past that, the split manager starts shifting from the side of the line holding the anchor.
 * Release ends the shift and may lock the line, and a short nearby tap goes to the split state's
 * tap handling.
 */
using UnityEngine;

public class ShiftInputState : BaseInputSystem.InputState {
    protected SplitManager splitManager;
    public InputSystem system = null;

    protected BaseInputSystem.TouchData primaryTouch;
    protected Vector3 anchorPos;

    protected float pressTime;

    
    /// <summary>
    /// Tracks whether the split manager's shift is running, so its end is called only once.
    /// </summary>
    bool isShifting = false;

    bool valid = false;

    public ShiftInputState(InputSystem system) : base(system) {
        splitManager = system.splitManager;
        this.system = system;
    }

    public virtual void Activate(BaseInputSystem.TouchData primaryTouch, Vector3 anchorPos) {
        system.SetState(this);
        this.primaryTouch = primaryTouch;
        
        this.anchorPos = anchorPos;

        pressTime = Time.time;
        
        // Deactivate second touch immediately.
        primaryTouch.otherTouch.Deactivate();
        primaryTouch.otherTouch.visuals.UpdatePosition(anchorPos);
        
        valid = false;
        isShifting = false;
    }
    
    public override void Update() {
        if(primaryTouch.Released) {
            // If the currently dragged line isn't part of something we're actively splitting, and the otherTouch is still
            // being pressed, it becomes the primary for splitting.
            if(primaryTouch.otherTouch.IsTouching && Globals.instance.twoTouchSplitting) {
                // The anchor moves to where the released touch lifted and the other touch becomes
                // primary.
                anchorPos = primaryTouch.currentWorldPosition;
                // After the swap, primaryTouch.otherTouch is the touch just lifted, so its visual
                // marks the new anchor.
                primaryTouch = primaryTouch.otherTouch;
                primaryTouch.otherTouch.visuals.UpdatePosition(anchorPos);
            }else{
                Deactivate();

                // Measured after Deactivate, from the released touch's last world position.
                bool isNearbyStart = Vector2.Distance(primaryTouch.currentWorldPosition, anchorPos) < system.minimumShiftDragDist;
                if(Time.time - primaryTouch.downTime <= splitManager.input.quickHandlePressUnsplitTime && isNearbyStart == true) {
                    OnQuickTap();
                }
                
                return;
            }
        }
        
        if(valid == false) {
            float dist = Vector2.Distance(primaryTouch.currentWorldPosition, anchorPos);

            
            // A pressure speedup that started this frame keeps the shift from beginning.
            if(dist > system.minimumShiftDragDist && !system.isPressureSpeedingUp) {
                var cs = GameController.instance.splitManager.CurrentSplit;
                var side = cs.splitLine.GetSide(anchorPos);
                GameController.instance.splitManager.input.BeginShifting(side, false);

                cs.IsUsed = true;
                isShifting = true;
                
                valid = true;
                system.ResetSpeedup();
            }else{
                // A short drag counts as a hold and drives the speedup.
                system.RunSpeedup(pressTime, primaryTouch.index);
            }
        }
        
        // A second touch before the shift began switches to two-finger pan; once shifting, second
        // touches are ignored.
        if(primaryTouch.otherTouch.Pressed && valid == false) {
            EndShifting();
            isShifting = false;
            system.panState.Activate();
        }
    }

    void OnQuickTap() {
        system.splitState.OnQuickTap();
    }

    public override void Abort() {
        Deactivate();
    }

    protected virtual void OnInvalidSecondTouch() {
    }
    
    private void Deactivate() {
        system.SetState(null);
        touchOne.visuals.Deactivate();
        touchTwo.visuals.Deactivate();

        system.ResetSpeedup();
        
        EndShifting();
    }

    void EndShifting() {
        if(isShifting) {
            var sm = GameController.instance.splitManager;
            sm.input.EndShifting();
            isShifting = false;

            // After a release locks the line, new touches on it split instead of shifting.
            if(Globals.instance.autoLockOnShiftRelease) {
                system.LockSplitLine(true);
            }
        }
    }
}
