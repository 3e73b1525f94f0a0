/*
 * A level-select input driver that only pans. Two held touches start the two-finger pan state, and
 * a fresh single press starts the single-touch pan state, which is given the two-finger state.
 */
using UnityEngine;

public class LevelSelectInputSystem : BaseInputSystem {
    public CameraController cameraController = null;

    public PanInputState doubleTouchPanState = null;
    public SingleTouchPanState singleTouchPanState = null;
    
    public override void Start() {
        base.Start();
        doubleTouchPanState = new PanInputState(this, cameraController);
        singleTouchPanState = new SingleTouchPanState(this, cameraController, doubleTouchPanState);
    }

    protected override void DetectState() {
        if(touchOne.IsTouching && touchTwo.IsTouching) {
            doubleTouchPanState.Activate();
        }else if(touchOne.Pressed) {
            singleTouchPanState.Activate();
        }
    }
}
