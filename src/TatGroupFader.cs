/*
 * Fades the VO, SFX and music groups of an AudioMixer smoothly toward target levels. Awake takes
 * the mixer and parameter names from TatManager's config, reads each group's current decibel value
 * and stores it as linear gain for the starting volume, the target and the ceiling. Each frame
 * Update eases each volume toward its target and writes it back in decibels through static setters
 * that always go to the single Instance. The 0–1 properties map outside input onto zero up to each
 * group's ceiling.
 */
using UnityEngine;
using UnityEngine.Audio;

public class TatGroupFader : MonoBehaviour
{
    public AudioMixer mixer;

    public bool enable = true;
    public bool linkVoToSfx = true;

    [Range(0, 1f)] public float voTarget = 1f;
    [Range(0, 1f)] public float sfxTarget = 1f;
    [Range(0, 1f)] public float musicTarget = 1f;

    [HideInInspector] public float voVolume = 1f;
    [HideInInspector] public float sfxVolume = 1f;
    [HideInInspector] public float musicVolume = 1f;

    /// <summary>
    /// The ceilings are taken once from the mixer's startup values. Update clamps targets to them,
    /// and the 0–1 properties scale against them.
    /// </summary>
    float voMax = 1f, sfxMax = 1f, musicMax = 1f, fadeBypassMax = 1f, environmentMax = 1f, uiMax = 1f;
    /// <summary>
    /// step is the Lerp fraction per frame. threshhold is the gap below which a volume snaps
    /// straight onto its target.
    /// </summary>
    float step = 0.045f;
    float threshhold = 0.0002f;

    public string voVolumeParameter;
    public string sfxVolumeParameter;
    public string musicVolumeParameter;
    public string fadeBypassVolumeParameter;

    private static TatGroupFader _instance;
    public static TatGroupFader Instance
    {
        get
        {
            return _instance;
        }
    }


    void Awake()
    {
        // Only the first fader becomes Instance. The static setters of any later fader still write
        // through the first one's mixer and parameter names.
        if (_instance == null)
        {
            _instance = this;
        }

        if (TatManager.Instance != null)
        {
            mixer = TatManager.Instance.config._mixer;

            if (mixer != null)
            {
                // Parameter names left empty in the inspector are filled from the config's group
                // names.
                if (voVolumeParameter == string.Empty)
                {
                    voVolumeParameter = TatManager.Instance.config.vo.name;
                }
                if (sfxVolumeParameter == string.Empty)
                {
                    sfxVolumeParameter = TatManager.Instance.config.sfx.name;
                }
                if (musicVolumeParameter == string.Empty)
                {
                    musicVolumeParameter = TatManager.Instance.config.music.name;
                }

                // GetFloat returns decibels. These are converted to linear gain below before being
                // used as targets and ceilings.
                mixer.GetFloat(voVolumeParameter, out voTarget);
                mixer.GetFloat(sfxVolumeParameter, out sfxTarget);
                mixer.GetFloat(musicVolumeParameter, out musicTarget);
                mixer.GetFloat(fadeBypassVolumeParameter, out fadeBypassMax);

                voVolume = voMax = voTarget = TatUtil.DecibelToLinear(voTarget);
                sfxVolume = sfxMax = sfxTarget = TatUtil.DecibelToLinear(sfxTarget);
                musicVolume = musicMax = musicTarget = TatUtil.DecibelToLinear(musicTarget);
                fadeBypassMax = TatUtil.DecibelToLinear(fadeBypassMax);

                mixer.GetFloat("environmentVolume", out environmentMax);
                environmentMax = TatUtil.DecibelToLinear(environmentMax);
                mixer.GetFloat("uiVolume", out uiMax);
                uiMax = TatUtil.DecibelToLinear(uiMax);

                if (TatManager.Instance.config.debugMode)
                {
                    Debug.Log("TAT - group fader initialized! (" + voTarget + "; " + sfxTarget + "; " + musicTarget + ")");
                }
            }
        }
        else
        {
            Debug.Log("TAT - group fader not initialized!");
        }
    }


