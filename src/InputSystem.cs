/*
 * Routes each new touch to one input state object, and that state then runs until it clears
 * itself. Start builds the states once. DetectState picks one from the configured control type,
 * the touch count and whether the current split is locked, and LateUpdate forwards to whichever
 * state is active. The class also owns hold-to-speed-up: states call RunSpeedup each frame while a
 * touch is held, and ResetSpeedup when the touch becomes a split, shift or pan.
 */
using System;
using UnityEngine;

// Main driver for our game's input system, dispatching to a specific active 'state' depending on the touch
// types.
// Sub Input States
public class InputSystem : BaseInputSystem {
    public SplitInputState splitState = null;
    public PanInputState panState = null;
    public ShiftInputState shiftState = null;
    public PanAltInputState singleTouchPanState = null;
    public SplitAltInputState doubleTouchSplitState = null;

    public SplitManager splitManager = null;
    public CameraController cameraController = null;

    public TimeSpeedupVisuals speedupVisuals = null;
    public Camera uiCamera = null;

    public bool debugMode = false;

    /// <summary>
    /// Invoked by the split state when a drag would become a split but none may start; if unset,
    /// the split state plays its own limit feedback instead.
    /// </summary>
    public System.Action OnStartInvalidSplit = null;

    /// <summary>
    /// Called with the two end points of a finished split; returning false drops the split. Null
    /// accepts every split.
    /// </summary>
    public Func<Vector2, Vector2, bool> SplitValidateFunc = null;
    /// <summary>
    /// Lets a caller adjust the final split segment before it is applied; it is only consulted
    /// after validation passed.
    /// </summary>
    public Func<LineSegment, LineSegment> SplitSnapFunc = null;

    public bool logEnabledChanges = false;

    public enum ControlType {
        DoubleTouchPan = 0,
        SingleTouchPanDelayed = 1,
        SingleTouchPan = 2,
    }

    /// <summary>
    /// Compared with world-space distances. The split state also uses this value as the radius
    /// within which a release still counts as a tap.
    /// </summary>
    public PerPlatformFloat minimumSplitDragDist = new PerPlatformFloat(1);
    public PerPlatformFloat minimumShiftDragDist = new PerPlatformFloat(0.5f);
    public float splitTouchScaleDistance = 1.0f;

    [Tooltip("when using single touch pan / single touch split, this is how long before the pan 'kicks in'")]
    public float panHoldDelay = 0.5f;

    [Tooltip("How far the touch must travel to convert a single touch pan into a split.")]
    public float panToSplitDist = 0.5f;

    [Tooltip("If a second touch happens this many seconds after a split has started, it switches to pan mode.")]
    public float quickPanTouchTime = 0.4f;

    public bool allowUnsplits = true;
    public bool allowSplits = true;

    public bool allowShift = true;

    /// <summary>
    /// Time of the last accepted Escape press. Starting at -1 means the first press is always at
    /// least a second past it, so it is never debounced.
    /// </summary>
    float lastEscapeTime = -1;

    /// <summary>
    /// Set when RunSpeedup altered Time.timeScale, so ResetSpeedup only restores a scale this
    /// system changed.
    /// </summary>
    [NonSerialized]
    public bool changedTime = false;
    /// <summary>
    /// Latched true by a long hold or a firm press, and stays true until ResetSpeedup.
    /// </summary>
    [NonSerialized]
    public bool isSpeedingUp = false;
    /// <summary>
    /// Only true on the RunSpeedup call that started the speedup by pressure; split and shift
    /// states will not validate a drag on that frame.
    /// </summary>
    [NonSerialized]
    public bool isPressureSpeedingUp = false;

    /// <summary>
    /// Cleared by ResetSpeedup and set again only when DetectState sees a press under
    /// DoubleTouchPan. Once a hold becomes a split, shift or pan, speedup stays off until the next
    /// fresh touch.
    /// </summary>
    [NonSerialized]
    public bool canSpeedup = true;

    public PerPlatformBool allowHoldSpeedup = new PerPlatformBool(true);

    ///// Properties /////

    // True when the input system thinks that I'm splitting - even when animating.
    public bool IsSplitting {
        // While hold speedup is allowed, a split state that has not yet dragged far enough may
        // still be a speedup hold, so only a valid split counts. Otherwise, being in the split
        // state is enough.
        get {
            if(CurrentState == splitState) {
                if(allowHoldSpeedup) {
                    return splitState.IsValid;
                } else {
                    return true;
                }
            } else {
                return false;
            }
        }
    }

    public override void Start() {
        base.Start();

        // The state constructors read cameraController and splitManager from this system, so those
        // fields must be assigned before Start runs.
        splitState = new SplitInputState(this);
        panState = new PanInputState(this, cameraController);
        shiftState = new ShiftInputState(this);

        singleTouchPanState = new PanAltInputState(this);
        doubleTouchSplitState = new SplitAltInputState(this);

        if(debugMode) {
            SetState(new DebugInputState(this));
        }
    }

    public void SetEnabled(bool val, bool disableHandles = true) {
        if(logEnabledChanges) Debug.LogWarning("Input Enabled: "+val);
        var was = inputEnabled;

        InputEnabled = val;

        // Only an enabled-to-disabled transition resets speedup, so repeating a disable does
        // nothing more.
        if(inputEnabled == false && was == true) {
            // we're disabling
            if(splitManager.CurrentSplit != null && disableHandles) {
                var cs = splitManager.CurrentSplit;
                var lv = cs.lineVisuals;
                if(lv != null) {
                }
            }
            ResetSpeedup();
        } else if(inputEnabled == true && was == false
            && splitManager.CurrentSplit != null && disableHandles) {

            // we're enabling
            var cs = splitManager.CurrentSplit;
            var lv = cs.lineVisuals;
            if(lv != null) {
            }
        }
    }

