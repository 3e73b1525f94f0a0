/*
 * Abstract asset base for playable sound definitions. It holds inheritable voice, priority, volume
 * and fade settings, a mixer group and a follow action. Each property object lives in a public
 * non-serialized field and is saved through a private one-element array, which Unity's
 * serialization callbacks fill and read back. Play and Stop forward to TatManager.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public abstract class TatSoundObject : ScriptableObject, ISerializationCallbackReceiver
{
    enum ObjectType { Sound, Container, Ambience, Event}

    ObjectType type;

    [Header("Inheritable")]
    public int MaxVoices;
    
    /// <summary>
    /// Stored as a byte, so priority ranges 0 to 255, and new objects start at 128.
    /// </summary>
    public byte Priority = 128;
    public bool DestroyOldest = true;

    [Range(0f, 1f)]
    public float MainVolume = 1f;
    public float MinimumVolume;

    public float fadeInTime;
    public float fadeOutTime;

    // instance variables
    [System.NonSerialized]
    public TatState objectState;

    [SerializeField]
    private TatSetupProp[] _setupPropArray;
    [System.NonSerialized]
    public TatSetupProp setupProp;

    [SerializeField]
    private TatPlaybackProp[] _playbackPropArray;
    [System.NonSerialized]
    public TatPlaybackProp playbackProp;

    [SerializeField]
    private TatAudioProp[] _audioPropArray;
    [System.NonSerialized]
    public TatAudioProp audioProp;

    [SerializeField]
    private TatSpacialProp[] _spacialPropArray;
    [System.NonSerialized]
    public TatSpacialProp spacialProp;


    [SerializeField]
    private TatRtpcProp[] _rtpcPropArray;
    [System.NonSerialized]
    public TatRtpcProp rtpcProp;

    //Editor view variables
    [HideInInspector]
    public bool PlaybackView;
    [HideInInspector]
    public bool SetupView = true;
    [HideInInspector]
    public bool SpacialView;
    [HideInInspector]
    public bool RtpcView;
    [HideInInspector]
    public bool InstanceView;

    [HideInInspector]
    public bool ShowDefaultInspector = true;
    [HideInInspector]
    public bool AudioView = true;
    [HideInInspector]
    public bool ListView = true;

    public AudioMixerGroup MixerGroup;
    [Header("Follow Action")]
    public TatSoundObject _followAction;

    /// <summary>
    /// Wraps each non-null property object in a one-element array, and writes null otherwise.
    /// rtpcProp is saved only when it holds at least one item, so an empty one is not kept.
    /// </summary>
    public void OnBeforeSerialize()
    {
        if (setupProp != null || setupProp == new TatSetupProp() )
            _setupPropArray = new TatSetupProp[] { setupProp };
        else
            _setupPropArray = null;

        if (playbackProp != null )
            _playbackPropArray = new TatPlaybackProp[] { playbackProp };
        else
            _playbackPropArray = null;

        if (audioProp != null )
            _audioPropArray = new TatAudioProp[] { audioProp };
        else
            _audioPropArray = null;

        if (spacialProp != null )
            _spacialPropArray = new TatSpacialProp[] { spacialProp };
        else
            _spacialPropArray = null;

        if(rtpcProp != null && rtpcProp.rtpcItems.Count > 0)
            _rtpcPropArray = new TatRtpcProp[] { rtpcProp };
        else
            _rtpcPropArray = null;
    }

    /// <summary>
    /// Copies the first array element back. A null or empty array leaves the public field as it was
    /// rather than clearing it.
    /// </summary>
    public void OnAfterDeserialize()
    {
        if ( _setupPropArray != null && _setupPropArray.Length > 0)
            setupProp = _setupPropArray[0];

        if ( _playbackPropArray != null && _playbackPropArray.Length > 0)
            playbackProp = _playbackPropArray[0];

        if ( _audioPropArray != null && _audioPropArray.Length > 0)
            audioProp = _audioPropArray[0];

        if ( _spacialPropArray != null && _spacialPropArray.Length > 0)
            spacialProp = _spacialPropArray[0];

        if (_rtpcPropArray != null && _rtpcPropArray.Length > 0)
            rtpcProp = _rtpcPropArray[0];
    }

    /// <summary>
    /// Both play overloads pass TatUtil.INVALID by default, the same value TatInstance uses for
    /// unset input parameters.
    /// </summary>
    public TatInstance Play(Transform transform, float inputParameter01 = TatUtil.INVALID, float inputParameter02 = TatUtil.INVALID)
    {
        return TatManager.PlaySound(this, transform, inputParameter01, inputParameter02);
    }

    public TatInstance Play(Vector3 position, float inputParameter = TatUtil.INVALID, float inputParameter02 = TatUtil.INVALID)
    {
        return TatManager.PlaySound(this, position, inputParameter, inputParameter02);
    }

    public void Stop(TatManager.StopMode mode, float fadeTime = TatUtil.INVALID)
    {
        TatManager.Stop(this, mode, fadeTime);
    }
}
