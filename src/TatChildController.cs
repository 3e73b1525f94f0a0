/*
 * Runs one pooled audio voice that stays alive and is reused. It holds the AudioSource and
 * filters, places the voice at a point or on a followed Transform, applies the combined volume and
 * pitch, and hands the voice back to TatPoolHostController when it ends. Reset clears the per-play
 * state. On its first call it also fetches the components and starts CustomUpdate, which checks
 * every 0.1 s for follow-actions, finished playback and pending fade-out pooling. LateUpdate does
 * per-frame following and advances the clock of virtualized voices. With virtualization enabled,
 * InstanceUpdate moves the voice between the pool host's activeVoices and virtualVoices lists when
 * volume or pitch reaches zero.
 */
using UnityEngine;
using System.Collections;

public class TatChildController : MonoBehaviour
{
    /// <summary>
    /// Guards the one-time component lookup in Reset, so the CustomUpdate coroutine is started once
    /// per object, however often the voice is reused.
    /// </summary>
    private bool hasSetup;

    //IMPORTANT - properties that are read from outside!
    public bool enablePooling = true;
    public Transform _audioParent;
    public bool needsTransform;
    public bool ShowDefaultInspector = true; //toggle for custom inspector in editor
    public TatInstance Instance;
    public TatSoundObject _parentSound;
    public Vector3 _audioPosition = new Vector3();
    public bool _forceToPoint;
    public Transform ChildTransform { get; private set; }

    public AudioSource source;
    public AudioLowPassFilter lpf;
    public AudioHighPassFilter hpf;
    public bool isVirtual = false;
    public float virtualPosition;

    public byte priority = 128;

    public float _triggerVolume = 1f;
    public float _triggerPitch = 1f;
    public float _triggerLpf = 22000f;
    public float _triggerHpf = 10f;

    public float instanceVolume = 1f;
    public float instancePitch = 1f;
    private float volumeMultiplier = 1f;

    /// <summary>
    /// _claimed marks the voice as in use. claiming is set by ReclaimChild while a fade-out runs,
    /// and UpdateBehavior pools the voice once that fade is no longer running.
    /// </summary>
    public bool _claimed = false;
    private bool claiming;

    //Miscellaneous
    public float TimeStamp;
    public int hash;

    //Fading
    public float fadeInTime, fadeOutTime;
    public bool _rtpcEnable = false;

    //Follow-Action
    public TatSoundObject _followAction;
    public bool _followActionsComplete;

    private GoTween fadeTween;
    private FloatTweenProperty fadeVolumeProperty;
    private GoTweenConfig fadeTweenConfig;


    /// <summary>
    /// Remembers that the previous tick saw the voice claimed, so CustomUpdate runs UpdateBehavior
    /// one extra time after _claimed turns false.
    /// </summary>
    private bool updating;
    private WaitForSeconds waitSecondFraction = new WaitForSeconds(0.1f);
    /// <summary>
    /// -1 means "not computed yet". UpdateBehavior fills it in once per play, and Reset puts it
    /// back to -1.
    /// </summary>
    private float followActionTimer = -1f;

    /// <summary>
    /// Taken from the static instance when this component is created, not looked up again on each
    /// use.
    /// </summary>
    private TatPoolHostController poolHost = TatPoolHostController.Instance;


    /// <summary>
    /// The fade tween writes this property by name, so the setter's InstanceUpdate call turns each
    /// tween step into a new source volume.
    /// </summary>
    public float VolumeMultiplier
    {
        get
        {
            return volumeMultiplier;
        }
        set
        {
            volumeMultiplier = value;

            InstanceUpdate();
        }
    }

    public bool FadeRunning
    {
        get
        {
            return fadeTween != null && fadeTween.state == GoTweenState.Running;
        }
    }


    //Fade methods
    public void FadeIn(float time)
    {
        // Starting from zero goes through InstanceUpdate. With virtualization enabled this
        // virtualizes the voice, and the first non-zero step of the tween devirtualizes it again.
        VolumeMultiplier = 0f;
        TweenVolume(time, 1f);
    }

    public void FadeOut(float time)
    {
        TweenVolume(time, 0f);
    }

