/*
 * Plays a sound on collisions that are hard enough and far enough apart in time. It passes the
 * sound a 0..1 value taken either from the impact speed or from a fixed setting.
 */
using UnityEngine;

public class TatNoiseOnCollision : MonoBehaviour
{
    public TatSoundObject AudioEvent;
    public float minMagnitude = 5f;
    public float minTriggerDelay = 0.5f;
    public bool staticOtputToggle;
    public float staticOutput = 1f;
    public bool graphDebugInfo;

    private float _lastCollision;

    void Update()
    {

    }

    protected void OnCollisionEnter(Collision col)
    {
        if (AudioEvent != null)
        {
            var magnitude = col.relativeVelocity.magnitude;

            if (graphDebugInfo)
            {
            }
            // Both gates must pass: the relative speed must be at least minMagnitude, and more
            // than minTriggerDelay seconds must have passed since the last sound. Because
            // _lastCollision starts at 0, a hit within the first minTriggerDelay seconds of play
            // is skipped.
            if (magnitude >= minMagnitude && Time.time - _lastCollision > minTriggerDelay)
            {
                //get output
                float val;
                if (!staticOtputToggle)
                {
                    val = magnitude;
                    // Uses a log scale over the speed above the threshold. With minMagnitude 5,
                    // speed 15 gives log10(1) = 0, speed 105 gives log10(10) = 1, and speed 24
                    // gives about 0.28. Any speed below 15 clamps to 0.
                    val = Mathf.Clamp01(Mathf.Log10((magnitude - minMagnitude) / 10));
                    if (TatManager.Instance.config.debugMode)
                        Debug.Log(AudioEvent.name + " triggered at a magnitude of " + magnitude + " / result: " + val);
                }
                else
                {
                    val = staticOutput;
                }
                //set parameter
                TatManager.PlaySound(AudioEvent, this.transform, val);

                // The timer is reset only when a sound actually plays.
                _lastCollision = Time.time;
            }
        }
    }
}