    void Update()
    {
        if (enable)
        {
            // With linkVoToSfx on, VO is not faded separately. It is set to the same value as SFX
            // in the SFX branch below.
            if (voVolume != voTarget && linkVoToSfx == false)
            {
                if (voTarget > voMax)
                {
                    voTarget = voMax;
                }
                voVolume = Mathf.Clamp(Transition(voVolume, voTarget), 0f, voMax);
                SetVoVolume(voVolume);
            }
            if (sfxVolume != sfxTarget)
            {
                if (sfxTarget > sfxMax)
                {
                    sfxTarget = sfxMax;
                }
                sfxVolume = Mathf.Clamp(Transition(sfxVolume, sfxTarget), 0f, sfxMax);
                SetSfxVolume(sfxVolume);
                if (linkVoToSfx)
                {
                    SetVoVolume(sfxVolume);
                }
            }
            if (musicVolume != musicTarget)
            {
                if (musicTarget > musicMax)
                {
                    musicTarget = musicMax;
                }
                musicVolume = Mathf.Clamp(Transition(musicVolume, musicTarget), 0f, musicMax);
                SetMusicVolume(musicVolume);
            }
        }
    }

    public static void SetVoVolume(float target)
    {
        Instance.mixer.SetFloat(Instance.voVolumeParameter, TatUtil.LinearToDecibel(target));
    }
    public static void SetSfxVolume(float target)
    {
        Instance.mixer.SetFloat(Instance.sfxVolumeParameter, TatUtil.LinearToDecibel(target));
    }
    public static void SetMusicVolume(float target)
    {
        Instance.mixer.SetFloat(Instance.musicVolumeParameter, TatUtil.LinearToDecibel(target));
    }
    public static void SetFadeBypassVolume(float target)
    {
        Instance.mixer.SetFloat(Instance.fadeBypassVolumeParameter, TatUtil.LinearToDecibel(target));
    }
    /// <summary>
    /// Example: from 1 toward 0 the steps are 0.955, 0.912 and so on, each closing 4.5% of the gap.
    /// Lerp never lands exactly, so the snap within 0.0002 lets Update's inequality checks stop.
    /// </summary>
    private float Transition(float start, float target)
    {
        float answer;
        if (target < start && start - target < threshhold)
        {
            answer = target;
        }
        else if (target > start && target - start < threshhold)
        {
            answer = target;
        }
        else
        {
            answer = Mathf.Lerp(start, target, step);
        }

        
        return answer;
    }
    /// <summary>
    /// Returns linear gain, or 1 when the mixer has no exposed parameter of that name.
    /// </summary>
    private float GetMixerFloat(string name)
    {
        float value = 1f;

        if (Instance.mixer.GetFloat(name, out value))
        {
            return TatUtil.DecibelToLinear(value);
        }
        else
        {
            return 1;
        }
    }


    //get/set static method shortcuts if needed
    public float MusicVolume
    {
        // Example: with musicMax 0.8 and a mixer gain of 0.4 the getter returns 0.5, and setting
        // 0.5 writes 0.4. The setter leaves musicVolume and musicTarget unchanged, so Update
        // overwrites it only while a fade toward musicTarget is still under way.
        get
        {
            return Mathf.InverseLerp(0f, musicMax, GetMixerFloat(musicVolumeParameter));
        }

        set
        {
            SetMusicVolume(Mathf.Lerp(0f, musicMax, value));
        }
    }

    public float SFXVolume
    {
        get
        {
            return Mathf.InverseLerp(0f, sfxMax, GetMixerFloat(sfxVolumeParameter));
        }

        set
        {
            SetSfxVolume(Mathf.Lerp(0f, sfxMax, value));
        }
    }

    public float VOVolume
    {
        get
        {
            return Mathf.InverseLerp(0f, voMax, GetMixerFloat(voVolumeParameter));
        }

        set
        {
            SetVoVolume(Mathf.Lerp(0f, voMax, value));
        }
    }

    //ALL SFX is actually VO + SFX + Fade bypass + environment + UI
    //we set all exposed parameters together with this method
    public float AllSFXVolume
    {
        // Scales five groups at once, each against its own startup ceiling. The environment and UI
        // parameters use fixed names, not names from the config.
        set
        {
            SetSfxVolume(Mathf.Lerp(0f, sfxMax, value));
            SetVoVolume(Mathf.Lerp(0f, voMax, value));
            SetFadeBypassVolume(Mathf.Lerp(0f, fadeBypassMax, value));
            mixer.SetFloat("environmentVolume", TatUtil.LinearToDecibel(Mathf.Lerp(0f, environmentMax, value)));
            mixer.SetFloat("uiVolume", TatUtil.LinearToDecibel(Mathf.Lerp(0f, uiMax, value)));
        }
    }
}
