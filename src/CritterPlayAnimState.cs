using UnityEngine;

/// <summary>
/// Stands still and plays one animation. Given a next state, it enters that state once the
/// animation has played through; a looping or open-ended play stays until something else
/// changes the state.
/// </summary>
public class CritterPlayAnimState : CritterAIState {
    private string animName;
    private bool loop;
    private CritterAIState nextState;
    private float timeLeft;

    public CritterPlayAnimState() { }
    public void PlayAnim(string animName, CritterAIState nextState) {
        this.animName = animName;
        this.loop = false;
        this.nextState = nextState;
        dude.SetState(this);
    }
    public void PlayAnim(string animName, bool loop) {
        this.animName = animName;
        this.loop = loop;
        this.nextState = null;
        dude.SetState(this);
    }
    public override void Enter() {
        dude.leftMotor = false;
        dude.rightMotor = false;
        timeLeft = dude.brent.PlayAnimation(animName, loop, 1f).Animation.Duration;
    }
    public override void ReEnter() {
        // A new request while already playing restarts with the new animation.
        Enter();
    }
    public override void Update() {
        if (nextState == null) {
            return;
        }
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0) {
            dude.SetState(nextState);
        }
    }
}
