using UnityEngine;

/// <summary>
/// Falls with the fall animation at fallAnimSpeed. On touching ground or water it plays the landing
/// animation, faster the harder the impact (up to maxLandingImpactForce), then walks.
/// </summary>
public class CritterFallState : CritterAIState {
    private float impactSpeed;
    private bool landing;
    private float landTimeLeft;

    public CritterFallState() { }
    public override void Enter() {
        impactSpeed = 0;
        landing = false;
        dude.brent.PlayAnimation("fall", true, config.fallAnimSpeed);
    }
    public override void FixedUpdate() {
        if (landing) {
            return;
        }
        // The contact takes the speed away, so the fastest drop seen is the impact.
        impactSpeed = Mathf.Max(impactSpeed, -dude.body.velocity.y);
        if (dude.isOnGround || dude.isInWater) {
            landing = true;
            float impact = Mathf.Clamp01(impactSpeed / config.maxLandingImpactForce);
            float timeScale = 1f + impact * config.landingImpactAnimScaler;
            landTimeLeft = dude.brent.PlayAnimation("land", false, timeScale).Animation.Duration / timeScale;
        }
    }
    public override void Update() {
        if (!landing) {
            return;
        }
        landTimeLeft -= Time.deltaTime;
        if (landTimeLeft <= 0) {
            dude.ClearSensors();
            dude.SetState(dude.walkState);
        }
    }
}
