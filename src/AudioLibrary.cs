/*
 * Plays the game's sounds and holds its sound assets as serialized fields. TatSoundObject sounds
 * either start at a fixed world position or follow a Transform, and AudioClips go through
 * SoundKit. The instance getter reads the object from Globals and makes sure the Tat manager and
 * pool host exist before returning it. Positional playback falls back to the shared listener
 * transform, which AudioListenerHelper sets on enable or which sfx fills in from TatListener. An
 * extension class lets any MonoBehaviour or GameObject trigger sounds from its own transform.
 */
using UnityEngine;

public class AudioLibrary : MonoBehaviour
{
    /// <summary>
    /// Every helper here reads this field. The SoundKit clip helpers need it set: when it is null
    /// they log an error and return the sound without positioning it.
    /// </summary>
    public static Transform audioListenerTransform;
    //singleton
    private static AudioLibrary _instance;

    public static AudioLibrary instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed component as null, so a
            // destroyed instance is fetched again from Globals.
            if (_instance == null)
            {
                _instance = Globals.audioLibrary;
            }

            // This runs on every access, not just the first, so the Tat system is rebuilt if its
            // manager is gone while the library reference is still cached.
            EnsureTatSetup();

            return _instance;
        }
    }

    public static void EnsureTatSetup ()
    {
        // Setup happens only when no manager instance exists. The manager is created before the
        // pool host.
        if (TatManager.Instance == null)
        {
            TatManager.EnsureSetup(Globals.tatManagerPrefab);
            TatPoolHostController.EnsureSetup();
        }
    }
    
    
    // MUTING
    public static void UpdateMute()
    {
        // Volumes are binary, 0 when muted and 1 otherwise, so any in-between fader volume set
        // elsewhere is overwritten each time this runs.
        if (GameModel.instance.MuteMusic)
        {
            TatGroupFader.Instance.MusicVolume = 0;
        }
        else
        {
            TatGroupFader.Instance.MusicVolume = 1;
        }

        if (GameModel.instance.MuteSFX)
        {
            TatGroupFader.Instance.AllSFXVolume = 0;
        }
        else
        {
            TatGroupFader.Instance.AllSFXVolume = 1;
        }
    }




    // TAT Audio
    // FIRE AND FORGET SFX (these 3D SFX do not follow an emitter's movement but they are much cheaper. )
    public static TatInstance sfxPoint (TatSoundObject sound, Transform xform, float inputParameter = -1 )
    {
        // A null sound returns null, so callers of every Tat helper must handle a null
        // TatInstance.
        if ( sound == null )
            return null;

        // A null transform falls back to the listener, so the sound plays at the listener's
        // position. If there is no listener either, it plays at the world origin.
        if ( xform == null )
            xform = ListenerTransform;

        // Only the position is read, once, so the sound stays where it started even if xform moves
        // later.
        if ( xform != null )
            return sound.Play (xform.position, inputParameter );
        else
            return sound.Play (Vector3.zero, inputParameter );
    }

    public static TatInstance sfxPoint ( TatSoundObject sound, Vector3 position, float inputParameter = -1 )
    {
        if ( sound == null )
            return null;

        return sound.Play (position, inputParameter );
    }
    
    public static TatInstance sfxTracked ( TatSoundObject sound, Transform xform, float inputParameter = -1 )
    {
        if ( sound == null )
            return null;

        // xform is passed through unchanged, with no listener fallback, and the Transform overload
        // of Play is used so the sound follows it.
        return sound.Play (xform, inputParameter );
    }

    public static void sfxPointDelayed ( TatSoundObject sound, Transform xform, float delay )
    {
        if ( sound == null )
            return;

        // The tween on the sound lasts delay seconds, and its completion callback plays the sound
        // with the Transform overload. A delayed sound therefore follows xform and uses the
        // default parameter.
        Go.to ( sound, delay, new GoTweenConfig ().onComplete ( x => sound.Play (xform) ) );
    }

    /// <summary>
    /// The lookup order is the assigned audioListenerTransform, then TatListener.Transform, then
    /// null. Nothing is cached here, unlike sfx.
    /// </summary>
    public static Transform ListenerTransform { get
        {
            if ( audioListenerTransform != null )
                return audioListenerTransform;

            if ( TatListener.Instance != null )
            {
                if ( TatListener.Transform != null )
                    return TatListener.Transform;
            }

            return null;
        }
    }

    public static TatInstance sfx(TatSoundObject sound, float parameter = -1)
    {
        if (sound == null)
        {
            return null;
        }
        // The first call made without an AudioListenerHelper caches TatListener's transform into
        // the shared field, and later SoundKit helpers then use it. With no TatListener it only
        // warns and plays with a null transform.
        if (audioListenerTransform == null)
        {
            if ( TatListener.Instance != null )
                audioListenerTransform = TatListener.Transform;
            else
                Debug.LogWarning ("No audioListenerTransform assigned!");

        }
        return sound.Play(audioListenerTransform, parameter);
    }
    public static SoundKit.SKSound sfxPoint(AudioClip clip, Transform xform, float vol = 1f)
    {
        // xform must be non-null, because its position is read here without a check.
        return sfxPoint(clip, xform.position, vol);
    }
    public static SoundKit.SKSound sfxPoint(AudioClip clip, Vector3 worldPosition, float vol = 1f)
    {
        SoundKit.SKSound sound = SoundKit.instance.playSound(clip, vol,1f,0f);
        // playSound can return null, and then the sound is returned without positional setup.
        if (sound != null)
        {
            if (audioListenerTransform == null)
            {
                Debug.LogError("No audio listener in the scene. Attach AudioListenerHelper to the camera.");
                return sound;
            }
            // One call with the listener's current position; the position is not refreshed from
            // here afterward.
            sound.UpdatePositionalAudio(worldPosition, audioListenerTransform.position);
        }
        return sound;
    }
    public static SoundKit.SKSound sfxTracked(AudioClip clip, Transform xform, float vol = 1f, bool loop = false)
    {
        SoundKit.SKSound sound = SoundKit.instance.playSound(clip, vol, 1f, 0f);
        if (sound != null)
        {
            if (audioListenerTransform == null)
            {
                Debug.LogError("No audio listener in the scene. Attach AudioListenerHelper to the camera.");
                return sound;
            }
            // Tracking is set up before looping. Both settings are skipped when the listener is
            // missing, because of the early return above.
            sound.setTracked(xform, audioListenerTransform);
            sound.setLoop(loop);
        }
        return sound;
    }
    public static SoundKit.SKSound sfx(AudioClip clip, float vol = 1f)
    {
        return SoundKit.instance.playSound(clip, vol);
    }
    public static SoundKit.SKSound sfxLoop(AudioClip clip)
    {
        return SoundKit.instance.playSoundLooped(clip);
    }

    public static void music(AudioClip clip)
    {
        SoundKit.instance.playBackgroundMusic(clip, true, true, true, 2f, 2f);
    }


    //level select
	public AudioClip uiClick;


    //UI
    [Header("UI Stuff")]
    public TatSoundObject shiftStart;
    public TatSoundObject shiftEnd;
    public TatSoundObject split;
    public TatSoundObject splitRumbleStart;
    public TatSoundObject splitRumbleEnd;
    public TatSoundObject splitUndo;
    public TatSoundObject splitFail;
    public TatSoundObject splitPreviewStart;
    public TatSoundObject splitPreviewEnd;
    public TatSoundObject splitRotateStart;
    public TatSoundObject splitRotateEnd;



    /// <summary>
    /// These fields are serialized, so values saved in a scene or prefab override these defaults.
    /// The strings are kept verbatim, including saucerParam's spelling.
    /// </summary>
    public string shiftParam = "cut_speed";
    public string splitRumbleParam = "drag_rumble";
    public string splitRotateParam = "split_rotation";
    public string saucerParam = "soucer_speed";


    public TatSoundObject menuOpen;
    public TatSoundObject menuClose;
    public TatSoundObject menuSelect;
    public TatSoundObject menuDeselect;
    
    public TatSoundObject genericButtonPress;
    public TatSoundObject genericButtonRelease;

    public TatSoundObject touchScreen;
    public TatSoundObject menuHoverOver;
    public TatSoundObject menuHoverOut;

    public TatSoundObject undoButtonPress;
    public TatSoundObject undoButtonRelease;

    public TatSoundObject levelSelectHoverOver;
    public TatSoundObject levelSelectHoverOut;

    public TatSoundObject levelTransitionIn;
    public TatSoundObject levelTransitionTurn;
    public TatSoundObject levelTransitionOut;

    public TatSoundObject transitionDown;
    public TatSoundObject transitionUp;
    //transitions
    [Header("Transitions")]
    public TatSoundObject levelWinIn;
    public TatSoundObject levelWindWorld;
    public TatSoundObject bubbleIn;
    public TatSoundObject bubbleOut;
    public TatSoundObject worldFlyby;

    public TatSoundObject tutLine;
    public TatSoundObject tutPress;
    public TatSoundObject tutRelease;

    public TatSoundObject levelWin;
    public TatSoundObject finaleFirst;
    public TatSoundObject finaleSecond;
    public TatSoundObject finaleThird;
    
    //environment stuff
    [Header("environment stuff")]
    public TatSoundObject mothershipScreenScanPlanets;
    public TatSoundObject mothershipScreenZoom;
    public TatSoundObject mothershipScreenScanBiome;
    public TatSoundObject mothershipScreenCounterAppear;
    public TatSoundObject mothershipScreenCounterLoop;
    public TatSoundObject mothershipScreenCounterFinish;
    public TatSoundObject mothershipScreenCounterFade;

    public TatSoundObject ambienceSpotWater;
    public TatSoundObject ambienceSpotLava;

    
    [Header("Moving Parts")]
    public TatSoundObject smallDoorOpen;
    public TatSoundObject smallDoorClose;
    public TatSoundObject powerDoorOpenStart;
    public TatSoundObject powerDoorOpenLoop;
    public TatSoundObject powerDoorOpenStop;
    public TatSoundObject powerDoorCloseStart;
    public TatSoundObject powerDoorCloseLoop;
    public TatSoundObject powerDoorCloseStop;
    public TatSoundObject waterRiseLoop;
    public TatSoundObject waterFallLoop;
    public TatSoundObject waterCurrentLoop;
    public TatSoundObject rockTeeter;

    
    [Header("Critter Stuff")]
    public TatSoundObject[] critterEnterSaucerList;
    public TatSoundObject critterEnterSaucer;
    public TatSoundObject critterEnterSaucerFinal;
    public TatSoundObject critterLasered;
    public TatSoundObject critterLavaburn;
    public TatSoundObject critterSquished;
    public TatSoundObject critterSpiked;
    public TatSoundObject critterPulledCurrent;
    public TatSoundObject critterLaunchUp;







    //props
    [Header("Prop Stuff")]
    public TatSoundObject tapSaucer;

    //laser
    [Header("Laser and Satellite Stuff")]
    public TatSoundObject laserStart;
    public TatSoundObject laserLoop;
    public TatSoundObject laserStop;
    public TatSoundObject laserSurfaceLoop;
    public TatSoundObject laserSurfaceHit;
    public TatSoundObject laserPowerdishHit;
    public TatSoundObject laserDeflected;


    public TatSoundObject capacitorFillLoop;
    public TatSoundObject capacitorFilled;
    public TatSoundObject capacitorEmpty;

    //satellite
    public TatSoundObject satelliteUp;
    public TatSoundObject satelliteTopTurn;
    public TatSoundObject satelliteSignal;

    //button for the middle thing
    public TatSoundObject buttonEngage;
    public TatSoundObject buttonDisengage;
    public TatSoundObject buttonEngageLoop;

    //spaceship
    [Header("Spaceship Stuff")]
    public AudioClip takeoff;
    public AudioClip shipLanding;
    public AudioClip shipLegsRetract;
    public AudioClip shipLegsExtend;
    public AudioClip shipTouchGround;


    public TatSoundObject saucerLiftoff;
    public TatSoundObject saucerEngine;
    public TatSoundObject saucerEngineBypassFade;
    public TatSoundObject saucerLand;
    public TatSoundObject saucerDisable;
    public TatSoundObject saucerDisableLoop;
    public TatSoundObject saucerEnable;
    
    //Misc
    [Header("Unsorted")]
    public AudioClip landingBeaconActivate;

}