    /// <summary>
    /// The tween config and property are built once and reused, and only the end value changes per
    /// call. A running fade is destroyed first so that two tweens never write VolumeMultiplier at
    /// once.
    /// </summary>
    private void TweenVolume(float time, float target)
    {
        //initialize TWEEN --------
        if (fadeTweenConfig == null)
        {
            fadeTweenConfig = new GoTweenConfig();
            fadeVolumeProperty = new FloatTweenProperty("VolumeMultiplier", 0f);

            fadeTweenConfig.addTweenProperty(fadeVolumeProperty);
            fadeTweenConfig.setEaseType(GoEaseType.Linear);
            fadeTweenConfig.setUpdateType(GoUpdateType.LateUpdate);
        }

        if (fadeTween != null)
        {
            fadeTween.destroy();
            fadeTween = null;
        }

        fadeVolumeProperty.resetWithNewEndValue(target);
        fadeTween = Go.to(this, time, fadeTweenConfig);
    }

    private void KillTween()
    {
        if (fadeTween != null)
        {
            fadeTween.destroy();
            fadeTween = null;
        }
    }
    //---------------------

    void Awake()
    {
        if (ChildTransform == null)
        {
            ChildTransform = transform;
        }

        if (ChildTransform.localPosition != Vector3.zero)
        {
            ChildTransform.localPosition = Vector3.zero;
        }

        // Every voice lives under the pool transform at local zero until a play positions it.
        if (ChildTransform.parent != TatPoolHostController.PoolTransform)
        {
            ChildTransform.parent = TatPoolHostController.PoolTransform;
        }
        
        Reset();
    }

    //All TatChildren are permanent, use Reset instead of new TatChildController()
    public void Reset(bool forceSetup = false)
    {
        _parentSound = null;
        needsTransform = false;
        Instance = null;

        TimeStamp = 0f;
        hash = -1;

        if (!hasSetup)
        {
            //"I'm lucky" for one time intitialisation! :D
            source = GetComponent<AudioSource>();
            lpf = GetComponent<AudioLowPassFilter>();
            hpf = GetComponent<AudioHighPassFilter>();
            hasSetup = true;

            // The coroutine keeps running for the whole life of the object, claimed or not.
            StartCoroutine(CustomUpdate());
        }

        virtualPosition = 0f;
        lpf.enabled = false;
        hpf.enabled = false;
        _followAction = null;
        _followActionsComplete = false;
        followActionTimer = -1f;

        _triggerVolume = instanceVolume = 1f;
        _triggerPitch = instancePitch = 1f;
        claiming = false;
        _claimed = false;
        isVirtual = false;
        ChildTransform.position = Vector3.zero;
        volumeMultiplier = 1f;
        // Stops a fade left over from the previous play, so it can't keep changing the volume
        // after the voice is reused.
        KillTween();
    }

    //CustomUpdate is always running if a TatChild exists 
    IEnumerator CustomUpdate()
    {
        while (true)
        {
            if (_claimed)
            {
                updating = true;
                UpdateBehavior();
            }
            else if (updating)
            {
                //runs just a single time after the FadeOut tween is completed
                UpdateBehavior();
                updating = false;
            }

            yield return waitSecondFraction;
        }
    }

    /// <summary>
    /// Example of the follow-action timer: clip length 5 s and follow fadeInTime 0.5 give 5 - 0.5 -
    /// 0.01 = 4.49. Once source.time reaches 4.49, the follow sound starts so its fade-in overlaps
    /// the tail of this clip.
    /// </summary>
    private void UpdateBehavior()
    {
        if (_followAction != null && !_followActionsComplete && !source.loop)
        {
            if (_followAction.fadeInTime > 0f && followActionTimer < 0f) //time is already upcalculated in milisecond grid
            {
                followActionTimer = (source.clip.length - _followAction.fadeInTime - 0.01f);
            }

            if (followActionTimer > 0f && source.time >= followActionTimer)
            {
                TriggerFollowAction();
                _followActionsComplete = true;
            }
        }

        // When a non-virtual claimed voice has stopped, a pending follow action fires on this
        // tick. Because _followActionsComplete is now true, the next tick takes the else branch
        // and reclaims, and since the source isn't playing that pools at once.
        if (!source.isPlaying && _claimed && !isVirtual)
        {
            if (_followAction != null && !_followActionsComplete)
            {
                TriggerFollowAction();
                _followActionsComplete = true;
            }
            else
            {
                ReclaimChild(-1f, false);
            }
        }

        // Finishes a fade-out that ReclaimChild started. The voice stays claimed and audible until
        // the tween stops running.
        if (claiming && !FadeRunning)
        {
            Pool(false);
        }
    }


