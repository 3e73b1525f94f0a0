using UnityEngine;

/// <summary>
/// A rolling critter tumbles freely with its rotation unlocked. Once it has rested on the ground
/// for stuckWaitTime it gets up: upright, rotation locked again, walking if the level has started
/// and waiting for the start otherwise.
/// </summary>
public class CritterRagdollState : CritterAIState {
    private RigidbodyConstraints2D oldConstraints;
    private float restTime;

    public CritterRagdollState() { }
    public override void Enter() {
        dude.isRolling = true;
        dude.leftMotor = false;
        dude.rightMotor = false;
        oldConstraints = dude.body.constraints;
        dude.body.constraints = RigidbodyConstraints2D.None;
        dude.PlayIdleAnim();
        restTime = 0;
    }
    public override void Update() {
        // stuckThreshold is compared against a squared speed, as in the stuck detection.
        if (dude.isOnGround && dude.body.velocity.sqrMagnitude < config.stuckThreshold) {
            restTime += Time.deltaTime;
        } else {
            restTime = 0;
        }
        if (restTime >= config.stuckWaitTime) {
            dude.skipBeginLevelStateChange = false;
            dude.brent.SFXTrigger(dude.soundConfig.getup);
            dude.SetState(GameController.instance.HasLevelStarted ? (CritterAIState)dude.walkState : dude.levelStartState);
        }
    }
    public override void Exit() {
        dude.isRolling = false;
        dude.body.constraints = oldConstraints;
        dude.xform.localRotation = Quaternion.identity;
    }
}
