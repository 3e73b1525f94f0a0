/*
 * Central singleton for the audio system: it holds the banks and config, owns the core trigger
 * logic and runtime state, and offers static play and stop calls. EnsureSetup runs its body once,
 * makes sure a pool host exists and then resets the manager, which builds fresh logic, state and
 * an empty RTPC subscription list. With scene checking enabled it hooks scene loads, so a
 * single-mode load resets the state, stops instances marked for scene change, cleans the pool and
 * triggers or stops scene ambiences. Update drives mixer pitch from Time.timeScale and plays
 * slow-down and speed-up cues.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class TatManager : MonoBehaviour
{
    public TatSoundbank uiBank;
    public TatSoundbank musicBank;
    public TatSoundbank collisionBank;
    public TatConfig config;
    public TatRtpcLibrary rtpcs;

    /// <summary>
    /// A static flag, so EnsureSetup's body runs once even though Awake, TatEnsureSetup and others
    /// all call it.
    /// </summary>
    [System.NonSerialized] private static bool setupComplete = false;
    [System.NonSerialized] private TatCoreLogic _logic;
    [System.NonSerialized] public TatManagerState _state;
    [System.NonSerialized] public List<TatSoundObject> RtpcSubscriptions;
    
    [System.NonSerialized]  public TatAmbRigController _ambRig;


    public enum TatType
    {
        NULL, Sound, Container, Clip, Amb, Stop, Param, Playlist, Property
    }

    public enum RtpcTargets
    {
        volume, pitch
    }

    public enum gameParameters
    {
        rtpc, instanceParameter01, instanceParameter02
    }

    public enum AvailableFallOffs
    {
        Logarithmic, Linear, Custom
    }

    public enum StopMode
    {
        oldest, youngest, all
    }

    public enum SpacialMode
    {
        channel, spacial
    }



    private static TatManager _instance = null;
    public static TatManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Instance must already be set when Reset is called below. When the call comes from Awake, it
    /// was assigned on the line just before.
    /// </summary>
    public static void EnsureSetup(GameObject prefab = null)
    {
        //only do TAT setup once
        if (setupComplete) { return; }
        setupComplete = true;
        //--------------

        if (TatPoolHostController.Instance == null)
        {
            if (prefab != null)
            {
                Instantiate(prefab);
            }

            TatPoolHostController.EnsureSetup();
        }
        else
        {
            TatPoolHostController.EnsureSetup();
        }

        Instance.Reset();

        if (Instance.config.CheckSceneChanges)
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
            // At this point _state was just rebuilt by Reset, so the previous scene starts out
            // equal to the current one.
            Instance._state.PreviousScene = Instance._state.CurrentScene;
        }
    }

    /// <summary>
    /// The first manager becomes the singleton and survives scene loads. A later manager is not
    /// made the singleton and does not run setup.
    /// </summary>
    public void Awake()
    {
        //-- SINGLETON ----
        if (Instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(transform);
            EnsureSetup();
        }
    }

    void Start()
    {
        Instance._state.StartScene = SceneManager.GetActiveScene();
    }

    /// <summary>
    /// Builds new logic and state objects, so pitch, slow-motion and scene data are lost.
    /// SceneChange therefore saves the current scene before calling this.
    /// </summary>
    public void Reset()
    {
        _logic = new TatCoreLogic(); //sets up a new logic for core triggering stuff
        _state = new TatManagerState(); //and a manager state
        TatRtpcDict dict = new TatRtpcDict(); //setup for RTPCs

        //if the list doesn't exist already, setup new
        if (RtpcSubscriptions == null)
        {
            RtpcSubscriptions = new List<TatSoundObject>();
        }
        else
        {
            RtpcSubscriptions.Clear();
        }

        //backup, always ensure that we have a TatPoolHostController at this point!
        if (TatPoolHostController.Instance == null)
        {
            TatPoolHostController.EnsureSetup();
        }

        //if no RtpcLibrary is assigned, take the one from the config
        if (rtpcs == null)
        {
            // Falls back to the config's library when none is assigned here. The error is logged
            // only in debug mode.
            rtpcs = config.rtpcs;
            if (config.debugMode) { Debug.LogError("TAT - Make sure a RtpcLibrary is assigned!"); }
        }


        //connect pool-host to logic - if it exists
        if (TatPoolHostController.Instance != null)
        {
            _logic.poolHost = TatPoolHostController.Instance;
        }

        _logic.config = config;
    }


    //CHANGE AMBIENCE for different stages
    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Additive loads are ignored; only a single-mode load counts as a scene change.
        if (mode == LoadSceneMode.Single)
        {
            Instance.SceneChange();
        }
    }

    public void SceneChange()
    {
        // Read before Reset, because Reset replaces _state and would lose it.
        Scene previousScene = _state.CurrentScene;
        Reset();
        _state.PreviousScene = previousScene;
        _state.CurrentScene = SceneManager.GetActiveScene();

        //Stop instances that are named on the cleanup list
        for (int i = TatPoolHostController.Instance.activeInstances.Count - 1; i >= 0; i--)
        {
            // Walking from the end keeps the loop valid if stopping an instance removes it from
            // activeInstances.
            TatInstance liveInstance = TatPoolHostController.Instance.activeInstances[i];

            if (liveInstance.destroyOnScenechange)
            {
                liveInstance.Stop(-1f, true);
            }
        }

        //clear the internal list of children, that shouldn't be there
        TatPoolHostController.Instance.PoolCleanup();


        // Every config entry named like the current scene is triggered. Entries for the previous
        // scene fade out over config.fadeoutTime, except when the same scene was loaded again.
        // listed is used to decide whether the fallback plays.
        bool listed = false;
        for (int i = 0; i < config.scenes.Count; i++)
        {
            // Current and previous scene names were carried over the Reset above.
            if (Instance._state.CurrentScene.name == config.scenes[i].sceneName)
            {
                config.scenes[i].Trigger();
                listed = true;
            }

            if (Instance._state.PreviousScene.name == config.scenes[i].sceneName && Instance._state.PreviousScene.name != Instance._state.CurrentScene.name)
            {
                config.scenes[i].Stop(config.fadeoutTime);
            }
        }
        if (!listed && config.fallbackScene.sceneName != string.Empty)
        {
            config.fallbackScene.Trigger();
            if (config.debugMode) { Debug.LogWarning("TAT - fallback ambience triggered."); }
        }
    }
    //---------------------
    

    protected void Update()
    {
        // Runs only when mixer pitch is enabled, a mixer is set and at least one subscription
        // exists.
        if (config.enableMixerPitch && config._mixer != null && config.mixerPitchSubsriptions.Count > 0)
        {
            PitchUpdate();
        }
    }

    /// <summary>
    /// Picks the subscription with the lowest clamp minimum below 1, and the first one wins a tie.
    /// Example: minimums 0.7, 0.5, 0.5 give the second. Returns null if none is below 1.
    /// </summary>
    MixerPitchSubscription LeastClampedSub()
    {
        if (config.enableMixerPitch)
        {
            MixerPitchSubscription answer = null;
            float compare = 1f;
            for (int i = 0; i < config.mixerPitchSubsriptions.Count; i++)
            {
                if (config.mixerPitchSubsriptions[i].clampingRange.x < compare)
                {
                    answer = config.mixerPitchSubsriptions[i];
                    compare = answer.clampingRange.x;
                }
            }

            return answer;
        }
        else
        {
            return null;
        }
        
    }
    /// <summary>
    /// Example: timeScale 0.25 gives sqrt 0.5, and Lerp(0.5, 1, 0.5) gives 0.75. With the group's
    /// current pitch at 1 and an unscaled frame of 0.02 s, t = 0.3, so the new pitch is 1 + (0.75 -
    /// 1) * 0.3 = 0.925. Each group then gets 0.925 × factor + offset, clamped if enabled.
    /// </summary>
    private void PitchUpdate()
    {
        MixerPitchSubscription leastClamped = LeastClampedSub();
        float clampMin = leastClamped != null ? leastClamped.clampingRange.x : 1f;

        if (leastClamped != null && clampMin < 1f)
        {
            float mixerPitch;
            // The least-clamped group's current mixer value is the starting point for easing, so
            // the result is carried from frame to frame through the mixer itself.
            bool foundMixerGroup = config._mixer.GetFloat(leastClamped.mixerGroup, out mixerPitch);

            if (foundMixerGroup)
            {
                //don't overreact and filter "too slow" motions
                float timeScale = Mathf.Lerp(0.5f, 1f, Mathf.Sqrt(Time.timeScale));
                float targetPitch = Mathf.Lerp(mixerPitch, timeScale, Time.unscaledDeltaTime * 15f);

                _state.previousPitch = _state.currentPitch;
                _state.currentPitch = mixerPitch = targetPitch;
                
                //update all mixer groups
                for (int i = 0; i < config.mixerPitchSubsriptions.Count; i++)
                {
                    MixerPitchSubscription sub = config.mixerPitchSubsriptions[i];

                    float value = targetPitch * sub.factor + sub.offset;

                    if (sub.clamping)
                    {
                        value = Mathf.Clamp(value, sub.clampingRange.x, sub.clampingRange.y);
                    }

                    config._mixer.SetFloat(sub.mixerGroup, value);
                }

                if (config.debugMode)
                {
                    Debug.Log("previous pitch: " + _state.previousPitch + "; current pitch: " + _state.currentPitch + ";");
                }


                //audio cue to switching
                float limit = 0.01f;
                // A cue plays only when the pitch moved more than 0.01 in one frame. The
                // slowMotion flag makes each cue fire once per change of direction, not on every
                // frame of the change.
                float diff = _state.currentPitch - _state.previousPitch;
                if (diff > limit || diff < -limit)
                {
                    if (mixerPitch < _state.previousPitch && !_state.slowMotion)
                    {
                        if (config.slowDownSound != null)
                        {
                            config.slowDownSound.Play(null, -1f, -1f);
                        }
                        _state.slowMotion = true;
                    }
                    else if (mixerPitch > _state.previousPitch && _state.slowMotion)
                    {
                        if (config.speedUpSound != null)
                        {
                            config.speedUpSound.Play(null, -1f, -1f);
                        }
                        _state.slowMotion = false;
                    }
                }
            }
            else
            {
                if (config.debugMode) { Debug.Log("TAT - mixer pitch update - the mixer group " + leastClamped.mixerGroup + " does not exist."); }
            }
        }
        else
        {
            if (config.debugMode) { Debug.Log("TAT - no appropriate MixerPitchSubscription found!"); }
        }
    }



    //core logic
    private bool EmptyChildren(TatSoundObject target)
    {
        bool answer = true;

        //TatSoundObjects can contain blendObjects with containers - so we check that recursiv
        if (target is TatSoundContainer)
        {
            TatSoundContainer container = target as TatSoundContainer;

            //false is true - if there are no children (empty container) we should overwrite trigger
            if (target.objectState._blendObjects.Count <= 0)
            {
                answer = true;
            }
            else
            {
                for (int i = 0; i < container.objectState._blendObjects.Count; i++)
                {
                    answer = EmptyChildren(target.objectState._blendObjects[i]);
                    if (answer == false)
                    {
                        return false;
                    }
                }
            }
        }
        else if (target is TatSound || target is TatClip || target is TatAmbience)
        {
            //false is true - if there are no children (empty container) we should overwrite trigger
            if (target.objectState._blendChildren.Count <= 0)
            {
                answer = true;
            }
            else
            {
                //that's a hit!
                return false;
            }
        }

        return answer;
    }



    /// <summary>
    /// FindAll builds a separate list, so the loop is unaffected if stopping changes
    /// activeInstances. A null target matches nothing. "oldest" takes the smallest timeStamp and
    /// "youngest" the largest, and ties keep the first found.
    /// </summary>
    public static void Stop(TatSoundObject target, StopMode mode, float fadeOutTime = -1f)
    {
        List<TatInstance> plays = TatPoolHostController.Instance.activeInstances.FindAll(p => target != null && p.sound == target);
        if (mode == StopMode.oldest)
        {
            TatInstance toStop = null;
            for (int i = 0; i < plays.Count; i++)
            {
                if (toStop == null)
                {
                    toStop = plays[i];
                }
                else
                {
                    if (toStop.timeStamp > plays[i].timeStamp)
                    {
                        toStop = plays[i];
                    }
                }
            }

            if (toStop != null)
            {
                toStop.Stop(fadeOutTime);
            }
        }

        else if (mode == StopMode.youngest)
        {
            TatInstance toStop = null;
            for (int i = 0; i < plays.Count; i++)
            {
                if (toStop == null)
                {
                    toStop = plays[i];
                }
                else
                {
                    if (toStop.timeStamp < plays[i].timeStamp)
                    {
                        toStop = plays[i];
                    }
                }
            }

            if (toStop != null)
            {
                toStop.Stop(fadeOutTime);
            }
        }


        else if (mode == StopMode.all)
        {
            for (int i = 0; i < plays.Count; i++)
            {
                plays[i].Stop(fadeOutTime);
            }
        }
    }


    public static TatInstance PlayClip(AudioClip clip, Transform parent, float volume = 1f, bool loop = false, float spacialBlend = 1f, AudioMixerGroup mixerGroup = null)
    {
        // Goes straight to the static RunClip, so it does not use the manager's instance or its
        // logic object.
        TatInstance instance = TatCoreLogic.RunClip(clip, parent, volume, loop, spacialBlend, mixerGroup);
        return instance;
    }

    public static TatInstance PlayClip(AudioClip clip, Vector3 position, float volume = 1f, bool loop = false, float spacialBlend = 1f, AudioMixerGroup mixerGroup = null)
    {
        TatInstance instance = TatCoreLogic.RunClip(clip, position, volume, loop, spacialBlend, mixerGroup);
        return instance;
    }

    public static TatInstance PlaySound(TatSoundObject sound, Transform parent, float inputParameter01 = -1f, float inputParameter02 = -1f)
    {
        // Needs Instance and its logic to exist, which means setup must have run before the first
        // call.
        TatInstance instance = Instance._logic.Trigger(sound, parent, inputParameter01, inputParameter02);
        return instance;
    }

    public static TatInstance PlaySound(TatSoundObject sound, Vector3 position, float inputParameter = -1f, float inputParameter02 = -1f)
    {
        TatInstance instance = Instance._logic.Trigger(sound, position, inputParameter, inputParameter02);
        return instance;
    }
}
