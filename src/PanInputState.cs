/*
 * Two-finger camera gesture. Activation records both touch positions, their distance and angle,
 * and the camera's field of view and position. Each frame then applies pinch zoom against those
 * start values, pans by the midpoint's movement and, if allowed, rotates. Releasing either touch
 * ends the gesture, hides the critter tracker if the view changed noticeably, and hands the
 * tracked pan and rotation velocities to the camera controller.
 */
using UnityEngine;

public class PanInputState : BaseInputSystem.InputState {
    public CameraController cameraController = null;

    public bool throwVelocity = false;

    // Reused/recycled values
    Vector3 panStartPosOne, panStartPosTwo;
    Vector3 lastPanPosOne, lastPanPosTwo;

    /// <summary>
    /// Zoom is measured against the gesture's start, not the previous frame.
    /// </summary>
    float initialDistance;
    float initialAngle;

    float initialFoV;
    Vector3 initialCamPos;

    float lastFrameAngle;

    /// <summary>
    /// Becomes true once the pinch first exceeds the camera's minimum zoom distance and then stays
    /// true, so small later changes keep zooming.
    /// </summary>
    bool pastZoomThreshold;
    Vector3 lastRotationPoint;

    /// <summary>
    /// Receives each frame's pan delta; its Get value becomes the camera's throw velocity when the
    /// gesture ends.
    /// </summary>
    public VelocityTracker veloTracker = VelocityTracker.Create(3);
    public VelocityTracker rotationVeloTracker = VelocityTracker.Create(3);

    public PanInputState(BaseInputSystem system, CameraController cameraController) : base(system) {
        this.cameraController = cameraController;
    }
    
    public override void Activate() {
        // Only the main input system has a speedup to cancel.
        if(system is InputSystem) {
            (system as InputSystem).ResetSpeedup();
        }

        system.SetState(this);
        // Both touches are deactivated on entry, and this state reads their positions directly.
        system.touchOne.Deactivate();
        system.touchTwo.Deactivate();
        StartPan();
    }
    
    public override void Update() {
        // If either touch ended, we exit pan mode entirely
        var t1Released = touchOne.Released;
        var t2Released = touchTwo.Released;
        if(t1Released || t2Released) {
            EndPan();
            touchOne.Deactivate();
            touchTwo.Deactivate();
            system.SetState(null);
            return;
        }
        
        // Else if both touches are still active, we update the pan logic.
        UpdatePan();
    }
    
    public override void LateUpdate() {
        system.touchOne.UpdateVisuals();
        system.touchTwo.UpdateVisuals();
    }
    
    void StartPan() {
        // Start positions come from touch indices 0 and 1 through TouchUtil, not from the touch
        // objects.
        panStartPosOne = TouchUtil.TouchPosition(0);
        panStartPosTwo = TouchUtil.TouchPosition(1);
        
        lastPanPosOne = panStartPosOne;
        lastPanPosTwo = panStartPosTwo;
        
        initialDistance = Vector2.Distance(panStartPosOne, panStartPosTwo);
        initialAngle = ((Vector2)(panStartPosOne - panStartPosTwo)).VectorToRad();

        initialFoV = cameraController.targetFoV;
        initialCamPos = cameraController.xform.position;
        
        lastFrameAngle = initialAngle;
        pastZoomThreshold = false;
        

        cameraController.OnStartPan();
    }
    
    void UpdatePan() {
        Vector3 posOne = touchOne.currentPosition;
        Vector3 posTwo = touchTwo.currentPosition;


        // Distance changed... pinch/zoom behavior.
        float dist = Vector2.Distance(posOne, posTwo);
        float changedDist = dist - initialDistance;

        
        if(cameraController.allowZoom) {
            if(Mathf.Abs(changedDist) > cameraController.minimumZoomDist || pastZoomThreshold) {
                // changed zoom
                pastZoomThreshold = true;

                float factor = changedDist * cameraController.zoomScaler;

                // For example, a pinch from 200 to 260 pixels with zoomScaler 0.1 aims for
                // initialFoV + 6. ZoomToTarget is passed the gap between that aim and the current
                // target, so per-frame calls do not stack.
                float newFov = initialFoV+factor;

                // Find the zoom anchor point, which is currently in screen space
                Vector3 screenSpaceZoomPos = (touchOne.currentPosition + touchTwo.currentPosition) * 0.5f;

                cameraController.ZoomToTarget(newFov-cameraController.targetFoV, screenSpaceZoomPos);
            }
        }

        
        Vector3 worldPosOne = system.GetWorldPoint(posOne);
        Vector3 worldPosTwo = system.GetWorldPoint(posTwo);
        
        Vector3 lastWorldPosOne = system.GetWorldPoint(lastPanPosOne);
        Vector3 lastWorldPosTwo = system.GetWorldPoint(lastPanPosTwo);
        
        Vector3 worldCenter = (worldPosOne + worldPosTwo) * 0.5f;

        Vector3 lastWorldCenter = (lastWorldPosOne + lastWorldPosTwo) * 0.5f;
        
        // The pan follows the fingers' midpoint. Last positions are reprojected through the
        // current camera, so the delta is this frame's world movement.
        Vector3 panDelta = worldCenter - lastWorldCenter;
        panDelta.z = 0f;

        panDelta.x *= cameraController.panScaler;
        panDelta.y *= cameraController.panScaler;
        veloTracker.AddValue(panDelta);
        cameraController.AddPanShift(panDelta);

        if(cameraController.allowRotation) {
            float angle = ((Vector2)(posOne - posTwo)).VectorToRad();
            // DeltaAngle(current, previous) gives previous minus current. If the fingers turn
            // +10°, the camera turns −10° about the midpoint, so the scene appears to turn with
            // them.
            float angularChange = Mathf.DeltaAngle(angle * Mathf.Rad2Deg, lastFrameAngle * Mathf.Rad2Deg);

            lastFrameAngle = angle;

            Camera cam = system.worldCamera;

            cam.transform.RotateAround(worldCenter, Vector3.forward, angularChange);


            rotationVeloTracker.AddValue(new Vector3(angularChange, 0, 0));

            lastRotationPoint = worldCenter;
        }
        
        lastPanPosOne = posOne;
        lastPanPosTwo = posTwo;
    }
    
    void EndPan() {
        // hide pan thing
        // if we pinched 'out', hide
        // if we panned 'out', hide
        var changedFoV = cameraController.targetFoV - initialFoV;
        var camChange = cameraController.xform.position - initialCamPos;

        // The view counts as changed after more than 5 field-of-view units or 0.5 world units of
        // camera movement since the gesture began.
        if(Mathf.Abs(changedFoV) > 5f || camChange.magnitude > 0.5f) {
            // hide pan indicator
            if(GameController.instance.critterTracker != null) {
                GameController.instance.critterTracker.Disable();
            }
        }

        cameraController.OnEndPan();

        cameraController.throwVelocity = veloTracker.Get;
        cameraController.throwRotation = rotationVeloTracker.Get.x;
	}
}