    void LateUpdate()
    {
        // An unclaimed voice that is still marked virtual is pooled on the next frame.
        if (!_claimed)
        {
            if (isVirtual)
            {
                Pool(false);
            }
            return;
        }

        //needsTransform means _audioParent != null should be true
        if (needsTransform && _audioParent == null)
        {
            // The followed object was destroyed, so the voice is dropped right away without a
            // fade.
            ReclaimChild(0f, true);
            return;
        }

        if (isVirtual)
        {
            // A paused virtual voice keeps a simulated play clock. Devirtualize then seeks to
            // where playback would be, and SetVirtualPosition ends the voice once the clock passes
            // the clip length.
            SetVirtualPosition(virtualPosition + Time.deltaTime);
            return;
        }

        //following the assigned parent object if reparenting is allowed, executed in LateUpdate for safety
        if (_audioParent != null && TatManager.Instance.config.ReparentTransform)
        {    
            ChildTransform.position = _audioPosition = _audioParent.position;
        }
    }


    /// <summary>
    /// -1 marks a looping virtual voice that has no clock to advance. Example: clip length 3,
    /// stored 2.98 plus a frame of 0.03 gives 3.01, which is more than 3, so the follow action
    /// fires and the voice is reclaimed or pooled.
    /// </summary>
    public void SetVirtualPosition(float value)
    {
        if (virtualPosition == -1f)
        {
            return;
        }

        if (source.loop)
        {
            virtualPosition = -1f;
        }
        else if (source.clip == null)
        {
            Debug.LogError("Shouldn't set virtual position without a clip!");
        }
        else if (value > source.clip.length)
        {
            if (_followAction != null && !_followActionsComplete)
            {
                TriggerFollowAction();
                _followActionsComplete = true;
            }

            if (_claimed)
            {
                ReclaimChild(-1f, false);
            }
            else
            {
                source.volume = 0f; //execuse to turn off volume for this pool-ready instance
                Pool(false);
            }
        }
        else
        {
            virtualPosition = value;
        }
    }


    /// <summary>
    /// Example: trigger volume 0.8, instance volume 0.5 and multiplier 1 give source volume 0.4.
    /// Pitch is trigger pitch times instance pitch, and the fade multiplier does not affect it.
    /// </summary>
    public void InstanceUpdate()
    {
        if (source != null)
        {
            source.volume = _triggerVolume * instanceVolume * volumeMultiplier;
            source.pitch = _triggerPitch * instancePitch;

            if (TatManager.Instance.config.enableVirtualization)
            {
                // A voice with both values non-zero resumes if virtual. One with either value at
                // zero is paused as virtual, which keeps silent or frozen voices off the active
                // list.
                if (source.volume != 0 && source.pitch != 0 && isVirtual)
                {
                    //check if virtualized, if we should devirtualize!
                    Devirtualize();
                }
                else if (source.volume == 0 || source.pitch == 0)
                {
                    //check if not virtualized OR faded out, if we should virtualize or stop!
                    if (!isVirtual)
                    {
                        Virtualize();
                    }
                }
            }
        }
        else
        {
            //Sometimes instance is updated but ChildTransform (Awake()) might be not initialized yet 
            EnsureComponents();
        }
    }


    public void Virtualize()
    {
        // Moves the voice from the pool host's active list to its virtual list. The Contains check
        // keeps the virtual list free of duplicates.
        poolHost.activeVoices.Remove(this);
        isVirtual = true;
        if (!poolHost.virtualVoices.Contains(this))
            poolHost.virtualVoices.Add(this);
        source.Pause();

        //if sound loops, virtualized is indicated by -1
        if (source.loop)
        {
            virtualPosition = -1f;
        }
        else
        {
            virtualPosition = source.time;
        }

        if (TatManager.Instance.config.debugMode)
            Debug.Log("TAT - Child: virtualizing (" + source.clip.name + ")");
    }

    public void Devirtualize()
    {
        poolHost.virtualVoices.Remove(this);
        isVirtual = false;

        // A looping voice (-1) resumes from wherever the source was paused. A one-shot seeks to
        // its simulated clock first.
        if (virtualPosition != -1f)
            source.time = virtualPosition;
        source.Play();
        if (!poolHost.activeVoices.Contains(this))
            poolHost.activeVoices.Add(this);

        if (TatManager.Instance.config.debugMode)
            Debug.Log("TAT - Child: de-virtualizing (" + source.clip.name + ")");
    }


