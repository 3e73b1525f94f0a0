/*
 * Shows each touch's visuals instantly on press, moves them with the touch in LateUpdate, and
 * hides them on release; Activate installs this state on the system.
 */
using UnityEngine;

public class DebugInputState : BaseInputSystem.InputState {

    public DebugInputState(InputSystem system) : base (system){
    }

    public override void Activate ()
    {
        system.SetState(this);
    }

    public override void Update ()
    {
        if(touchTwo.Pressed)
        {
            // A zero tween duration makes the visuals appear at the touch position without
            // animating in.
            touchTwo.visuals.activateTween.duration = 0;
            system.touchTwo.Activate();
        }
        
        if(touchOne.Pressed)
        {
            touchOne.visuals.activateTween.duration = 0;
            system.touchOne.Activate();
        }

        if(touchTwo.Released)
        {
            system.touchTwo.Deactivate();
        }

        if(touchOne.Released)
        {
            system.touchOne.Deactivate();
        }
    }

    public override void LateUpdate ()
    {
        // Positions follow the live touch because UpdateVisuals reads WorldPosition rather than
        // stored data.
        if(touchOne.IsTouching){
            system.touchOne.UpdateVisuals();
        }

        if(touchTwo.IsTouching){
            system.touchTwo.UpdateVisuals();
        }
    }
}
