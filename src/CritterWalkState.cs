/*
 * Drives a walking or swimming critter. Each frame it scales the looping animation to body speed
 * and sets the left or right motor from its facing. It turns around on bumps or steep slopes. At
 * an edge dropoff it hands control to the gap-hop, jump or edge-balance state, or simply turns. A
 * walker slows down when another walker with the same direction and maxSpeed is close ahead.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class CritterWalkState : CritterAIState {
    /// <summary>
    /// When set, the next RefreshAnimation puts the track at trackTime instead of a random offset,
    /// then clears the flag so this happens only once.
    /// </summary>
    public bool forceTrackTime = false;
    public float trackTime = 0;

    public CritterWalkState() { }
    public override void Enter() {
        RefreshAnimation();

        dude.ClearSensors();
    }
    public void RefreshAnimation() {
        string animName = dude.isInWater ? dude.swimAnimName : "walk";

        dude.brent.PlayAnimation(animName, true, 1f);
        
        // Randomize animation timing a bit
        if (forceTrackTime) {
            forceTrackTime = false;
            TrackEntry track = dude.brent.state.GetCurrent(0);
            if (track != null) {
                track.Time = trackTime;
            }
        } else {
            TrackEntry track = dude.brent.state.GetCurrent(0);
            if (track != null) {
                // Adds a random fraction of one clip length, so critters that start walking
                // together don't move in step.
                track.Time += UnityEngine.Random.value * track.Animation.Duration;
            }
        }

        UpdateAnimation();
    }
    public override void Update() {
        UpdateAnimation();

        // Motors start each frame switched off and only UpdateMotors turns one back on, so every
        // early return below leaves the critter unpowered for that frame.
        dude.leftMotor = false;
        dude.rightMotor = false;
        
        if (dude.isStuck) {
            dude.ClearSensors();
            dude.SetState(dude.stuckState);
            return;
        }

        // Don't bother doing edge and steepslope checks when not on ground, we are in air.
        // Not in water tho
        if (!dude.isOnGround && !dude.isInWater) {
            return;
        }

        // A slope turnaround needs the steep-slope count to reach the configured frame threshold;
        // a gap the critter can hop cancels it.
        bool slopeBasedTurnaround = dude.steepSlopeSensorCount >= config.steepSlopeSensorFrameThreshold;
        if (slopeBasedTurnaround && dude.canHopGaps && dude.CanHopGap()) {
            slopeBasedTurnaround = false;
        }

        if (dude.bumpSensor || slopeBasedTurnaround) {
            dude.ClearSensors();
            dude.FlipDirection();
            // After flipping, the sensors are read again in the new direction; if that way is
            // blocked too, the critter goes to the stuck state.
            dude.CheckSensors(dude.DirectionScaler);
            if (!dude.IsPathClear()) {
                dude.SetState(dude.stuckState);
                return;
            }
        }

        PreventCritterOverlap();
        UpdateMotors();

        // Turn around if you aren't just boppity bopping along
        if (dude.dropoffSensorCount >= config.edgeSensorFrameThreshold && dude.checkEdgeDropoffs) {
            if (dude.canHopGaps && dude.CanHopGap()) {
                dude.SetState(dude.gapHopState);
            } else if (dude.jumpOffEdges) {
                dude.SetState(dude.jumpState);
            } else if (dude.isInWater || dude.CanDoCannonBall()) {
                dude.SetState(dude.gapHopState);
            } else if (dude.canEdgeBalance) {
                // Thou shalt not pass, fear my waiting 
                dude.SetState(dude.edgeBalanceState);
            } else {
                dude.FlipDirection();
                UpdateMotors();
            }
        }
    }
    private void UpdateMotors() {
        dude.leftMotor = dude.direction == WalkyDude.Direction.Left;
        dude.rightMotor = dude.direction == WalkyDude.Direction.Right;
    }
    private void UpdateAnimation() {
        var current = dude.brent.state.GetCurrent(0);
        if (current != null) {
            float tapSpeedup = dude.tapSpeedScaler > 1 ? dude.tapAnimSpeedup : 1f;
            // Animation speed is body speed times animationWalkScaler, capped at
            // animationWalkScalerMAX. The result is multiplied by tapAnimSpeedup only while
            // tapSpeedScaler is above 1. For example, speed 2, scaler 0.5 and max 1.5 give min(1,
            // 1.5) = 1.
            current.TimeScale = Mathf.Min(dude.body.velocity.magnitude * dude.animationWalkScaler, dude.animationWalkScalerMAX) * tapSpeedup;
        }
    }
    public override void FixedUpdate() {
        if (dude.hopSensor) {
            dude.Hop(dude.DirectionScaler);
        }
    }
    /// <summary>
    /// Sets overlapSpeedScaler to config.overlapSlowdown when another walking critter qualifies. It
    /// must share this critter's direction and maxSpeed, and lie on the side this critter faces,
    /// within range. The range check compares squared distance directly with
    /// config.overlapDistance. With no such critter, the scaler goes back to 1.
    /// </summary>
    private void PreventCritterOverlap() {
        var list = ObjectRegistry.friendlyCritters;
        for (int i = 0; i < list.Count; i++) {
            WalkyDude otherDude = list[i];
            if (otherDude == dude) continue;
            if (otherDude.direction != dude.direction) continue;
            if (otherDude.currentState != otherDude.walkState) continue;
            if (otherDude.maxSpeed != dude.maxSpeed) continue;
            Vector2 diff = (Vector2)(otherDude.xform.position - dude.xform.position);
            if (diff.sqrMagnitude > config.overlapDistance) continue;
            if (diff.x > 0 && dude.DirectionScaler < 0) continue;
            if (diff.x < 0 && dude.DirectionScaler > 0) continue;
            // When two critters share the same x and the other one is already slowed, this one
            // keeps full speed, so they don't slow each other.
            if (diff.x == 0 && otherDude.overlapSpeedScaler < 1) break;
            dude.overlapSpeedScaler = config.overlapSlowdown;
            return;
        }
        dude.overlapSpeedScaler = 1;
    }
}
