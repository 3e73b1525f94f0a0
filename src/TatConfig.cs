/*
 * A project-level ScriptableObject asset, created from the Tat menu, that gathers the audio
 * system's settings: mixer and mixer groups, voice count limits, scene change events, pitch
 * subscriptions and asset folder paths. TatPoolHostController.EnsureSetup reads the voice counts
 * from it, and TatMusic routes music and ambience through the music and sfx groups.
 * OnSceneChangeEvent ties a scene name to a room size and an optional sound, and it acts through
 * TatManager.Instance.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

//Technically only editor scripts should be listed as available through the project window menu.
//The main config only exists to set up a master file context, editor tools are bundled seperately.

[System.Serializable]
[CreateAssetMenu(fileName = "TatConfig", menuName = "Tat/TatConfig", order = 1)]
public class TatConfig : ScriptableObject
{
    ///BASE CONFIG FILE MUST BE NON-EDITOR SPECIFIC
    #region Configuration Files
    //Member Files
    [Header("Base Config:")]
    [SerializeField]
    public TatRtpcLibrary rtpcs;

    ///EDITOR ONLY
    [SerializeField]
    public TatEditorTools TatEditorTools;
    #endregion Base Config

    #region Tat Configuration Settings

    ///SYSTEM SETUP
    [Header("Tat System Setup:")]
    public float MinVolume;

    public bool enableMixerPitch;
    public bool enableVirtualization;

    //AUDIO
    public AudioMixer _mixer;

    public UnityEngine.Audio.AudioMixerGroup music;
    public UnityEngine.Audio.AudioMixerGroup sfx;
    public UnityEngine.Audio.AudioMixerGroup vo;

    public GameObject _ambRigPrefab;

    /// <summary>
    /// NonSerialized, so it is not saved with the asset and is false after each load until code
    /// sets it. TatNoiseOnCollision decides whether to log by reading it.
    /// </summary>
    [System.NonSerialized]
    public bool debugMode;

    [Header("Mixer Pitch Subscriptions:")]
    public List<MixerPitchSubscription> mixerPitchSubsriptions;
    public TatSoundObject slowDownSound, speedUpSound;

    public OnSceneChangeEvent fallbackScene;
    public List<OnSceneChangeEvent> scenes;
    /// <summary>
    /// These are copied into the pool host's minimum and maximum capacity during its setup, so
    /// later edits here do not reach a pool that is already set up.
    /// </summary>
    public int MinVoiceCount = 16;
    public int MaxVoiceCount = 96;
    public bool ReparentTransform = true;
    public bool CheckSceneChanges = true;

    [Header("Scene Change Handlers:")]

    public float fadeoutTime = 1;

    [Header("TatPoolHost Prefab:")]
    public string HostPrefabPath = "Assets/Extensions/TAT/Prefabs/TatPoolHost.prefab";

    [Header("Tat Object Paths:")]
    public string SoundPath = "Assets/Audio/TAT/Data/TatSound/";
    public string SoundContainerPath = "Assets/Audio/TAT/Data/TatSoundContainer/";
    public string StopEventPath = "Assets/Audio/TAT/Data/TatStop/";
    public string ParamSetPath = "Assets/Audio/TAT/Data/TatParamSet/";
    public string AmbPath = "Assets/Audio/TAT/Data/TatAmbience/";
    public string ClipPath = "Assets/Audio/TAT/Data/TatClip/";
    public string SoundbankPath = "Assets/Audio/TAT/Data/Soundbank/";
    #endregion Tat Configuration Settings
}

[System.Serializable]
public class MixerPitchSubscription
{
    [SerializeField]
    public string mixerGroup;
    public bool clamping;

    public float offset;

    public Vector2 clampingRange = new Vector2(0, 2);

    public float factor = 1;
}

[System.Serializable]
public struct OnSceneChangeEvent
{
    [SerializeField]
    public string sceneName;
    public float roomSize;
    public TatSoundObject sound;

    /// <summary>
    /// Requires TatManager.Instance. It sets the shared room size even when no sound is assigned,
    /// and it plays the sound on the manager's own transform.
    /// </summary>
    public void Trigger()
    {
        TatManager.Instance._state.roomSize = roomSize;
        if (sound != null)
        {
            sound.Play(TatManager.Instance.transform);
        }
    }

    public void Stop(float fadeOutTime)
    {
        if (sound != null)
        {
            // Stops every playing instance of this sound through StopMode.all.
            TatManager.Stop(sound, TatManager.StopMode.all);
        }
    }
}
