using UnityEngine;

/// <summary>
/// Entered from the walk state when isStuck is set or when flipping still leaves the path blocked;
/// leaves only by going back to walk once the path ahead is clear.
/// </summary>
public class CritterStuckState : CritterAIState {
    private float enterTime = 0;
    private float timeout = 0;

    public CritterStuckState() { }
    public override void Enter() {
        dude.PlayIdleAnim();
        enterTime = Time.time;
        dude.FlipDirection();
        timeout = 0.5f; // So we don't see the critters flip if the critter is just way gone
    }
    public override void Update() {
        // This state is so the critter doesn't get confused when he encounters something weird, like a wall
        // No point in doing a bunch of steep-slope or edge checks when you are in the middle of a wall

        // First we ignore the state just for awhile so we don't see the critters get all jittery for a second after being flipped
        if (timeout > 0) {
            timeout -= Time.deltaTime;
            return;
        }

        dude.ClearSensors();
        // Probe the current heading first, and only try the reverse heading if that is blocked.
        dude.CheckSensors(dude.DirectionScaler);

        if (dude.IsPathClear()) {
            OnUnStuck();
        } else {
            // We are still stuck, try flipping
            dude.ClearSensors();
            dude.CheckSensors(dude.DirectionScaler * -1);
            if (dude.IsPathClear()) {
                // Re-probing the reverse side does not turn the critter, so it has to be flipped
                // here to face the clear side.
                dude.FlipDirection();

                // Wait before trying to get unstuck again, so the critter doesn't cycle through states back to back
                timeout = 0.5f;
            } else {
                // Both sides blocked: back off another half second before probing again instead of
                // checking every frame.
                timeout = 0.5f;
            }
        }
    }
    private void OnUnStuck() {
        dude.ClearSensors();
        dude.SetState(dude.walkState);
    }
}
