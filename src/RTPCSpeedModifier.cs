/*
 * Feeds how far this transform moved since the last frame, optionally smoothed and scaled, into a
 * sound instance's 0-1 input parameter.
 */
using UnityEngine;

public class RTPCSpeedModifier : MonoBehaviour {
    public TatInstance soundInstance;
    public string rtpcValueName;
    public float scaler = 1;
    public bool smooth;
    public float smoothTimeAccel = 0.5f;
    public float smoothTimeDecel = 0.5f;
    [InspectorReadOnly]
    public float value = 0;

    private Vector3 lastPosition;
    private Transform xform;

    private float smoothVelocity;
    private float smoothedDelta;


    void Awake()
    {
        xform = transform;
        lastPosition = xform.position;
    }

    void OnEnable()
    {
        // Resetting on enable stops the time spent disabled from counting as one large jump.
        lastPosition = xform.position;
    }

    void LateUpdate()
    {
        Vector3 newPos = xform.position;
        Vector3 deltaPos = newPos - lastPosition;
        float useDelta;

        if (smooth)
        {
            // The decel time applies while the new delta is below the smoothed value and the accel
            // time otherwise, so rises and falls can settle at different rates.
            float smoothTime = (deltaPos.magnitude < smoothedDelta) ? smoothTimeDecel : smoothTimeAccel;
            smoothVelocity = MathUtil.FixVelo(smoothVelocity);
            smoothedDelta = Mathf.SmoothDamp(smoothedDelta, deltaPos.magnitude, ref smoothVelocity, smoothTime);
            useDelta = smoothedDelta;
        }
        else
        {
            useDelta = deltaPos.magnitude;
        }
        // This is distance per frame, not per second. With scaler 10, a 0.05 unit move gives 0.5,
        // and 0.1 or more clamps to 1.
        value = Mathf.Clamp01(useDelta * scaler);

        if (soundInstance != null)
        {
            soundInstance.InputParameter01 = value;
        }
        lastPosition = newPos;
    }
}
