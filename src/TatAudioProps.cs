/*
 * Holds serializable sound settings in small classes: per-clip audio shaping with clamped pitch,
 * volume randomization and filter values; container playback choices; RTPC bindings that map a
 * game parameter through a curve; AudioSource setup flags; and spatial settings. The classes only
 * carry data, and the code that reads them lies elsewhere. Unity serializes the private backing
 * fields, so Inspector edits write them directly, while code that goes through the properties gets
 * clamped values.
 */
using UnityEngine;

[System.Serializable]
public class TatAudioProp
{
    [SerializeField]
    private bool _clipLooping = false;
    public bool Looping { get { return _clipLooping; } set { _clipLooping = value; } }

    [SerializeField]
    private bool _randomizeVolume = false;
    [SerializeField]
    private float _randomVolumeRange = 0;

    public bool RandomizeVolume { get { return _randomizeVolume; } set { _randomizeVolume = value; } }

    public float RandomVolumeRange
    {
        get { return _randomVolumeRange; }
        // Clamped to -12..0, so the range can only lower the value: setting 5 stores 0, and
        // setting -20 stores -12.
        set { _randomVolumeRange = Mathf.Clamp(value, -12, 0); }
    }

    [SerializeField]
    private float _pitch = 1;

    public float MainPitch
    {
        get { return _pitch; }
        // Clamped to -36..36, so setting 40 stores 36.
        set { _pitch = Mathf.Clamp(value, -36, 36); }
    }

    [SerializeField]
    private bool _randomizePitch = false;
    [SerializeField]
    private float _randomPitchRange = 0;

    public bool RandomizePitch { get { return _randomizePitch; } set { _randomizePitch = value; } }

    public float RandomPitchRange
    {
        get { return _randomPitchRange; }
        // Unlike the volume range, the pitch range is kept positive, within 0..12.
        set { _randomPitchRange = Mathf.Clamp(value, 0, 12); }
    }

    [SerializeField]
    private bool _lpf;

    public bool LowFilterEnable { get { return _lpf; } set { _lpf = value; } }

    [SerializeField]
    private float _lpfFrequency = 22000;

    public float LowFilterFreq
    {
        get { return _lpfFrequency; }
        // Both filter frequencies share the clamp 10..22000, and both Q values share 1..10.
        set { _lpfFrequency = Mathf.Clamp(value, 10, 22000); }
    }

    [SerializeField]
    private float _lpfQ = 1;
    public float LowFilterQ
    {
        get { return _lpfQ; }
        set { _lpfQ = Mathf.Clamp(value, 1, 10); }
    }

    [SerializeField]
    private bool _hpf;

    public bool HighFilterEnable { get { return _hpf; } set { _hpf = value; } }

    [SerializeField]
    private float _hpfFrequency = 10;

    public float HighFilterFreq
    {
        get { return _hpfFrequency; }
        set { _hpfFrequency = Mathf.Clamp(value, 10, 22000); }
    }

    [SerializeField]
    private float _hpfQ = 1;
    public float HighFilterQ
    {
        get { return _hpfQ; }
        set { _hpfQ = Mathf.Clamp(value, 1, 10); }
    }
}


[System.Serializable]
public class TatPlaybackProp
{
    //container only
    public bool WeightedPlayback;
    [Header("Playback")]
    public float Probability = 100;
    public bool RandomizeList = true;
    public bool DontRepeatLast = true;
}
[System.Serializable]
public class TatRtpcProp
{
    [Header("Real Time Control")]
    public bool curveView = false;
    public System.Collections.Generic.List<TatRtpcItem> rtpcItems = new System.Collections.Generic.List<TatRtpcItem>();
}

[System.Serializable]
public class TatRtpcItem
{
    /// <summary>
    /// Each item starts with its own AnimationCurve, which is passed to TatUtil.CurveReset, so
    /// items never share a curve instance.
    /// </summary>
    public TatRtpcItem()
    {
        curve = new AnimationCurve();
        TatUtil.CurveReset(curve);
    }


    private string _rtpcName = string.Empty;
    public string rtpcName
    {
        get { return _rtpcName; }
        set
        {
            // The hash is stored together with the name and is set only in this setter, so
            // assigning rtpcName keeps the two in step and lookups can compare ints.
            rtpcHash = Animator.StringToHash(value);
            _rtpcName = value;
           }
    }
    public int rtpcHash { get; private set; }

    [Header("Instance Control")]
    public bool rtpcEnable = true;
    public bool onTriggerOnly = true;
    public string description = string.Empty;
    public bool containerControl;

    public TatManager.RtpcTargets parametertTarget; // eg:: Subscribe Custom Volume (Description: 'Music')
    public TatManager.gameParameters inputParameter = TatManager.gameParameters.instanceParameter01;

    public AnimationCurve curve;
}

[System.Serializable]
public class TatSetupProp
{
    [Header("Setup")]
    public bool BypassFx;
    public bool BypassListenerFx;
    public bool IgnoreListenerPause;
    public bool IgnoreListenerVolume;
}

[System.Serializable]
public class TatSpacialProp
{
    public TatSpacialProp()
    {
    }
    //SPATIAL SETINGS
    [Header("Spacial Settings")]
    public TatManager.SpacialMode spacialMode = TatManager.SpacialMode.spacial;
    public bool _forceToPoint;
    /// <summary>
    /// Range attributes only limit the Inspector sliders; values set from code are not clamped.
    /// </summary>
    [Range(0, 1)]
    public float SpacialBlend = 1;
    [Range(0, 5)]
    public float DopplerLevel = 1;
    [Range(0, 1.1f)]
    public float ReverbZoneMix = 1;
    [Range(-1, 1)]
    public float Pan;
    [Range(0, 360)]
    public int Spread;
    [Range(0, 500)]
    public float MinDistance = 1;
    [Range(0, 500)]
    public float MaxDistance = 100;

    public bool Hrtf;
    public TatManager.AvailableFallOffs FallOff;
}