    public override void LateUpdate() {
        base.LateUpdate();

        // Cross platform pause key
        if(Input.GetKeyDown(KeyCode.Escape)) {
            // only do escape if not on title
            if(GameController.instance.isTitle == false && GameController.instance.pauseButtonActive) {
                // check as a sanity check to prevent double fires?
                if(Time.time - lastEscapeTime > 0.6f || GameController.instance.isPaused) {
                    // Escape presses within 0.6 seconds of the last accepted one are ignored,
                    // unless the game is paused, so unpausing is never debounced.
                    GameController.instance.OnClickPause();
                    lastEscapeTime = Time.time;
                }
            }
        }

        if(currentState != null) {
            currentState.LateUpdate();
        }
    }

    protected override void DetectState() {
        if(splitManager != null) {
            // While the split animator is busy no new state is chosen, and the press is left
            // unhandled.
            if(splitManager.animator.IsBusy) {
                return;
            }
        }

        if(Globals.instance.controlType == ControlType.DoubleTouchPan) {
            if(touchOne.Pressed) {
                // A fresh press re-arms speedup and forgets any earlier time change.
                canSpeedup = true;

                changedTime = false;

                if(touchTwo.Pressed) {
                    // Had two touches, enter a 'pan' mode.
                    panState.Activate();
                } else {
                    // An unlocked current split is dragged by shifting. With no split, or a locked
                    // one, the touch starts a new split.
                    if(splitManager.CurrentSplit != null && splitManager.CurrentSplit.locked == false) {
                        // we're use a 'shift split' mode
                        shiftState.Activate(touchOne, touchOne.currentWorldPosition);
                    }else{
                        // Started a touch, but don't know what will become of it yet. Set that state.
                        splitState.Activate(touchOne, touchOne.currentWorldPosition);
                    }
                }
            }
        } else if(Globals.instance.controlType == ControlType.SingleTouchPan || Globals.instance.controlType == ControlType.SingleTouchPanDelayed) {
            if(touchOne.Pressed) {
                if(touchTwo.Pressed) {
                    // Pan mode...
                    doubleTouchSplitState.Activate(touchOne, touchTwo.WorldPosition);
                } else {
                    singleTouchPanState.Activate();
                }
            }
        }
    }

    public bool CanStartNewSplit {
        get {
            // Without a split manager, only allowSplits decides.
            return ((splitManager != null) ? splitManager.CanSplit : true) && allowSplits;
        }
    }

    public void LockSplitLine(bool val) {
        if(splitManager.CurrentSplit == null) {
            Debug.LogWarning("Something tried to lock the split, but no split exists!");
            return;
        }
        // Locking also dims the line visuals. A locked split makes DetectState choose splitting
        // over shifting.
        splitManager.CurrentSplit.locked = val;
        splitManager.CurrentSplit.lineVisuals.ShowEnabled(!val, 1f);
    }

    public void ToggleLockSplitLine() {
        if(splitManager.CurrentSplit != null) {
            LockSplitLine(!splitManager.CurrentSplit.locked);
        }
    }

    public void RunSpeedup(float pressTime, int touchIndex) {
        if(!canSpeedup) return;
        if(!allowHoldSpeedup) { return; }
        if(GameController.instance != null && GameController.instance.winning) { return; }

        var holdTime = Time.time - pressTime;

        // notify if pressure speedup is available
        var pressureAvailable = Input.touchPressureSupported;

        var pressure = 0f;
        if(pressureAvailable) {
            pressure = TouchUtil.TouchPressure(touchIndex);
            // A press harder than 0.7 after 0.1 seconds starts the speedup. Because isSpeedingUp
            // latches, isPressureSpeedingUp is set for that single call and cleared on the next.
            if(!isSpeedingUp && pressure > 0.7f && holdTime > 0.1f) {
                isSpeedingUp = true;
                this.isPressureSpeedingUp = true;
            } else {
                this.isPressureSpeedingUp = false;
            }
        } else {
            this.isPressureSpeedingUp = false;
        }


        // if input around thingy
        if(Time.timeScale != 0 && holdTime > 0.5f) {
            var hitting = speedupVisuals.hitCollider.OverlapPoint(TouchUtil.TouchWorldPosition(touchIndex, uiCamera, true));
            if(hitting) {
                isSpeedingUp = true;
            }
        }

        if(isSpeedingUp) {
            if(pressureAvailable) {
                // Pressure maps linearly: 0.8 gives 1.5 + 0.8 × 2.5 = 3.5.
                Time.timeScale = 1.5f + pressure * 2.5f;
                changedTime = true;
            } else {
                // Eases from 1 to 2 over hold times of 0.5 to 1.5 seconds. At 1 second InverseLerp
                // gives 0.5 and sin(π/4) ≈ 0.707, so the scale is about 1.71; past 1.5 seconds it
                // stays at 2.
                Time.timeScale = 1f + Mathf.Sin(Mathf.InverseLerp(0.5f, 1.5f, holdTime) * Mathf.PI * 0.5f) * 1f;
                changedTime = true;
            }
        }
    }

    public void ResetSpeedup() {
        canSpeedup = false;
        isSpeedingUp = false;
        isPressureSpeedingUp = false;
        // The time scale is only put back if this system changed it and the game is not stopped at
        // zero.
        if(changedTime && Time.timeScale != 0) {
            Time.timeScale = 1f;
        }
    }

    public void TapOnNearbyObject(Vector3 worldPos) {
        TapObjectSystem.TapNearbyObjects(worldPos);
    }
}
