/*
 * Split state for the single-touch schemes. Because validDistanceScaler is zero, every distance
 * passes the drag check, so the split becomes valid on its first update unless a pressure speedup
 * began that frame. A second touch while invalid does nothing here.
 */
using UnityEngine;

public class SplitAltInputState : SplitInputState {
    public InputSystem system = null;

    public SplitAltInputState(InputSystem system) : base(system) {
        validDistanceScaler = 0f;
        this.system = system;
    }

    public override void Activate(BaseInputSystem.TouchData primaryTouch, Vector3 anchorPos) {
        base.Activate(primaryTouch, anchorPos);

        Debug.Log("SplitAltInputState::Activate set anchor pos to "+anchorPos+". activate primary touch at "+primaryTouch.currentWorldPosition);

        this.anchorPos = anchorPos;
        
        primaryTouch.otherTouch.Activate(anchorPos, true);
        primaryTouch.Activate();
    }
    
    protected override void OnInvalidSecondTouch() {
    }
}