    void TriggerFollowAction()
    {
        // The forced-to-point branch starts the follow sound at this voice's position as a
        // separate instance. The other branch follows the current parent and merges the new
        // instance into this one.
        if (_forceToPoint)
        {
            //Child has been already moved to a point, and is planned to continue there
            //So we forward instance position to the Follow-Action instance
            TatManager.PlaySound(_followAction, transform.position, -1f, -1f);
        }
        else
        {
            //moving along a parent is wanted, parent could change, but we still want to move with it,
            //so the parent isn't forwarded
            TatInstance followInstance = TatManager.PlaySound(_followAction, _audioParent, -1f, -1f);
            Instance.MergeInstance(followInstance);
        }
    }


    

    //needed method for cross-scene parenting
    public void SetParent(Transform parent)
    {
        // needsTransform makes LateUpdate reclaim the voice if this parent is later destroyed.
        _audioParent = parent;
        needsTransform = true;

        SetPosition();
    }

    public void SetPosition(Vector3? position)
    {
        // A fixed point replaces any parent, so LateUpdate stops following.
        _audioParent = null;
        needsTransform = false;

        _audioPosition = position.Value;
        SetPosition();
    }

    /// <summary>
    /// With _forceToPoint set, a parent is turned into a snapshot of its current position and then
    /// released, so the voice stays put from then on.
    /// </summary>
    private void SetPosition()
    {
        if (_forceToPoint)
        {
            if (_audioParent != null)
            {
                _audioPosition = _audioParent.position;
                _audioParent = null;
                needsTransform = false;
            }

            ChildTransform.position = _audioPosition;
        }
        else
        {
            if (_audioParent != null)
            {
                if (TatManager.Instance.config.ReparentTransform)
                {
                    ChildTransform.position = _audioPosition = _audioParent.position;
                }
                else
                {
                    // With reparenting disabled the voice keeps its previous position, and
                    // LateUpdate won't follow the parent either.
                    Debug.LogWarning("TAT - Child: moving sound disbabled (reparenting)!");
                }
            }
            else
            {
                ChildTransform.position = _audioPosition;
            }
        }
    }

    //turns component on if dropped out, bacause of missing Tat controller (and then needing a TAT backup)
    private void EnsureComponents()
    {
        // Adds whichever audio components are missing. If Awake hasn't run yet (no
        // ChildTransform), it runs Awake instead, which resets the voice.
        if (ChildTransform != null)
        {
            if (source == null) { source = gameObject.AddComponent<AudioSource>(); }
            if (lpf == null) { lpf = gameObject.AddComponent<AudioLowPassFilter>(); }
            if (hpf == null) { hpf = gameObject.AddComponent<AudioHighPassFilter>(); }
        }
        else
        {
            Awake();
        }
    }

    /// <summary>
    /// A voice that is silent, virtual, forced or given a zero fade is pooled now. Otherwise a
    /// negative fade falls back to fadeOutTime (for example -1 with fadeOutTime 2 gives a 2 s
    /// fade), and UpdateBehavior pools the voice once the fade ends.
    /// </summary>
    public void ReclaimChild(float claimFadeOut = -1f, bool force = false)
    {
        if (source == null)
        {
            return;
        }

        if (!source.isPlaying || isVirtual || force || claimFadeOut == 0f)
        {
            Pool(force);
        }
        else
        {
            if (claimFadeOut < 0f)
            {
                claimFadeOut = fadeOutTime;
            }

            EnsureComponents();

            FadeOut(claimFadeOut);
            claiming = true;
        }
    }


    /// <summary>
    /// Detaches the voice from its instance and resets that instance when the last child leaves. It
    /// removes the voice from the parent sound's blend list and clears that sound's instance list
    /// when the blend list empties, then returns the voice to the pool host. With enablePooling
    /// off, only Stop and Reset run.
    /// </summary>
    void Pool(bool force = false)
    {
        //turns the sound off
        source.Stop();

        if (enablePooling)
        {
            if (force && _parentSound != null && _parentSound.objectState != null)
                _parentSound.objectState.Reset();

            if (Instance != null)
            {
                if (Instance.instanceChildren.Contains(this))
                {
                    Instance.instanceChildren.Remove(this);
                }

                if (Instance.instanceChildren.Count == 0)
                {
                    Instance.Reset();
                }
            }

            if (_parentSound != null)
            {
                _parentSound.objectState._blendChildren.Remove(this);
                if (_parentSound.objectState._blendChildren.Count <= 0)
                {
                    _parentSound.objectState._instances.Clear();
                }
            }
            
            poolHost.PutVoice(this);
        }
        Reset();
    }


    /// <summary>
    /// In the editor, draws the source's min and max distance as two spheres around the voice.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, GetComponent<AudioSource>().minDistance);
        Gizmos.DrawWireSphere(transform.position, GetComponent<AudioSource>().maxDistance);
    }
}
