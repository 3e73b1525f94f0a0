using UnityEngine;

/// <summary>
/// Hops over a gap (or into water) with the config's gap hop force, boosted by the height of the
/// landing ground, and lands straight into the walk animation at hopAnimSyncTime.
/// </summary>
public class CritterGapHopState : CritterJumpState {
    public CritterGapHopState() { }
    protected override void PlayLaunchAnim() {
        dude.brent.PlayAnimation(dude.hopAnimName, false, dude.hopAnimTimeScale);
        dude.brent.SFXTrigger(dude.soundConfig.hop);
    }
    protected override void Launch() {
        // Same landing probe as WalkyDude.CanHopGap: straight down at the far side of the gap.
        float r = dude.circleCollider.radius;
        Vector3 pos = dude.xform.position;
        RaycastHit2D hit = Physics2D.Raycast(pos.AddX(config.gapHopDistance * dude.DirectionScaler).AddY(r), Vector2.down, r * 4.2f, config.layerMask.value);
        dude.gapHopYdelta = hit.collider != null ? hit.point.y - pos.y : 0f;
        dude.GapHop(dude.DirectionScaler);
    }
    protected override void UpdateAirborne() {
        // A hop stays a hop until it lands.
    }
    protected override void Land() {
        dude.walkState.forceTrackTime = true;
        dude.walkState.trackTime = dude.hopAnimSyncTime;
        base.Land();
    }
}
