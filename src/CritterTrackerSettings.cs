/*
 * Shared tuning asset for CritterTracker. Resume speeds are per-second rates at which its scaler
 * returns to 1, lockout times are in seconds, and the maximum sizes cap the target rect in world
 * units.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CritterTrackerSettings", menuName = "SplitterCritters/CritterTrackerSettings", order = 6)]
public class CritterTrackerSettings : ScriptableObject
{
    public float scalerDefaultStopSpeed = 1;
    public float scalerDefaultResumeSpeed = 1;
    public float scalerPanResumeSpeed = 1;
    public float scalerShiftResumeSpeed = 1;

    public float inputLockoutTime = 0.3f;
    
    [Tooltip("How long it takes for the system to resume activity after the player pans ")]
    public float panInputLockoutTime = 1;
    public float maxTargetWidth = 40;
    public float maxTargetHeight = 30;
}
