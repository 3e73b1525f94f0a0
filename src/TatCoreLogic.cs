/*
 * Turns a triggered sound object into playing voices. Trigger takes a pooled instance, then
 * RunLogic walks the object tree recursively and pushes each object onto soundHierarchy:
 * containers pick children, sounds pick playlist items, and ambiences spread four clips over a
 * speaker rig. Each leaf claims a voice through InstanciateChild, and SetSourceProperties sets up
 * its AudioSource from the Accum helpers, which combine the settings of every level from the
 * triggered root down to the current object. Each public entry point calls SetParent or
 * SetPosition first, and those fields supply the placement of every voice claimed after that.
 * RunClip is a separate path that plays a bare AudioClip with fixed settings.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds per-trigger working state in instance fields, so only one trigger can be resolved at a
/// time. Trigger clears the hierarchy when it finishes, so the next call starts from an empty
/// stack.
/// </summary>
public class TatCoreLogic
{
    /// <summary>
    /// Set by the constructor, so the most recently constructed object is the one the static
    /// RunClip methods and Instance use.
    /// </summary>
    private static TatCoreLogic instance;
    /// <summary>
    /// Trigger takes its instances from this reference, while other calls go through
    /// TatPoolHostController.Instance.
    /// </summary>
    public TatPoolHostController poolHost;
    /// <summary>
    /// Supplies debugMode, which gates warnings, and vo, the fallback mixer group for RunClip
    /// voices.
    /// </summary>
    public TatConfig config;
    /// <summary>
    /// The instance handed back by the static RunClip methods; the private RunClip attaches its
    /// voice here.
    /// </summary>
    private TatInstance returnInstance;
    /// <summary>
    /// The instance of the trigger in progress. HirearchySet, InstanciateChild and
    /// SetSourceProperties all read it, and it stays null for TatStop and TatParamSet inputs.
    /// </summary>
    private TatInstance soundInstance;
    /// <summary>
    /// Placement for the next voice claimed. SetParent and SetPosition keep only one of these two
    /// fields set, and InstanciateChild checks the parent first.
    /// </summary>
    private Transform audioParent;
    private Vector3? audioPosition;

    /// <summary>
    /// Scratch copies of an object's current, last and second-last playlist indices. PlaylistLogic
    /// fills them, LastPlayedCheck compares them, and PlaylistLogic writes the result back to
    /// objectState.
    /// </summary>
    private int _playlistIndex;
    private int _playlistLastIndex;
    private int _playlistSecondLastIndex;

    /// <summary>
    /// A stack of the objects being resolved, from the triggered root at index 0 down to the object
    /// now being handled at currentLevel; -1 means the stack is empty.
    /// </summary>
    private List<TatSoundObject> soundHierarchy = new List<TatSoundObject>(3);
    private int currentLevel = -1;

    public TatCoreLogic()
    {
        instance = this;
        // Starts with an empty hierarchy, so the first push in HirearchySet lands at level 0.
        Instance.ClearGlobals();
    }
    public static TatCoreLogic Instance { get { return instance; } }

    private void ClearGlobals()
    {
        soundHierarchy.Clear();
        currentLevel = -1;
    }

    /// <summary>
    /// Sets the three playlist fields to distinct negative values, none of which can equal a valid
    /// list index.
    /// </summary>
    private void CrearInstanceVariables()
    {
        _playlistIndex = -1;
        _playlistLastIndex = -2;
        _playlistSecondLastIndex = -3;
    }
    
    /// <summary>
    /// Public entry that places the voices under a transform. The parameters default to -1, which
    /// leaves the instance's input parameters as they are.
    /// </summary>
    public TatInstance Trigger(TatSoundObject input, Transform parent, float param01 = -1, float param02 = -1)
    {
        SetParent(parent);
        return Trigger(input, param01, param02);
    }

    /// <summary>
    /// Public entry that places the voices at a fixed world position; otherwise it works like the
    /// transform overload.
    /// </summary>
    public TatInstance Trigger(TatSoundObject input, Vector3 position, float param01 = -1, float param02 = -1)
    {
        SetPosition(position);
        return Trigger(input, param01, param02);
    }

    /// <summary>
    /// Only the four playable types get a pooled instance. TatStop and TatParamSet run their action
    /// inside RunLogic, and the caller receives null.
    /// </summary>
    private TatInstance Trigger(TatSoundObject input, float param01 = -1, float param02 = -1)
    {
        soundInstance = null;

        if (CheckSound(input))
        {
            soundInstance = poolHost.GetInstance();
            soundInstance.Reset();
            soundInstance.sound = input;
            soundInstance.timeStamp = TatUtil.Timestamp();
        }

        // True when some level asked for RTPC processing, for example a sound with RTPC items or a
        // blend container whose child did.
        bool subscribe = RunLogic(input);

        if (soundInstance != null)
        {
            bool isRtpc = false;
            // HirearchySet sets this flag when any level in the resolved tree has an rtpcProp.
            if (soundInstance.rtpcSubscriber)
            {
                TatRtpcDict.Subscribers.Add(soundInstance);//subscribe the sound to external RTPC calls
                isRtpc = true;
            }
            // A negative value means the caller gave no parameter, so 0 is the smallest value that
            // gets written.
            if (param01 >= 0)
                soundInstance.InputParameter01 = param01;
            if (param02 >= 0)
                soundInstance.InputParameter02 = param02;

            if (isRtpc || subscribe)
                soundInstance.CheckParameters(true);//in rare cases parameter items on first children may not be processed in time, this is a failsafe

            // Activated even when RunLogic played nothing, for example when the probability roll
            // or the volume gate failed.
            TatPoolHostController.Instance.ActivateInstance(soundInstance);
        }

        // Resets the stack for the next trigger. The instance field is left as it is, because it
        // is the return value.
        ClearGlobals();

        return soundInstance;
    }

    /// <summary>
    /// Dispatches one object by type and recurses through RunContainer for children. It returns
    /// true only when the caller should subscribe the instance to parameter updates; stops and
    /// parameter sets always return false.
    /// </summary>
    private bool RunLogic(TatSoundObject input)
    {
        if (input == null)
            return false;

        bool conditionPass = false;
        if (input.playbackProp != null)
        {
            if (input.playbackProp.Probability >= 100)
                conditionPass = true;
            else
            {
                // The integer overload is used here and rolls 0 to 99. A Probability of 30, for
                // example, passes on rolls 0 through 30.
                float chance = Random.Range(0, 100);
                if (chance <= input.playbackProp.Probability)
                    conditionPass = true;
            }
        }
        else
            conditionPass = true;

        if (!conditionPass) return false;

        bool success = false;

        // Each playable branch applies the same order: the volume gate, then the push onto the
        // hierarchy, then the voice limit, then playback. Accumulation and LastPlayedCheck depend
        // on the object already being on the stack.
        if (input is TatSoundContainer)
        {
            if (CheckVolume(input))
            {
                HirearchySet(input);
                if (CheckPlayable(input))
                    success = RunContainer((input as TatSoundContainer));
            }
        }
        else if (input is TatSound)
        {
            if (CheckVolume(input))
            {
                HirearchySet(input);
                if (CheckPlayable(input))
                    success = Play(input);
            }
        }
        else if (input is TatClip)
        {
            if (CheckVolume(input))
            {
                HirearchySet(input);
                if (CheckPlayable(input))
                    success = Play(input);
            }
        }
        else if (input is TatAmbience)
        {
            if (CheckVolume(input))
            {
                HirearchySet(input);
                // Ambiences skip CheckPlayable, so MaxVoices does not limit them, and their result
                // leaves success false.
                RunAmbience((input as TatAmbience));
            }
        }
        else if(input is TatStop)
        {
            TatStop stop = input as TatStop;
            // A stop ends processing here without pushing onto the hierarchy, so no pop is needed.
            TatManager.Stop(stop.soundObject, stop._StopMode, stop.fadeToStop);
            return false;
        }
        else if(input is TatParamSet)
        {
            TatParamSet paramSet = input as TatParamSet;
            // Names that are empty are skipped. Relative mode adds to the stored value: with 0.4
            // stored and a value of 0.1, the new value is 0.5.
            if(paramSet.parameterName != string.Empty)
            {
                if (!paramSet.relativeMode)
                    TatRtpcDict.SetValue(paramSet.parameterName, paramSet.value);//absolute
                else
                {
                    float currentVal = TatRtpcDict.GetValue(paramSet.parameterName);
                    TatRtpcDict.SetValue(paramSet.parameterName, currentVal+paramSet.value);//relative
                }
            }


            return false;
        }
        // Pops the level pushed by HirearchySet. When the volume gate failed nothing was pushed,
        // Remove finds nothing and currentLevel stays.
        if (soundHierarchy.Remove(input))
            currentLevel--;
        // Clears the playlist scratch after every handled playable object, so a parent container's
        // later checks do not see a child's indices.
        CrearInstanceVariables();

        if (success)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Pushes the object so that soundHierarchy[currentLevel] is the object being handled. Its
    /// shared objectState is reset and linked to the current trigger's instance.
    /// </summary>
    private void HirearchySet(TatSoundObject input)
    {
        soundHierarchy.Add(input);
        currentLevel++;

        if (input.objectState == null)
            input.objectState = new TatState();
        else
            input.objectState.Reset();
        input.objectState._instances.Add(soundInstance);//NOTE - sound may end prematurly since this is hirarchy and not instance specific

        // One level with RTPC properties is enough to mark the whole instance as a subscriber.
        if (soundHierarchy[currentLevel].rtpcProp != null)
            soundInstance.rtpcSubscriber = true;
    }

    /// <summary>
    /// Runs the container's children at the next hierarchy level. Returns true when any child run
    /// by RunLogic asked for subscription, or, in blend mode, when the container itself has RTPC
    /// properties.
    /// </summary>
    private bool RunContainer(TatSoundContainer input)
    {
        bool rtpcSubscriber = false;

        // Stored so that AccumVolume at deeper levels can multiply in this level's volume without
        // rolling it again. For example, a container at 0.5 and a child sound at 0.8 give the
        // child 0.4.
        input.objectState._playBackVolume = GenerateVolume(currentLevel);

        if (input._playMode == TatSoundContainer.EventMode.blend)
        {
            // Blend mode runs every child. A child that fails its probability or volume gate just
            // drops out, and the others still play.
            for (int i = 0; i < input.containerItems.Count; i++)
            {
                if (CheckSound(input.containerItems[i].sound))
                {
                    input.objectState._blendObjects.Add(input.containerItems[i].sound); 
                }

                bool subscribe = RunLogic(input.containerItems[i].sound);
                if (subscribe)
                    rtpcSubscriber = subscribe;
            }

            if(input.rtpcProp!=null)
                rtpcSubscriber = true;
        }
        else if (input._playMode == TatSoundContainer.EventMode.trigger)
        {
            // Trigger mode lets PlaylistLogic choose one child index and plays only that child.
            if (PlaylistLogic(input))
            {
                if (CheckSound(input.containerItems[input.objectState._currentIndex].sound))
                {
                    input.objectState._blendObjects.Add(input.containerItems[input.objectState._currentIndex].sound);
                }
                rtpcSubscriber = RunLogic(input.containerItems[input.objectState._currentIndex].sound);
            }
        }
        else if (input._playMode == TatSoundContainer.EventMode.timeline)
        {
            Debug.Log("TAT - container timeline not implmented. (" +input.name+")");
        }

        return rtpcSubscriber;
    }

    /// <summary>
    /// Claims one voice for each rig corner, in the order FL, FR, RL, RR, each parented to the
    /// matching rig transform. Because objectState holds a single child reference, each pass
    /// overwrites the previous corner's child before configuring the new one. RunLogic ignores the
    /// return value.
    /// </summary>
    private bool RunAmbience(TatAmbience input)
    {
        TatAmbRigController.EnsureSetup();
        AccumVolume();

        for (int i = 0; i < 4; i++)
        {
            if (i == 0)
            {
                input.objectState._nextSound = input.FL;
                audioParent = TatAmbRigController.Instance.FL;
                audioPosition = null;
            }
            else if (i == 1)
            {
                input.objectState._nextSound = input.FR;
                audioParent = TatAmbRigController.Instance.FR;
                audioPosition = null;
            }
            else if (i == 2)
            {
                input.objectState._nextSound = input.RL;
                audioParent = TatAmbRigController.Instance.RL;
                audioPosition = null;
            }
            else if (i == 3)
            {
                input.objectState._nextSound = input.RR;
                audioParent = TatAmbRigController.Instance.RR;
                audioPosition = null;
            }

            // Passes the clip as well as the input, so a rig transform that is missing falls
            // through to the clip-name hash and does not cause the position error.
            if (InstanciateChild(input, input.objectState._nextSound))
            {
                SetSourceProperties(input);
                if (input.objectState._audioSrc != null)
                {
                    // A fade time of 0 starts the corner at its set volume straight away.
                    if (input.fadeInTime != 0)
                        input.objectState._childController.FadeIn(input.fadeInTime);

                    input.objectState._audioSrc.Play();

                    TatPoolHostController.Instance.ActivateVoice(input.objectState._childController);
                }
            }
            else
                Debug.LogError("TAT - Child: " + input.name + " could not claim a child.");
        }

        return false;
    }

    /// <summary>
    /// Static path for a bare clip under a transform. It takes its own pooled instance, marked
    /// triggeredByClip, and returns it even when no voice could be claimed.
    /// </summary>
    public static TatInstance RunClip(AudioClip clip, Transform parent, float volume = 1, bool loop = false, float spacialBlend = 1, UnityEngine.Audio.AudioMixerGroup mixerGroup = null)
    {
        Instance.SetParent(parent);
        Instance.returnInstance = TatPoolHostController.Instance.GetInstance();
        Instance.returnInstance.Reset();
        Instance.returnInstance.triggeredByClip = true;
        Instance.RunClip(clip, volume, loop, spacialBlend, mixerGroup);
        return Instance.returnInstance;
    }

    /// <summary>
    /// Same as the transform overload, but the voice is placed at a world position.
    /// </summary>
    public static TatInstance RunClip(AudioClip clip, Vector3 position, float volume = 1, bool loop = false, float spacialBlend = 1, UnityEngine.Audio.AudioMixerGroup mixerGroup = null)
    {
        Instance.SetPosition(position);
        Instance.returnInstance = TatPoolHostController.Instance.GetInstance();
        Instance.returnInstance.Reset();
        Instance.returnInstance.triggeredByClip = true;
        Instance.RunClip(clip, volume, loop, spacialBlend, mixerGroup);
        return Instance.returnInstance;
    }

    /// <summary>
    /// Sets up a one-shot voice with fixed distance settings: a linear rolloff from 0.5 to 200
    /// units. A null clip, or no voice to be had, plays nothing, but the returned instance was
    /// already taken from the pool by the caller.
    /// </summary>
    private bool RunClip(AudioClip clip, float volume = 1, bool loop = false, float spacialBlend = 1, UnityEngine.Audio.AudioMixerGroup mixerGroup = null)
    {
        if (clip != null)
        {
            // With input null, the voice is requested at priority 0 and named by the clip's hash.
            // The clip's voice belongs to returnInstance alone, not to the last trigger's instance.
            soundInstance = null;
            var childController = InstanciateChild(null, clip);
            if (childController == null)
                return false;
            returnInstance.AddChild(childController);

            childController.source.volume = volume;
            childController.source.loop = loop;
            childController.source.spatialize = true;
            childController.source.spatialBlend = spacialBlend;
            childController.source.reverbZoneMix = 1;
            childController.source.rolloffMode = AudioRolloffMode.Linear;
            childController.source.minDistance = .5f;
            childController.source.maxDistance = 200;
            childController._claimed = true;

            // An explicit group wins; otherwise the config's vo group is used when it is set, and
            // if neither is set the voice keeps the group it already has.
            if (mixerGroup != null)
                childController.source.outputAudioMixerGroup = mixerGroup;
            else if(config.vo!= null)
                childController.source.outputAudioMixerGroup = config.vo;

            childController.source.clip = clip;
            childController.source.Play();

            TatPoolHostController.Instance.ActivateVoice(childController);
            TatPoolHostController.Instance.ActivateInstance(this.returnInstance);
        }

        return false;
    }

    /// <summary>
    /// Plays the item PlaylistLogic chose on one voice. It returns true only when the object has
    /// RTPC items, which signals RunLogic to subscribe the instance.
    /// </summary>
    private bool Play(TatSoundObject input)
    {
        if (PlaylistLogic(input))
        {
            bool childClaimed = false;

            // Holds the child objectState still points to, such as the one CheckPlayable took over
            // through DestroyOldest. InstanciateChild reuses it instead of asking the pool.
            TatChildController reuse = input.objectState._childController;
            if (input is TatSound)
            {
                TatSound sound = input as TatSound;
                // An item with no clip claims no voice and falls through to the could-not-claim
                // warning.
                if (sound.Items[input.objectState._currentIndex].clip != null)
                {
                    input.objectState._nextSound = sound.Items[input.objectState._currentIndex].clip;
                    // No clip is passed here, so if neither a parent nor a position has been set,
                    // InstanciateChild logs an error and gives the voice back.
                    childClaimed = InstanciateChild(input, null, reuse) != null;
                }
            }
            else if (input is TatClip)
            {
                TatClip clip = input as TatClip;
                input.objectState._nextSound = clip.clip;
                childClaimed = InstanciateChild(input, clip.clip, reuse) != null;
            }

            if (childClaimed)
            {
                SetSourceProperties(input);

                // A pitch of 0 means that some level gave a zero multiplier in AccumPitch. The
                // voice is reclaimed and never played.
                if(input.objectState._audioSrc.pitch==0)
                {
                    input.objectState._childController.ReclaimChild(-1, false);
                    Debug.LogWarning("TAT - sound ("+input.name+") is playing at speed ZERO!");
                    return false;
                }

                if (input.objectState._audioSrc != null)
                {
                    input.objectState._childController._claimed = true;
                    // Resets the playhead, since a reused voice may still be partway through its
                    // last clip.
                    input.objectState._audioSrc.time = 0;
                    input.objectState._audioSrc.Play();

                    input.objectState._lastPlayed = input.objectState._currentIndex;

                    TatPoolHostController.Instance.ActivateVoice(input.objectState._childController);

                    if (input.rtpcProp != null)
                    {
                        if (input.rtpcProp.rtpcItems.Count > 0)
                            return true;
                    }
                }
            }
            else
            {
                if (config.debugMode)
                    Debug.LogWarning(input.name+" could not claim a child.");
            }

        }

        return false;
    }

    /// <summary>
    /// Picks the next index for a TatSound or a container and records it in objectState, moving the
    /// previous last index into second-last. Other types pass straight through as successful. An
    /// empty list returns false, and a single-item list always picks index 0.
    /// </summary>
    private bool PlaylistLogic(TatSoundObject input)
    {
        int length = 0;
        bool listed = false;

        if (input is TatSound)
        {
            TatSound sound = input as TatSound;
            length = sound.Items.Count;
            _playlistIndex = sound.objectState._currentIndex;
            _playlistLastIndex = sound.objectState._lastPlayed;
            _playlistSecondLastIndex = sound.objectState._secondLastPlayed;
            listed = true;
        }
        else if (input is TatSoundContainer)
        {
            TatSoundContainer container = input as TatSoundContainer;
            length = container.containerItems.Count;
            _playlistIndex = container.objectState._currentIndex;
            _playlistLastIndex = container.objectState._lastPlayed;
            _playlistSecondLastIndex = container.objectState._secondLastPlayed;
            listed = true;
        }

        bool success = false;

        if (listed)
        {
            if (length <= 0)
            {
                if(config.debugMode)
                    Debug.Log("TAT - " + input.name + "'s playlist is empty!");
                return false;
            }
            else if (length > 1)
            {
                // Weighted choice is only available for TatSound. A container with
                // WeightedPlayback set falls through to the random or sequential branches.
                if (input.playbackProp != null && input.playbackProp.WeightedPlayback && input is TatSound)
                {
                    int totalWeight = 0;
                    int weightedItems = 0;
                    TatSound sound = input as TatSound;
                    for (int i = 0; i < length; i++)
                    {
                        totalWeight += sound.Items[i].weight;
                        if (sound.Items[i].weight > 0)
                            weightedItems++;
                    }

                    int choice = -1;
                    // This loop rolls until LastPlayedCheck passes. The no-repeat rule counts only
                    // the items that have weight, so with one or none it passes at once (a total
                    // weight of 0 always gives item 0).
                    while (true)
                    {
                        choice = Random.Range(0, totalWeight);
                        _playlistIndex = GetWeightedClip(input, choice, totalWeight);

                        if (LastPlayedCheck(weightedItems))
                        {
                            success = true;
                            break;
                        }
                    }
                }
                else if (input.playbackProp != null && input.playbackProp.RandomizeList)
                {
                    // Rerolls until LastPlayedCheck passes. With 3 items, last 0 and second-last
                    // 2, only index 1 is accepted.
                    while (true)
                    {
                        _playlistIndex = Random.Range(0, length);

                        if (LastPlayedCheck(length))
                        {
                            success = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Sequential mode wraps around: with 3 items and the current index at 2, the
                    // step reaches 3 and resets to 0.
                    _playlistIndex++;
                    if (_playlistIndex == length)
                        ResetPlaylist();
                    success = true;
                }
            }
            else
            {
                ResetPlaylist();
                success = true;
            }
        }
        else
            success = true;

        // Writes back even when success is false only on the empty-list return, which exits
        // earlier, so a stored index always comes from a completed choice.
        if (input is TatSound || input is TatSoundContainer)
        {
            input.objectState._currentIndex = _playlistIndex;
            input.objectState._secondLastPlayed = input.objectState._lastPlayed;
            input.objectState._lastPlayed = _playlistIndex;
        }

        // Leaves neutral scratch values so no stale indices carry over into the next object's
        // check.
        length = 0;
        _playlistIndex = 0;
        _playlistLastIndex = 0;
        _playlistSecondLastIndex = -1;

        return success;

    }

    /// <summary>
    /// Walks the items' running weight total and returns the first item whose total exceeds choice.
    /// With weights [2, 0, 3], a choice of 0–1 gives item 0 and 2–4 gives item 2; a zero-weight
    /// item is never picked. When nothing matches, it returns 0.
    /// </summary>
    private int GetWeightedClip(TatSoundObject input, int choice, int totalWeight)
    {
        int myIndex = 0;
        int weightTotal = 0;

        if (input != null)
        {
            TatSound sound = input as TatSound;

            for (int i = 0; i < sound.Items.Count; i++)
            {
                weightTotal += sound.Items[i].weight;

                if (choice < weightTotal)
                {
                    myIndex = i;
                    break;
                }
            }
        }

        return myIndex;
    }

    /// <summary>
    /// Applies the DontRepeatLast rule of the object on top of the hierarchy. With more than two
    /// candidates the pick must differ from both of the last two; with exactly two, it need only
    /// differ from the last.
    /// </summary>
    private bool LastPlayedCheck(int length)
    {
        if (length > 1 && soundHierarchy[currentLevel].playbackProp.DontRepeatLast)
        {
            if (length > 2)
            {
                if (_playlistIndex != _playlistLastIndex && _playlistIndex != _playlistSecondLastIndex)
                    return true;
                else
                    return false;
            }
            else
            {
                if (_playlistIndex != _playlistLastIndex)
                    return true;
                else
                    return false;
            }
        }
        else
            return true;
    }

    /// <summary>
    /// Affects only the scratch index that PlaylistLogic writes back; it does not touch
    /// objectState.
    /// </summary>
    public void ResetPlaylist()
    {
        _playlistIndex = 0;
    }

    #region - Property Accumulators
    /// <summary>
    /// Multiplies the stored playback volumes of every level above the current one, then rolls a
    /// fresh volume for the current level.
    /// </summary>
    private float AccumVolume()
    {
        float vol = 1;
        for (int i = 0; i < currentLevel; i++)
        {
            vol *= soundHierarchy[i].objectState._playBackVolume;
        }

        vol *= GenerateVolume(currentLevel);
        return vol;
    }

    /// <summary>
    /// With RandomizeVolume set, the level is converted to decibels, moved by a random amount
    /// between RandomVolumeRange and 0, and converted back. The result is clamped to 0–1.
    /// </summary>
    public float GenerateVolume(int inceptionLevel)
    {
        float vol = soundHierarchy[inceptionLevel].MainVolume;
        if (soundHierarchy[inceptionLevel].audioProp != null && soundHierarchy[inceptionLevel].audioProp.RandomizeVolume)
        {
            vol = TatUtil.LinearToDecibel(vol);
            vol += Random.Range(soundHierarchy[inceptionLevel].audioProp.RandomVolumeRange, 0);
            vol = TatUtil.DecibelToLinear(vol);
        }
        return Mathf.Clamp01(vol);
    }

    /// <summary>
    /// Any level that forces to point turns it on for the voice.
    /// </summary>
    private bool AccumForcePoint()
    {
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].spacialProp != null && soundHierarchy[i].spacialProp._forceToPoint)
                return true;
        }
        return false;
    }

    private bool AccumBypassFx()
    {
        for (int i = 0; i < currentLevel; i++)
        {
            if (soundHierarchy[i].setupProp != null && soundHierarchy[i].setupProp.BypassFx)
                return true;
        }
        return false;
    }

    /// <summary>
    /// This and the two listener accumulators below act as an OR: any level that sets the flag
    /// turns it on.
    /// </summary>
    private bool AccumBypassEarFx()
    {
        bool output = false;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].setupProp != null && soundHierarchy[i].setupProp.BypassListenerFx)
            {
                output = true;
                return output;
            }
        }

        return output;
    }

    private bool AccumBypassEarPause()
    {
        bool output = false;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].setupProp != null && soundHierarchy[i].setupProp.IgnoreListenerPause)
            {
                output = true;
                return output;
            }
        }

        return output;
    }

    private bool AccumBypassEarVolume()
    {
        bool output = false;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].setupProp != null && soundHierarchy[i].setupProp.IgnoreListenerVolume)
            {
                output = true;
                return output;
            }
        }

        return output;
    }

    /// <summary>
    /// Multiplies the St2pitch conversion of each level's pitch. When randomizing, RandomRange is
    /// given twice RandomPitchRange as its spread. One zero factor makes the product zero, and the
    /// result is clamped to ±4.
    /// </summary>
    private float AccumPitch()
    {
        float pit = 1;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].audioProp != null)
            {
                float mul;
                if(soundHierarchy[i].audioProp.RandomizePitch)
                    mul = TatUtil.RandomRange(soundHierarchy[i].audioProp.MainPitch, soundHierarchy[i].audioProp.RandomPitchRange * 2);
                else
                    mul = soundHierarchy[i].audioProp.MainPitch;

                pit *= TatUtil.St2pitch(mul);
            }
        }

        if(pit == 0 && config.debugMode)
            Debug.LogWarning("TAT - triggered "+soundHierarchy[currentLevel]+" with a accumulative pitch of 0 !");

        return Mathf.Clamp(pit, -4, 4);
    }

    /// <summary>
    /// Any level that enables the low-pass filter enables it on the voice.
    /// </summary>
    private bool AccumLpf()
    {
        bool output = false;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].audioProp != null && soundHierarchy[i].audioProp.LowFilterEnable)
            {
                output = true;
                return true;
            }
        }
        return output;
    }

    /// <summary>
    /// Keeps the lowest cutoff among the levels that have audio properties, starting from 22000.
    /// Every such level counts, whether or not its own filter is enabled.
    /// </summary>
    private float AccumLpfFreq()
    {
        float freq = 22000;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].audioProp != null)
            {
                float thisFreq = soundHierarchy[i].audioProp.LowFilterFreq;
                if (thisFreq < freq)
                    freq = thisFreq;
            }
        }
        return freq;
    }

    /// <summary>
    /// The highest Q wins, and 1 is the floor.
    /// </summary>
    private float AccumLpfQ()
    {
        float q = 1;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].audioProp != null)
            {
                float thisQ = soundHierarchy[i].audioProp.LowFilterQ;
                if (thisQ > q)
                    q = thisQ;
            }
        }
        return q;
    }

    /// <summary>
    /// Any level that enables the high-pass filter enables it on the voice.
    /// </summary>
    private bool AccumHpf()
    {
        bool output = false;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].audioProp != null && soundHierarchy[i].audioProp.HighFilterEnable)
            {
                output = true;
                return true;
            }
        }

        return output;
    }

    private float AccumHpfFreq()
    {
        // High-pass cutoff accumulation starts at 10 Hz and keeps the highest value it finds.
        float freq = 10;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].audioProp != null)
            {
                float thisFreq = soundHierarchy[i].audioProp.HighFilterFreq;
                if (thisFreq > freq)
                    freq = thisFreq;
            }
        }
        return freq;
    }

    /// <summary>
    /// The highest Q wins, and 1 is the floor.
    /// </summary>
    private float AccumHpfQ()
    {
        float q = 1;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].audioProp != null)
            {
                float thisQ = soundHierarchy[i].audioProp.HighFilterQ;
                if (thisQ > q)
                    q = thisQ;
            }
        }
        return q;
    }

    /// <summary>
    /// Any level with Hrtf set turns on spatialize.
    /// </summary>
    private bool AccumHrtf()
    {
        bool output = false;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].spacialProp != null && soundHierarchy[i].spacialProp.Hrtf)
                output = true;
        }
        return output;
    }

    /// <summary>
    /// Multiplies every level's blend, so a 0.5 parent and a 0.5 child give 0.25, clamped to 0–1.
    /// </summary>
    private float AccumSpacialBlend()
    {
        float s = 1;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].spacialProp != null)
            {
                float blend = soundHierarchy[i].spacialProp.SpacialBlend;
                s *= blend;
            }
        }
        return Mathf.Clamp01(s);
    }

    private float AccumPan()
    {
        float p = 0;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].spacialProp != null)
            {
                float pa = soundHierarchy[i].spacialProp.Pan;
                if (pa != p)
                    p += pa;
            }
        }
        return Mathf.Clamp(p, -1f, 1f);
    }

    /// <summary>
    /// Adds each level's spread, clamped to 0–360 degrees.
    /// </summary>
    private float AccumSpread()
    {
        float s = 0;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].spacialProp != null)
            {
                float sp = soundHierarchy[i].spacialProp.Spread;
                s += sp;
            }
        }
        return Mathf.Clamp(s, 0, 360f);
    }

    /// <summary>
    /// Multiplies each level's doppler level, clamped to 0–5.
    /// </summary>
    private float AccumDoppler()
    {
        float d = 1;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].spacialProp != null)
            {
                float dp = soundHierarchy[i].spacialProp.DopplerLevel;
                d *= dp;
            }
        }
        return Mathf.Clamp(d, 0, 5);
    }

    /// <summary>
    /// Multiplies each level's reverb zone mix, clamped to 0–1.1.
    /// </summary>
    private float AccumVerbMix()
    {
        float v = 1;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].spacialProp != null)
            {
                float vm = soundHierarchy[i].spacialProp.ReverbZoneMix;
                v *= vm;
            }
        }
        return Mathf.Clamp(v, 0, 1.1f);
    }

    /// <summary>
    /// The deepest level with spatial properties decides the falloff. The codes 0, 1 and 2 map to
    /// Logarithmic, Linear and Custom in SetSourceProperties.
    /// </summary>
    private byte AccumFalloff()
    {
        byte f = 0;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].spacialProp != null)
            {
                if (soundHierarchy[i].spacialProp.FallOff == TatManager.AvailableFallOffs.Logarithmic)
                {
                    f = 0;
                }
                if (soundHierarchy[i].spacialProp.FallOff == TatManager.AvailableFallOffs.Linear)
                {
                    f = 1;
                }
                if (soundHierarchy[i].spacialProp.FallOff == TatManager.AvailableFallOffs.Custom)
                {
                    f = 2;
                }
            }
        }

        return f;
    }

    private float AccumMinDist()
    {
        float d = 1;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[currentLevel].spacialProp != null)
            {
                float min = soundHierarchy[currentLevel].spacialProp.MinDistance;
                if (min != d)
                    return min;
            }
        }

        return d;
    }

    /// <summary>
    /// Returns the MaxDistance of the outermost level whose value differs from 100, or 100 when
    /// none does.
    /// </summary>
    private float AccumMaxDist()
    {
        float d = 100;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i].spacialProp != null)
            {
                float max = soundHierarchy[i].spacialProp.MaxDistance;
                if (max != d)
                    return max;
                else
                    d = max;
            }
        }

        return d;
    }

    private UnityEngine.Audio.AudioMixerGroup AccumGroup()
    {
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[currentLevel] != null)
            {
                return soundHierarchy[i].MixerGroup;
            }
        }
        return null;
    }

    /// <summary>
    /// Takes the largest fade-in time across the levels, with a floor of 0.01 s. Levels of 0, 0.5
    /// and 0.2 give 0.5.
    /// </summary>
    private float AccumFadeIn()
    {
        float output = 0;
        for (int i = 0; i <= currentLevel; i++)
        {
            if(soundHierarchy[i] != null)
            {
                if (output == 0)
                    output = soundHierarchy[i].fadeInTime;
                else
                {
                    float fade = soundHierarchy[i].fadeInTime;
                    if (fade >= output)
                        output = fade;
                }
            }
        }
        if (output < .01f)
            output = .01f;

        return output;
    }

    /// <summary>
    /// Takes the largest fade-out time across the levels, with a floor of 0.01 s.
    /// </summary>
    private float AccumFadeOut()
    {
        float output = 0;
        for (int i = 0; i <= currentLevel; i++)
        {
            if (soundHierarchy[i] != null)
            {
                if (output == 0)
                    output = soundHierarchy[i].fadeOutTime;
                else
                {
                    float fade = soundHierarchy[i].fadeOutTime;
                    if (fade >= output)
                        output = fade;
                }
            }
        }
        if (output < .01f)
            output = .01f;

        return output;
    }
    #endregion

    #region - Generate Sound Components
    /// <summary>
    /// Configures the voice stored in input.objectState. InstanciateChild must have set
    /// _childController and _audioSrc, and the hierarchy must still hold the chain down to input,
    /// because every Accum call reads it. The trigger values are stored on the child controller as
    /// well as applied to the source.
    /// </summary>
    public void SetSourceProperties(TatSoundObject input)
    {
        input.objectState._childController.fadeInTime = AccumFadeIn();
        input.objectState._childController.fadeOutTime = AccumFadeOut();

        //ConfigSetup
        input.objectState._audioSrc.bypassEffects = AccumBypassFx();
        // Of these flags, listener effects, listener pause and listener volume each come from
        // AccumBypass* helpers that OR across the levels.
        input.objectState._audioSrc.bypassListenerEffects = AccumBypassEarFx();
        input.objectState._audioSrc.ignoreListenerPause = AccumBypassEarPause();
        input.objectState._audioSrc.ignoreListenerVolume = AccumBypassEarVolume();

        //AudioSettings 
        if (input.audioProp != null) 
            input.objectState._audioSrc.loop = input.audioProp.Looping;
        else
            input.objectState._audioSrc.loop = false;

        input.objectState._childController._triggerVolume = input.objectState._audioSrc.volume = AccumVolume();

        input.objectState._childController._triggerPitch = input.objectState._audioSrc.pitch = AccumPitch();

        if(AccumLpf())
        {
            var lpf = input.objectState._childController.lpf;
            lpf.enabled = true;
            input.objectState._childController._triggerLpf = lpf.cutoffFrequency = AccumLpfFreq();
            lpf.lowpassResonanceQ = AccumLpfQ();
        }
            
        if (AccumHpf())
        {
            var hpf = input.objectState._childController.hpf;
            hpf.enabled = true;
            input.objectState._childController._triggerHpf = hpf.cutoffFrequency = AccumHpfFreq();
            hpf.highpassResonanceQ = AccumHpfQ();
        }
        
        //Panning, Spacelization etc
        if (input.spacialProp != null)
        {
            // Spatial settings come only from the object's own mode. Without spacialProp this
            // block leaves the source's distance and pan settings as they were.
            if (input.spacialProp.spacialMode == TatManager.SpacialMode.spacial)
            {
                input.objectState._audioSrc.spatialize = AccumHrtf();
                input.objectState._audioSrc.spatialBlend = AccumSpacialBlend();
                
                input.objectState._audioSrc.panStereo = 0;

                input.objectState._audioSrc.spread = AccumSpread();
                input.objectState._audioSrc.dopplerLevel = AccumDoppler();

                byte falloff = AccumFalloff();
                if (falloff == 0)
                    input.objectState._audioSrc.rolloffMode = AudioRolloffMode.Logarithmic;
                if (falloff == 1)
                    input.objectState._audioSrc.rolloffMode = AudioRolloffMode.Linear;
                if (falloff == 2)
                    input.objectState._audioSrc.rolloffMode = AudioRolloffMode.Custom;

                input.objectState._audioSrc.minDistance = AccumMinDist();
                input.objectState._audioSrc.maxDistance = AccumMaxDist();
            }
            else
            {
                input.objectState._audioSrc.spatialize = false;
                input.objectState._audioSrc.spatialBlend = 0;
                input.objectState._audioSrc.panStereo = AccumPan();
                input.objectState._audioSrc.dopplerLevel = 0;
            }
        }

        input.objectState._audioSrc.reverbZoneMix = AccumVerbMix();
        
        if(input._followAction != null)
            input.objectState._childController._followAction = input._followAction;

        // Reads the current trigger's instance, so this needs a non-null soundInstance, which the
        // Trigger path provides.
        if (soundInstance.rtpcSubscriber)
            input.objectState._childController._rtpcEnable = true;

        input.objectState._audioSrc.outputAudioMixerGroup = AccumGroup();

        // The clip is assigned last, from _nextSound, which Play or RunAmbience set before
        // claiming the voice.
        input.objectState._audioSrc.clip = input.objectState._nextSound;
    }

    /// <summary>
    /// Gets a voice by reusing reuse or asking the pool, at the object's priority or at 0 when
    /// there is no object, then places it and links it. Returns null when no voice is free, or when
    /// there is no placement and no clip.
    /// </summary>
    private TatChildController InstanciateChild(TatSoundObject input, AudioClip clip = null, TatChildController reuse = null)
    {
        TatChildController childAudio = reuse;
      
        if (childAudio == null && input != null)
            childAudio = TatPoolHostController.Instance.GetVoice(input.Priority);
        else if (childAudio == null)
            childAudio = TatPoolHostController.Instance.GetVoice(0);

        if (childAudio != null)
        {
            //Spacial
            if (input != null)
            {
                if (input.spacialProp != null && input.spacialProp.spacialMode == TatManager.SpacialMode.spacial)
                {
                    // Only spatial objects set this; non-spatial voices keep the flag they had.
                    childAudio._forceToPoint = AccumForcePoint();
                }
            }

            //containers and ambiences only pass audioparent, sounds only pass a clip
            //both pass a clip for naming

            if (audioParent != null)
                childAudio.SetParent(audioParent);
            else if (audioPosition != null)
                childAudio.SetPosition(audioPosition);
            else if (clip == null)//if the attempt to set parent or position failed...
            {
                // The voice was already taken from the pool, so it is given back before returning
                // null.
                Debug.LogError("TAT - Cild: core logic was missing position to pass!");
                childAudio.ReclaimChild(0, true);
                return null;
            }
            
            childAudio.TimeStamp = TatUtil.Timestamp();

            if (soundInstance != null)
                soundInstance.AddChild(childAudio);

            //Link the objects
            if (input != null)
            {
                // Links the object's shared state to this voice. Play, SetSourceProperties and
                // RunAmbience read _childController and _audioSrc from here.
                input.objectState._childController = childAudio;
                input.objectState._audioSrc = childAudio.source;
                input.objectState._blendChildren.Add(childAudio);

                childAudio._parentSound = input;
                // The hash of the object's name is the key CheckPlayable uses with KeyQuery, so
                // voice limits count every voice claimed under the same name.
                childAudio.hash = Animator.StringToHash(input.name);
            }
            else
            {
                childAudio.hash = Animator.StringToHash(clip.name);
            }

            return childAudio;
        }

        return null;
    }
    #endregion

    #region - Limiters - attempted play info
    /// <summary>
    /// True only for the four playable types; TatStop and TatParamSet fail here and get no
    /// instance.
    /// </summary>
    private bool CheckSound(TatSoundObject target)
    {
        if (target is TatSoundContainer || target is TatSound || target is TatClip || target is TatAmbience)
            return true;

            return false;
    }

    private bool CheckVolume(TatSoundObject input)
    {
        // The comparison is strict: a MainVolume equal to MinimumVolume, for example 0.2 against
        // 0.2, is gated out.
        if (input.MainVolume > input.MinimumVolume)
            return true;

        return false;
    }

    private bool CheckPlayable(TatSoundObject input)
    {
        // Counts the live voices with this object's name hash against MaxVoices. At the limit,
        // DestroyOldest takes over a child through GetChild and stores it in objectState, and Play
        // then reuses it as its voice. This runs after HirearchySet, which resets objectState. A
        // MaxVoices of 0 means unlimited, and a negative value is rejected.
        if (input.MaxVoices > 0)
        {
            int hash = Animator.StringToHash(input.name);
            List<TatChildController> pulledResults = TatPoolHostController.Instance.KeyQuery(hash);
            if (pulledResults.Count < input.MaxVoices)
                return true;

            //Destroy oldest check
            if (input.DestroyOldest)
            {
                input.objectState._childController = TatPoolHostController.Instance.GetChild(hash, true);
                return true;
            }

            return false;
        }

        if (input.MaxVoices == 0)//infiinte
            return true;

        Debug.LogError("TAT - invalid maxVoices set");
        return false;
    }
    #endregion 

    /// <summary>
    /// Clears the position so that InstanciateChild uses only the transform.
    /// </summary>
    void SetParent(Transform parent)
    {
        audioParent = parent;
        audioPosition = null;
    }

    /// <summary>
    /// Clears the parent so that InstanciateChild falls through to the position.
    /// </summary>
    void SetPosition(Vector3 position)
    {
        audioParent = null;
        audioPosition = position;
    }
}
