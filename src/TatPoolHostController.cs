/*
 * Keeps a pool of audio voice objects created from a prefab and moves each voice between three
 * lists (available, active and virtual), alongside a pool of TatInstance objects. EnsureSetup
 * links the singleton, copies the voice limits from the config and fills the pool. After that,
 * LateUpdate tops up capacity every frame and runs a fuller cleanup about every two seconds.
 * GetVoice hands out an available voice, creates one, or steals an active voice when at capacity.
 * PutVoice and ActivateVoice move a voice between lists without duplicating it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TatPoolHostController : MonoBehaviour
{
    //Singleton Instance
    public static TatPoolHostController _instance = null;
    public static TatPoolHostController Instance
    {
        get
        {
            return _instance;
        }
    }

    //Shorthand
    public static Transform PoolTransform;

    //Has game setup run?
    public static bool hasSetup = false;

    //Prefab
    public GameObject AudioChildPrefab;
    //Control
    public int minCapapcity;
    public int maxCapacity;
    public int bufferSize = 3;
    //Debug 
    int voiceEnum = -1;

    //Management Lists
    public List<TatChildController> availableVoices = new List<TatChildController>(30);
    public List<TatChildController> activeVoices = new List<TatChildController>(30);
    public List<TatChildController> virtualVoices = new List<TatChildController>(30);

    public List<TatInstance> availableInstances = new List<TatInstance>(40);
    public List<TatInstance> activeInstances = new List<TatInstance>(40);

    //Slow Update Management
    float slowUpdate = 0;
    float slowUpdateCycle = 2;
    bool forceCleanup = false;
    int freeVoices;

    ///// GENERAL - Startup ////
    #region startup
    void Awake()
    {
        _instance = this;//Establish Singleton
        EnsureSetup();
    }
    /// <summary>
    /// Once it succeeds, it returns at once on later calls. It returns false and leaves hasSetup
    /// false, so a later call can retry, when no instance can be found or when TatManager is
    /// missing.
    /// </summary>
    public static bool EnsureSetup()
    {
        if (hasSetup)
            return hasSetup;

        if(Instance == null)
        {
            if(TatManager.Instance != null)
            {
                // Without its own Awake having run, the controller is looked up on TatManager's
                // GameObject.
                _instance = TatManager.Instance.gameObject.GetComponent<TatPoolHostController>();
            }
            else
            {
                return false;
            }
        }

        PoolTransform = Instance.gameObject.transform;
        PoolTransform.name = "TatPool";
        PoolTransform.position = Vector3.zero;
        // DontDestroyOnLoad keeps the pool object, and every voice parented to it, across scene
        // loads.
        DontDestroyOnLoad(PoolTransform);

        if(TatManager.Instance != null)
        {
            Instance.minCapapcity = TatManager.Instance.config.MinVoiceCount;
            Instance.maxCapacity = TatManager.Instance.config.MaxVoiceCount; 
        }
        else
        {
            return false;
        }

        Instance.EnsureCapacity(true);
        hasSetup = true;

        return hasSetup;
    }
    #endregion
    //// VOICE MANAGEMENT ////
    #region Voice
    public void PoolCleanup()
    {
        // Destroys only the idle voices. Active and virtual voices are kept, and they count toward
        // the minimum that is refilled next.
        for(int i=0; i < availableVoices.Count; i++)
        {
            var target = availableVoices[i];
            Destroy(target.gameObject);
        }
        availableVoices = new List<TatChildController>(minCapapcity);
        EnsureMinCapacity();

        availableInstances.Clear();
        // Instances are dropped and refilled to 30, independent of the voice minimum.
        EnsureInstanceCapacity(30);
    }

    void EnsureInstanceCapacity(int num)
    {
        while(availableInstances.Count < num)
        {
            availableInstances.Add(new TatInstance());
        }
    }

    protected void LateUpdate()
    {
        slowUpdate += Time.deltaTime;
        // With slowUpdateCycle at 2, forceCleanup is true on roughly one frame every two seconds;
        // the lighter pass runs every frame.
        if (slowUpdate > slowUpdateCycle)
        {
            forceCleanup = true;
            slowUpdate = 0;
        }
        Instance.EnsureCapacity(forceCleanup);
        forceCleanup = false;
    }

    void EnsureCapacity(bool forceCleanup)
    {
        // margin is the room left below maxCapacity for active voices. For example, a max of 96
        // with 90 active lets up to 6 virtual voices devirtualize this frame.
        int margin = maxCapacity - activeVoices.Count;
        if (margin < 0)
        {
            List<TatChildController> compressedVoices = new List<TatChildController>(1);
            for (int i = 0; i < -margin; i++)
            {
            }
        }
        else if (margin != 0)
        {
            // The counter is stepped back after Devirtualize, which assumes it removes the voice
            // from virtualVoices; otherwise the loop would repeat the same entry. Voices are
            // devirtualized only while the margin lasts.
            for (int i = 0; i < virtualVoices.Count && margin > 0; i++)
            {
                float timestamp = TatUtil.Timestamp();


                var voice = virtualVoices[i];
                //LIFETIME CHECKS
                //unity
                if (voice == null)
                {
                    virtualVoices.RemoveAt(i);
                    i--;
                    continue;
                }
                else if (voice._parentSound == null || !voice.Instance.instanceChildren.Contains(voice))
                {
                    voice.ReclaimChild(-1);
                    continue;
                }
                voice.Devirtualize();
                margin--;
                i--;
            }
        }

        if (forceCleanup)
        {
            for (int i = 0; i < virtualVoices.Count; i++)
            {
                // A voice already returned to available is only dropped from the virtual list.
                if (availableVoices.Contains(virtualVoices[i]))
                {
                    virtualVoices.Remove(virtualVoices[i]);
                    i--;
                    continue;
                }

                // Reclaims entries that are no longer virtual or no longer claimed.
                if (!virtualVoices[i].isVirtual || !virtualVoices[i]._claimed)
                    virtualVoices[i].ReclaimChild();
            }

            for (int i = 0; i < availableVoices.Count; i++)
            {
                if (availableVoices[i] == null)
                {
                    availableVoices.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < activeVoices.Count; i++)
            {
                // When virtualization is on, a silent active voice (volume 0 or below) that is not
                // yet virtual is reclaimed. Otherwise, unclaimed or virtual active voices are
                // reclaimed.
                if (activeVoices[i].source.volume <= 0 && !activeVoices[i].isVirtual && TatManager.Instance.config.enableVirtualization)
                    activeVoices[i].ReclaimChild();

                else if (!activeVoices[i]._claimed || activeVoices[i].isVirtual)
                    activeVoices[i].ReclaimChild();
            }
        }

        // The refills run after cleanup, so voices freed above count toward the minimum and the
        // buffer.
        EnsureMinCapacity();
        EnsureBuffer();
    }

    void EnsureMinCapacity()
    {
        // Virtual voices are not counted. For example, a minimum of 16 with 5 available and 8
        // active creates 3 voices.
        int count = availableVoices.Count + activeVoices.Count;
        if (count < minCapapcity)
        {
            for (int i = 0; i < minCapapcity - count; i++)
            {
                PutVoice(CreateNewVoice());
            }
        }
    }

    void EnsureBuffer()
    {
        // Keeps at least bufferSize idle voices ready; with bufferSize 3 and 1 available, two
        // voices are added.
        int cCount = availableVoices.Count;
        if (cCount < bufferSize)
        {
                for (int i = 0; i < (bufferSize - cCount); i++)
                {
                // Near the cap, when fewer than bufferSize slots remain below maxCapacity, a voice
                // is stolen at priority 80 instead of created. A failed steal adds nothing.
                if (((maxCapacity - activeVoices.Count) < (bufferSize)))
                {
                    var stolen = StealVoice(80);
                    if (stolen != null)
                        PutVoice(stolen);
                }
                else
                {
                    PutVoice(CreateNewVoice());
                }
                }
        }
    }

    /// <summary>
    /// The new voice is parented to the pool and reset, but it is not placed on any list; callers
    /// decide with PutVoice or ActivateVoice.
    /// </summary>
    public TatChildController CreateNewVoice()
    {
        voiceEnum++;
        GameObject go = Instantiate(AudioChildPrefab, transform);
        NameChild(go);
        TatChildController controller = go.GetComponent<TatChildController>();
        controller.Reset(false);

        return controller;
    }

    /// <summary>
    /// Pads the running counter to three digits: 7 becomes TatAudioChild_007, 42 becomes
    /// TatAudioChild_042, and 123 stays TatAudioChild_123.
    /// </summary>
    void NameChild(GameObject child)
    {
        if (voiceEnum < 10)
        {
            child.name = "TatAudioChild_00" + voiceEnum;
        }
        else if (voiceEnum < 100)
        {
            child.name = "TatAudioChild_0" + voiceEnum;
        }
        else
        {
            child.name = "TatAudioChild_" + voiceEnum;
        }
    }

    /// <summary>
    /// At or above maxCapacity it only steals. Otherwise it returns the first unclaimed available
    /// voice, marked claimed and removed from the list, or creates a new one. The returned voice is
    /// not added to activeVoices here.
    /// </summary>
    public TatChildController GetVoice(byte priority = 128)
    {
        int cCount = availableVoices.Count;
        //Early check: If we're above capacity, steal if we're able
        if(activeVoices.Count >= maxCapacity)
        {
            return StealVoice(priority);
        }
        //Early check: Are there any voices in the stack to handle the request?
        if (cCount > 0)
        {
            TatChildController temp = null;
            for (int i = 0; i < cCount; i++)
            {
                if(!availableVoices[i]._claimed)
                {
                    availableVoices[i]._claimed = true;
                    temp = availableVoices[i];
                    availableVoices.Remove(temp);
                    return temp;
                }
            }
        }

        if (maxCapacity > activeVoices.Count || priority == 0)
        {
            return CreateNewVoice();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Steals from active voices whose computed priority value exceeds the request. The first such
    /// voice becomes the candidate, and later ones replace it when their value exceeds perc, which
    /// is raised on each replacement. The chosen voice is removed from activeVoices and reset, and
    /// null is returned when no voice qualifies.
    /// </summary>
    TatChildController StealVoice(byte priority)
    {
        TatChildController temp = null;
        byte perc = priority;
        TatChildController activeChild = null;
        byte activePriorty = 255;

        for (int i = 0; i < activeVoices.Count; i++)
        {
            activeChild = activeVoices[i];
            activePriorty = GetVoicePriority(activeChild._parentSound, activeChild.TimeStamp);
            if (temp == null && activePriorty > priority)
            {
                temp = activeVoices[i];
            }
            else if (activePriorty > perc)
            {
                temp = activeVoices[i];
                perc = activePriorty;
            }
        }

        //steal the voice
        activeVoices.Remove(temp);
        if (temp != null)
        {
            temp.Reset(false);
        }
        return temp;
    }

    /// <summary>
    /// Collects active and then virtual voices whose hash matches. Null entries are skipped, and
    /// available voices are never included.
    /// </summary>
    public List<TatChildController> KeyQuery(int hash)
    {
        List<TatChildController> returnList = new List<TatChildController>();
        for (int i = 0; i < activeVoices.Count; i++)
        {
            if (activeVoices[i] != null)
                if (activeVoices[i].hash == hash)
                {
                    returnList.Add(activeVoices[i]);
                }
        }
        for (int i = 0; i < virtualVoices.Count; i++)
        {
            if (virtualVoices[i] != null)
                if (virtualVoices[i].hash == hash)
                {
                    returnList.Add(virtualVoices[i]);
                }
        }


        return returnList;
    }

    /// <summary>
    /// Among the matches, oldest picks the smallest TimeStamp and otherwise the largest. Ties keep
    /// the earlier entry, and null is returned when nothing matches.
    /// </summary>
    public TatChildController GetChild(int hash, bool oldest = true)
    {
        List<TatChildController> priorities = KeyQuery(hash);
        TatChildController temp = null;

        for (int i = 0; i < priorities.Count; i++)
        {
            if (temp == null)
                temp = priorities[i];
            else if (oldest && temp.TimeStamp > priorities[i].TimeStamp)
                temp = priorities[i];
            else if (!oldest && temp.TimeStamp < priorities[i].TimeStamp)
                temp = priorities[i];
        }
        return temp;
    }

    /// <summary>
    /// Higher results mark voices that are more readily stolen. Starting from the sound's Priority,
    /// looping sounds subtract 32 and other sounds add 32, and each second of age adds 2, up to 10
    /// seconds. For example, Priority 128, not looping, 5 seconds old gives 128 + 32 + 10 = 170. A
    /// missing sound gives 255.
    /// </summary>
    byte GetVoicePriority(TatSoundObject target, float timestamp = 0)
    {
        if (target == null)
            return 255;

        int priority = target.Priority;

        if (target.audioProp != null && target.audioProp.Looping)
            priority -= 32;
        else priority += 32;

        if (timestamp != 0)
        {
            float iTime = TatUtil.Timestamp() - timestamp;
            priority += (byte)(2 * (Mathf.Clamp(iTime, 0, 10)));
        }

        return (byte)(Mathf.Clamp(priority, 0, 255));
    }

    public void PutVoice(TatChildController target)
    {
        // Removing the voice from both other lists first keeps it on only one list; adding is
        // skipped if it is already available.
        activeVoices.Remove(target);
        virtualVoices.Remove(target);

        if (availableVoices.Contains(target))
            return;

        availableVoices.Add(target);
    }

    public void ActivateVoice(TatChildController target)
    {
        availableVoices.Remove(target);
        virtualVoices.Remove(target);

        if (activeVoices.Contains(target))
            return;

        activeVoices.Add(target);
    }

    public TatInstance GetInstance()
    {
        // Reuses the first pooled instance or creates a new one. The returned instance is not put
        // on activeInstances here.
        if (Instance.availableInstances.Count > 0)
        {
            var temp = Instance.availableInstances[0];
            Instance.availableInstances.Remove(temp);
            return temp;
        }

        return new TatInstance();
    }

    public void PutInstance(TatInstance target)
    {
        Instance.activeInstances.Remove(target);
        if (!Instance.availableInstances.Contains(target))
            Instance.availableInstances.Add(target);
    }

    public void ActivateInstance(TatInstance target)
    {
        availableInstances.Remove(target);

        if (activeInstances.Contains(target))
            return;

        activeInstances.Add(target);
    }
    #endregion
}
