/*
 * On each switch change, tweens the target's local rotation to an angle around Z, absolute or
 * relative. The tween updates in FixedUpdate with the configured ease.
 */
using UnityEngine;

public class PoweredRotation : Switchable
{
    public SuperSimpleTweenSettings tweenSettings;
    public Transform target;
    public float rotation;
    public bool isRelative;

    public override void OnSwitchChanged()
    {
        Go.to(target, tweenSettings.duration,
            Go.GetConfig
                .localRotation(Quaternion.AngleAxis(rotation, Vector3.forward), isRelative)
                .setUpdateType(GoUpdateType.FixedUpdate)
                .setEaseType(tweenSettings.easeType));
    }
}
