using UnityEngine;

/// <summary>
/// Holds the critter still on a level start animation until GameController calls OnLevelStart;
/// the critter then begins the level after a random stagger of up to critterRandomIntroDelay.
/// </summary>
public class CritterLevelStartState : CritterAIState {
    private bool started;
    private float delay;
    private bool animInWater;

    public CritterLevelStartState() { }
    public override void Enter() {
        started = false;
        dude.leftMotor = false;
        dude.rightMotor = false;
        PlayStartAnim();
    }
    private void PlayStartAnim() {
        // Water is only known after the first physics steps, so the animation is picked again
        // when the critter turns out to start in water.
        animInWater = dude.isInWater;
        string[] anims = animInWater ? dude.levelStartWaterAnims : dude.levelStartAnims;
        string anim = anims != null && anims.Length > 0 ? anims[Random.Range(0, anims.Length)] : dude.defaultLevelStartAnim;
        dude.brent.PlayAnimation(anim, true, 1f);
    }
    public void OnLevelStart() {
        started = true;
        delay = Random.Range(0f, Globals.instance.critterRandomIntroDelay);
    }
    public override void Update() {
        if (!started) {
            if (animInWater != dude.isInWater) {
                PlayStartAnim();
            }
            return;
        }
        delay -= Time.deltaTime;
        if (delay <= 0) {
            dude.BeginLevel();
        }
    }
}
