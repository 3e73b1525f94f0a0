using UnityEngine;
public class PowerCycler : MonoBehaviour, IPowerSource {
    public AnimationCurve powerCycle;
    public float speed = 1f;
    private bool hasPower;
    private float startTime;

    void Awake() {
        startTime = Time.time;
    }

    void Update() {
        // Samples the curve at elapsed seconds times speed (1.5 s at speed 2 samples 3); 0.5 or
        // more counts as powered.
        hasPower = powerCycle.Evaluate((Time.time - startTime) * speed) >= 0.5f;
    }

    public bool HasPower() {
        return hasPower;
    }
}
