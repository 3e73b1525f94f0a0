/*
 * Drives two sound instances and one named RTPC from Inspector values. The RTPC is set through
 * TatRtpcDict only when its value changes, and inputParameter is copied into both assigned
 * instances every frame.
 */
using UnityEngine;

public class TatSoundCaster : MonoBehaviour
{
    [Header("sounds")]
    public TatSoundObject sound01;
    public TatSoundObject sound02;
    [HideInInspector]
    public TatInstance soundInstance01;
    [HideInInspector]
    public TatInstance soundInstance02;
    public bool forceReparent;
    [Header("dynamics")]
    [Range(0,1)]
    public float inputParameter;
    public string rtpcName;
    [Range(0, 1)]
    public float rtpcValue;
    private float lastRtpcVal;

    public void Update()
    {
        // lastRtpcVal starts at 0, so a value left at 0 is never sent until it changes.
        if(lastRtpcVal != rtpcValue)
        {
            lastRtpcVal = rtpcValue;
            TatRtpcDict.SetValue(rtpcName, rtpcValue);
        }

        if (soundInstance01 != null)
        {
            soundInstance01.InputParameter01 = inputParameter;
        }
        if (soundInstance02 != null)
        {
            soundInstance02.InputParameter01 = inputParameter;
        }
    }
}