/// <summary>
/// Shorthands that pass the caller's own transform into the AudioLibrary helpers. SFXTrigger plays
/// at a fixed point and SFXTriggerTracked follows the transform.
/// </summary>
public static class AudioLibraryExtensions
{
    public static TatInstance SFXTrigger(this MonoBehaviour behaviour, TatSoundObject sound)
    {
        // The position is taken at start time, so the sound does not follow the behaviour after it
        // moves.
        return AudioLibrary.sfxPoint(sound, behaviour.transform);
    }

    public static TatInstance SFXTriggerTracked(this MonoBehaviour behaviour, TatSoundObject sound)
    {
        return AudioLibrary.sfxTracked(sound, behaviour.transform);
    }

    public static TatInstance SFXTriggerTracked(this MonoBehaviour behaviour, TatSoundObject sound, float inputParameter)
    {
        return AudioLibrary.sfxTracked(sound, behaviour.transform, inputParameter);
    }

    public static TatInstance SFXTrigger(this MonoBehaviour behaviour, TatSoundObject sound, Transform xform)
    {
        // behaviour only serves as the extension target. A null xform falls back to the listener
        // position inside sfxPoint.
        return AudioLibrary.sfxPoint(sound, xform);
    }

    public static TatInstance SFXTrigger(this MonoBehaviour behaviour, TatSoundObject sound, float inputParameter)
    {
        return AudioLibrary.sfxPoint(sound, behaviour.transform, inputParameter);
    }

    public static TatInstance SFXTrigger(this GameObject obj, TatSoundObject sound)
    {
        return AudioLibrary.sfxPoint(sound, obj.transform);
    }

    public static TatInstance SFXTriggerTracked(this GameObject obj, TatSoundObject sound)
    {
        return AudioLibrary.sfxTracked(sound, obj.transform);
    }

    public static void SFXTriggerDelayed(this MonoBehaviour behaviour, TatSoundObject sound, float delay)
    {
        // The two branches behave differently. A delay of 0 plays at once as a fixed-point sound,
        // while a delay of 0.5 waits 0.5 s and then plays tracked to the transform.
        if (delay <= 0)
            AudioLibrary.sfxPoint(sound, behaviour.transform);
        else
            AudioLibrary.sfxPointDelayed(sound, behaviour.transform, delay);
    }
}
