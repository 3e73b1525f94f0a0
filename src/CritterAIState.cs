using UnityEngine;

/// <summary>
/// Base of the critter behaviours. Each WalkyDude owns its states, hands itself over through
/// SetDude, and runs the current state's updates from its own; states change through
/// WalkyDude.SetState.
/// </summary>
public class CritterAIState {
    protected WalkyDude dude;
    protected WalkyDudeConfig config;

    public void SetDude(WalkyDude dude) {
        this.dude = dude;
        this.config = dude.config;
    }
    public virtual void Enter() { }
    public virtual void Exit() { }
    public virtual void ReEnter() { }
    public virtual void Update() { }
    public virtual void FixedUpdate() { }
    public virtual void LateUpdate() { }
}
