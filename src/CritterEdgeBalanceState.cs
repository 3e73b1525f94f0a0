using UnityEngine;

/// <summary>
/// Teeters at an edge the critter cannot get past. It walks on if ground turns up ahead (the
/// player moved the terrain), otherwise it turns around after edgeBalanceWait seconds.
/// </summary>
public class CritterEdgeBalanceState : CritterAIState {
    private float timeLeft;

    public CritterEdgeBalanceState() { }
    public override void Enter() {
        dude.leftMotor = false;
        dude.rightMotor = false;
        // Stop at the edge rather than sliding over it.
        dude.body.velocity = new Vector2(0, dude.body.velocity.y);
        dude.brent.PlayAnimation("teeter", true, 1f);
        dude.brent.SFXTrigger(dude.soundConfig.teeter);
        timeLeft = dude.edgeBalanceWait;
    }
    public override void Update() {
        if (!dude.dropoffSensor) {
            dude.SetState(dude.walkState);
            return;
        }
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0) {
            dude.FlipDirection();
            dude.ClearSensors();
            dude.SetState(dude.walkState);
        }
    }
}
