/*
 * Non-component form of the movement-to-sound mapping. The owner calls Init with a start position,
 * then Update each frame with the current position and a sound instance. Reset clears the
 * smoothing state. Clone gives each user its own memberwise copy of settings and state.
 */
using UnityEngine;
using System;


[Serializable]
public class SoundSpeedModifier
{
    public bool smooth;
    public float scaler = 1;
    public float smoothTimeAccel = 0.5f;
    public float smoothTimeDecel = 0.5f;
    public float min = 0f;
    public float max = 1f;

    [InspectorReadOnly]
    public float value = 0;

    private Vector3 lastPosition;
    private Transform xform;

    private float smoothVelocity;
    private float smoothedDelta;


    public SoundSpeedModifier Clone()
    {
        return MemberwiseClone() as SoundSpeedModifier;
    }


    public void Init(Vector3 currentPosition)
    {
        lastPosition = currentPosition;
    }

    public void Update(Vector3 currentPosition, TatInstance soundInstance)
    {
        Vector3 newPos = currentPosition;
        Vector3 deltaPos = newPos - lastPosition;
        float useDelta;

        if (smooth)
        {
            float smoothTime = (deltaPos.magnitude < smoothedDelta) ? smoothTimeDecel : smoothTimeAccel;
            smoothVelocity = MathUtil.FixVelo(smoothVelocity);
            smoothedDelta = Mathf.SmoothDamp(smoothedDelta, deltaPos.magnitude, ref smoothVelocity, smoothTime);
            useDelta = smoothedDelta;
        }
        else
        {
            useDelta = deltaPos.magnitude;
        }

        // Clamped to 0-1 first, then to max and min. With min 0.2 and max 0.8, a raw 0.05 gives
        // 0.2 and 0.9 gives 0.8.
        value = Mathf.Clamp01(useDelta * scaler);

        if (value > max)
        {
            value = max;
        }

        if (value < min)
        {
            value = min;
        }

        // soundInstance must be non-null here, since it is written without a check.
        soundInstance.InputParameter01 = value;
        lastPosition = newPos;
    }

    /// <summary>
    /// Only the smoothing state is cleared; lastPosition is kept, so Init is needed to re-base
    /// after a jump.
    /// </summary>
    public void Reset()
    {
        smoothVelocity = 0;
        smoothedDelta = 0;
    }
}
