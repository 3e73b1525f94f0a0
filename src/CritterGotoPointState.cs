using System;
using UnityEngine;

/// <summary>
/// Walks the critter along x to targetPos at speedScaler times its speed, then stops idle and calls
/// onComplete once. Used for scripted walks such as the mothership bridge.
/// </summary>
public class CritterGotoPointState : CritterAIState {
    private const float ARRIVE_DISTANCE = 0.1f;

    public Vector3 targetPos;
    public float speedScaler = 1f;
    public Action onComplete;

    private bool arrived;
    private float oldSpeedScaler;

    public CritterGotoPointState() { }
    public override void Enter() {
        arrived = false;
        oldSpeedScaler = dude.customSpeedScaler;
        dude.customSpeedScaler = speedScaler;
        dude.SetDirection(targetPos.x >= dude.xform.position.x ? WalkyDude.Direction.Right : WalkyDude.Direction.Left);
        dude.brent.PlayAnimation("walk", true, speedScaler);
        dude.ClearSensors();
    }
    public override void Update() {
        if (arrived) {
            return;
        }
        float dx = targetPos.x - dude.xform.position.x;
        // Passing the target also counts, so a fast critter does not turn back and forth.
        if (Mathf.Abs(dx) <= ARRIVE_DISTANCE || Mathf.Sign(dx) != dude.DirectionScaler) {
            arrived = true;
            dude.leftMotor = false;
            dude.rightMotor = false;
            dude.body.velocity = new Vector2(0, dude.body.velocity.y);
            dude.PlayIdleAnim();
            if (onComplete != null) {
                onComplete();
            }
            return;
        }
        dude.leftMotor = dude.direction == WalkyDude.Direction.Left;
        dude.rightMotor = dude.direction == WalkyDude.Direction.Right;
    }
    public override void Exit() {
        dude.customSpeedScaler = oldSpeedScaler;
        dude.leftMotor = false;
        dude.rightMotor = false;
    }
}
