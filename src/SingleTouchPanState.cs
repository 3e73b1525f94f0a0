/*
 * Pans the camera with one finger. Activate makes this the current state, turns on touch one and
 * records its screen position. Each Update then moves the camera by the world-space change since
 * the previous frame, scaled by panScaler. A second touch hands control to the double-touch state
 * passed to the constructor. Releasing touch one ends the pan and gives the tracked velocity to
 * the camera as throw.
 */
using UnityEngine;


/// <summary>
/// Does a simple pan movement, but only with a single touch.
/// </summary>
public class SingleTouchPanState : BaseInputSystem.InputState {
    public CameraController cameraController = null;
    public BaseInputSystem.InputState doubleTouchState = null;
    
    Vector3 lastScreenPos;

    bool isPanning = false;

    /// <summary>
    /// Gathers each frame's pan delta; only EndPan(true) hands its value to the camera.
    /// </summary>
    VelocityTracker veloTracker = VelocityTracker.Create(2);

    public SingleTouchPanState(BaseInputSystem system, CameraController cameraController, BaseInputSystem.InputState doubleTouchState) : base(system) {
        this.cameraController = cameraController;
        this.doubleTouchState = doubleTouchState;
        this.system = system;
    }

    public override void Activate() {
        system.SetState(this);
        system.touchOne.Activate();
        StartPan();
    }

    public override void Abort() {
        if(isPanning) {
            // Aborting never passes on throw velocity.
            EndPan(false);
        }
    }

    public override void Update() {
        if(touchTwo.Pressed) {
            // Stops without throw so the two-finger pan starts from rest.
            EndPan(false);
            doubleTouchState.Activate();
            return;
        }

        if(touchOne.Released) {
            EndPan(true);
            system.SetState(null);
            return;
        }
        
        UpdatePan();
    }
    
    public override void LateUpdate() {
    }

    void StartPan() {
        // This guard stops a repeated Activate from calling OnStartPan twice.
        if(isPanning) return;
        isPanning = true;
        lastScreenPos = touchOne.ScreenPosition;

        cameraController.OnStartPan();
    }

    void UpdatePan() {
        // update pan
        if(isPanning == false) return;

        var t1 = touchOne.ScreenPosition;

        // Both points go through this frame's camera, so the delta is the finger's own motion
        // rather than the camera's shift.
        Vector3 panDelta = system.GetWorldPoint(t1) - system.GetWorldPoint(lastScreenPos);
        panDelta.z = 0f;

        panDelta.x *= cameraController.panScaler;
        panDelta.y *= cameraController.panScaler;
        veloTracker.AddValue(panDelta);

        cameraController.AddPanShift(panDelta);

        lastScreenPos = touchOne.ScreenPosition;
    }
    
    void EndPan(bool throwVelocity = true) {
        if(isPanning == false) return;
        isPanning = false;
        
        cameraController.OnEndPan();

        if(throwVelocity) {
            cameraController.throwVelocity = veloTracker.Get;
        }
    }
}
