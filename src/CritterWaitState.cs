/*
 * Holds the critter in a looping idle animation until time runs down, then calls callback once and
 * clears it.
 */
using System;
using UnityEngine;

public class CritterWaitState : CritterAIState {
    public float time;
    public Action callback;

    public CritterWaitState() { }
    public override void Enter() {
        dude.brent.PlayAnimation("idle", true, 1.5f);
    }
    public override void Update() {
        // If time is zero or below when this state runs, nothing counts down and callback never
        // fires.
        if (time > 0) {
            time -= Time.deltaTime;
            if (time <= 0) {
                time = 0;
                if (callback != null) {
                    callback();
                    callback = null;
                } else {
                    Debug.LogWarning("Critter stuck in wait state. Probably shouldn't happen.");
                }
            }
        }
    }
}
