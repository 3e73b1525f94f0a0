using UnityEngine;

/// <summary>
/// Jumps off an edge with the config's jump force and walks on once the critter is back on ground
/// or in water. Dropping faster than fallVelocity hands over to the fall state; a critter already
/// dropping below edgeJumpThreshold when the jump would start just falls.
/// </summary>
public class CritterJumpState : CritterAIState {
    private const float GROUND_GRACE_TIME = 0.5f;

    private bool launched;
    private bool leftGround;
    private float airTime;

    public CritterJumpState() { }
    public override void Enter() {
        launched = false;
        leftGround = false;
        airTime = 0;
        PlayLaunchAnim();
    }
    protected virtual void PlayLaunchAnim() {
        dude.brent.PlayAnimation("jump", false, 1f);
        dude.brent.SFXTrigger(dude.soundConfig.jump);
    }
    protected virtual void Launch() {
        if (dude.body.velocity.y < config.edgeJumpThreshold) {
            dude.SetState(dude.fallState);
            return;
        }
        dude.Jump(dude.DirectionScaler);
    }
    protected virtual void UpdateAirborne() {
        if (-dude.body.velocity.y > config.fallVelocity) {
            dude.SetState(dude.fallState);
        }
    }
    protected virtual void Land() {
        dude.ClearSensors();
        dude.SetState(dude.walkState);
    }
    public override void FixedUpdate() {
        // Forces go in on the physics step.
        if (!launched) {
            launched = true;
            Launch();
        } else if (!dude.isOnGround && !dude.isInWater) {
            leftGround = true;
        }
    }
    public override void Update() {
        if (!launched) {
            return;
        }
        airTime += Time.deltaTime;
        // The ground sensors still see the take-off ground for a moment, so landing counts only
        // after the critter has been in the air, or after a grace time if it never left.
        if ((dude.isOnGround || dude.isInWater) && (leftGround || airTime > GROUND_GRACE_TIME)) {
            Land();
        } else if (leftGround) {
            UpdateAirborne();
        }
    }
}
