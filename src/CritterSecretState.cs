using UnityEngine;

/// <summary>
/// The reward for tapping a critter a hundred times: it stops and dances for a while, then goes
/// back to whatever it was doing.
/// </summary>
public class CritterSecretState : CritterAIState {
    private const float DANCE_TIME = 3f;
    private CritterAIState previousState;
    private float timeLeft;

    public CritterSecretState() { }
    public void ActivateSecret() {
        previousState = dude.currentState;
        dude.SetState(this);
    }
    public override void Enter() {
        dude.leftMotor = false;
        dude.rightMotor = false;
        dude.brent.PlayAnimation("celebrate", true, 2f);
        dude.brent.SFXTrigger(dude.soundConfig.celebrate);
        timeLeft = DANCE_TIME;
    }
    public override void Update() {
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0) {
            dude.SetState(previousState);
        }
    }
}
