/*
 * One-finger camera pan for the single-touch control schemes. Activate starts the pan and its
 * zoom-in tween at once. In the delayed scheme a hold window follows, during which dragging far
 * enough or adding a second touch hands the gesture to the split-alt state. After the window,
 * Update moves the camera by each frame's drag. Releasing ends the pan, tweens back to the minimum
 * field of view and clears the system state.
 */
using UnityEngine;

public class PanAltInputState : BaseInputSystem.InputState {
    public CameraController cameraController = null;
    public InputSystem system = null;

    float delay;

    Vector3 lastScreenPos;

    bool isPanning = false;

    public PanAltInputState(InputSystem system) : base(system) {
        cameraController = system.cameraController;
        this.system = system;
    }

    public override void Activate() {
        system.SetState(this);

        system.touchOne.Activate();
        StartPan();

        // SingleTouchPan skips the window so the camera follows at once; a non-positive
        // panHoldDelay does the same in the delayed scheme.
        if(system.panHoldDelay <= 0f || Globals.instance.controlType == InputSystem.ControlType.SingleTouchPan) {
            delay = 0f;
        }else{
            delay = system.panHoldDelay;
        }
    }

    public override void Update() {
        if(delay > 0) {
            delay -= Time.deltaTime;

            // if delay still valid, still allow switch to double touch
            if(delay > 0f && touchOne.DistanceFromWorldPress >= system.panToSplitDist) {
                Debug.Log("panAlt switch to split because: touchTwo was Pressed");
                // switch to split mode
                system.doubleTouchSplitState.Activate(touchOne, touchOne.downWorldPosition);
                EndPan();
                return;
            }
        }

        // A second touch converts to a split at any time, even once panning has started.
        if(touchTwo.Pressed) {
            Debug.Log("panAlt switch to split because: touchTwo was Pressed");
            // switch to split mode
            system.doubleTouchSplitState.Activate(touchOne, touchOne.downWorldPosition);
            EndPan();
            return;
        }
        
        bool t1Released = system.touchOne.Released;
        if(t1Released) {
            EndPan();
            system.touchOne.Deactivate();
            system.SetState(null);
            return;
        }
        
        // The camera only follows the finger after the window has run out.
        if(delay <= 0) UpdatePan();
    }

    public override void LateUpdate() {
        system.touchOne.UpdateVisuals();
    }

    void StartPan() {
        // isPanning makes StartPan and EndPan run once per gesture, so tweens and camera callbacks
        // are not repeated.
        if(isPanning) return;
        isPanning = true;
        // UpdatePan turns both ends to world points each frame.
        lastScreenPos = touchOne.ScreenPosition;

        // zoom 'in' (contextually)
        Go.killAllTweensWithTarget(cameraController);
        
        Go.to(cameraController,
            cameraController.zoomStartTween.duration,
            cameraController.zoomStartTween.Config
            .floatProp("TargetFoV", cameraController.zoomFoV)
            );

        cameraController.OnStartPan();
    }

    void UpdatePan() {
        // update pan
        if(isPanning == false) return;

        var t1 = touchOne.ScreenPosition;

        // Both screen positions are projected through the current camera each frame. The delta is
        // therefore this frame's world movement under the finger, not an offset built up since the
        // press.
        Vector3 panDelta = system.GetWorldPoint(t1) - system.GetWorldPoint(lastScreenPos);
        panDelta.z = 0f;

        panDelta.x *= cameraController.panScaler;
        panDelta.y *= cameraController.panScaler;
        cameraController.AddPanShift(panDelta);

        if(cameraController.allowRotation) {
        }

        lastScreenPos = touchOne.ScreenPosition;
    }
    
    void EndPan() {
        if(isPanning == false) return;
        isPanning = false;
        cameraController.OnEndPan();

        Go.killAllTweensWithTarget(cameraController);
        
        Go.to(cameraController,
            cameraController.zoomEndTween.duration,
            cameraController.zoomEndTween.Config
                .floatProp("TargetFoV", cameraController.minFoV)
            );
    }
}
