using UnityEngine;

/// <summary>
/// A critter that kills enemies lunges at one that came close: it turns to it, plays its attack
/// and kills the enemy once it is within enemyKillRadius, then walks on when the attack is over.
/// </summary>
public class CritterAttackState : CritterAIState {
    private WalkyDude target;
    private float timeLeft;

    public CritterAttackState() { }
    public void Attack(WalkyDude target) {
        // One attack at a time; enemies keep reporting contact on every physics step.
        if (dude.currentState == this || target.isDead) {
            return;
        }
        this.target = target;
        dude.SetState(this);
    }
    public override void Enter() {
        dude.leftMotor = false;
        dude.rightMotor = false;
        dude.SetDirection(target.xform.position.x > dude.xform.position.x ? WalkyDude.Direction.Right : WalkyDude.Direction.Left);
        timeLeft = dude.brent.PlayAnimation("attack", false, 1f).Animation.Duration;
        dude.brent.SFXTrigger(dude.soundConfig.killEnemy);
        TryKill();
    }
    private void TryKill() {
        if (target.isDead) {
            return;
        }
        float reach = config.enemyKillRadius + target.radius + dude.extraAttackRadius;
        if (Vector2.Distance(dude.xform.position, target.xform.position) <= reach) {
            target.Die(WalkyDude.DeathType.Enemy);
        }
    }
    public override void Update() {
        TryKill();
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0) {
            dude.ClearSensors();
            dude.SetState(dude.walkState);
        }
    }
}
