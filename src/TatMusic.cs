/*
 * Keeps one music voice and one ambience voice for the whole game and switches both when the level
 * changes. Awake takes two new voices from TatPoolHostController and sets them up as non-spatial
 * sources owned by this object, so TatPoolHostController.Instance and TatManager.Instance must
 * already exist. SetLevel stores the requested track and calls Play, which updates the ambience
 * first and then the music. The menu track does not use the music voice; it plays as a separate
 * instance from TatManager.PlayClip, which is stopped once any other level track is chosen.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Stores all Music tracks in a central location.
//This script must live in the first scene only, music plays throughout the entire game as a singleton.

[Serializable]
public class TatMusic : MonoBehaviour
{
    private static TatMusic _instance = null;

    //Create instanced versions of music and ambiance, so we can modify their fades etc
    public MusicSoundBank musicBank;
    public MusicSoundBank ambienceBank;
    //Set target music, then call Play() to send it to the player.
    public MusicSoundBank.TrackList currentLevel = MusicSoundBank.TrackList.None;
    private MusicSoundBank.TrackList currentlyPlaying = MusicSoundBank.TrackList.None;
    //Set loop switch
    public bool loop;

    private TatChildController musicChild;
    private TatChildController ambChild;
    private TatInstance menuMusic;

    public static TatMusic Instance
    {
        get
        {
            return _instance;
        }
    }

    public float fadeInTime = 1f;
    public float fadeOutTime = 1f;

    /// <summary>
    /// Callers use this only to touch the singleton; the method has no effect.
    /// </summary>
    public void EnsureSetup()
    {
        //No-Op. Just ensuring the script singleton instance persists from the Awake() call.
    }

    public void FadeOut(float time)
    {
        musicChild.FadeOut(time);
    }

    public void FadeIn(float time)
    {
        musicChild.FadeIn(time);
    }

    void Awake()
    {
        // The last TatMusic to run Awake becomes the singleton.
        _instance = this;
        //Setup Music Track
        musicChild = TatPoolHostController.Instance.CreateNewVoice();
        InitializeChild(musicChild);
        //Setup Ambience Track
        ambChild = TatPoolHostController.Instance.CreateNewVoice();
        InitializeChild(ambChild);
        // This is set after InitializeChild, which names every child TAT_MusicChild.
        ambChild.gameObject.name = "TAT_AmbienceChild";
    }

    bool InitializeChild(TatChildController child)
    {
        //Remove from pool
        TatPoolHostController.Instance.availableVoices.Remove(child);
        //Set parented properties
        child._claimed = true;
        // The voice is re-parented under this object and recorded as its audio parent. It gets
        // priority 0 and no parent sound.
        child.transform.parent = child._audioParent = transform;
        child.priority = 0;
        child.SetParent(transform);
        child.TimeStamp = TatUtil.Timestamp();
        child._parentSound = null;
        child.hash = -1;
        child.gameObject.name = "TAT_MusicChild";
        //set properties in inspector
        SetChildProperties(child);

        return (child != null);
    }

    //Sets all properties to their default values.
    void SetChildProperties(TatChildController child)
    {
        child.priority = 0;
        child._claimed = true;
        // Pooling is turned off on these voices and both filters are disabled, so they play the
        // clip unfiltered.
        child.enablePooling = false;

        child.hpf.enabled = false;
        child.lpf.enabled = false;

        AudioSource source = child.source;

        // A spatialBlend of 0 makes the source fully 2D, and a dopplerLevel of 0 removes pitch
        // shift from movement.
        source.spatialBlend = 0;
        source.dopplerLevel = 0;

        source.bypassEffects = false;
        source.bypassListenerEffects = false;
        source.bypassReverbZones = true;
        source.ignoreListenerPause = false;
        source.ignoreListenerVolume = false;
        // The loop setting is read only at setup, so changing loop later does not reach the
        // voices.
        source.loop = loop;
        source.pitch = 1;
        source.priority = 0;
        source.spatialize = false;
        source.volume = musicChild._triggerVolume = musicChild.instanceVolume = 1;

        // Without a music group, the source keeps whatever output it already had.
        if(TatManager.Instance.config.music != null)
        {
            source.outputAudioMixerGroup = TatManager.Instance.config.music;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Stop()
    {
        musicChild.FadeOut(fadeOutTime);
        // The coroutine waits the same fadeOutTime as the fade before stopping the source. A Play
        // issued during that wait is still stopped when the wait ends.
        StartCoroutine(DelayedPause());
    }

    IEnumerator DelayedPause()
    {
        yield return new WaitForSeconds(fadeOutTime);
        musicChild.source.Stop();
    }

    public void Play()
    {
        // Ambience runs first, while currentlyPlaying still holds the previous track, so both
        // early-exit checks compare against the same old value.
        PlayAmbience();
        //if we're already playing the current track, pull up and ignore the switch..
        if (currentlyPlaying == currentLevel && musicChild.source.isPlaying)
            return;

        AudioSource source = musicChild.source;
        //Set target clip
        switch (currentLevel)
        {
            case MusicSoundBank.TrackList.None:
                return;
            case MusicSoundBank.TrackList.Menu:
                // The music voice is faded out and stopped so that the menu instance is the only
                // music playing.
                if (musicChild.source.isPlaying)
                    Stop();

                // The menu instance is created only once; a repeated Menu request while menuMusic
                // exists does not start a second copy.
                if (menuMusic == null)
                {
                    menuMusic = TatManager.PlayClip(musicBank.menuMusic, null, 1, true, 0, TatManager.Instance.config.music);
                    // Fades in the first child voice of the new menu instance.
                    menuMusic.instanceChildren[0].FadeIn(fadeInTime);
                }
                
                currentlyPlaying = currentLevel;
                return;
            case MusicSoundBank.TrackList.LevelSelect:
                source.clip = musicBank.levelSelectMusic;
                break;
            case MusicSoundBank.TrackList.Moon:
                source.clip = musicBank.moonMusic;
                break;
            case MusicSoundBank.TrackList.Forest:
                source.clip = musicBank.forestMusic;
                break;
            case MusicSoundBank.TrackList.Desert:
                source.clip = musicBank.desertMusic;
                break;
            case MusicSoundBank.TrackList.Water:
                source.clip = musicBank.waterMusic;
                break;
            case MusicSoundBank.TrackList.Wasteland:
                source.clip = musicBank.wastelandMusic;
                break;
            case MusicSoundBank.TrackList.Tech:
                source.clip = musicBank.techMusic;
                break;
            case MusicSoundBank.TrackList.Mothership:
                source.clip = musicBank.mothershipMusic;
                break;
        }

        // Any other level stops the menu instance with a fade. destroyOnScenechange is set first,
        // and the reference is cleared so that the next Menu request builds a new instance.
        if(menuMusic != null)
        {
            menuMusic.destroyOnScenechange = true;
            menuMusic.Stop(fadeOutTime, false);
            menuMusic = null;
        }

        // Only a non-null clip is faded in and played, but currentlyPlaying is updated either way.
        if (source.clip != null)
        {
            //Set properties
            source.volume = 1;
            //Play that track.
            musicChild.FadeIn(fadeInTime);
            source.Play();
        }

        currentlyPlaying = currentLevel;
    }

    void PlayAmbience()
    {
        //if we're already playing the current track, pull up and ignore the switch..
        if (currentlyPlaying == currentLevel && ambChild.source.isPlaying)
            return;

        AudioSource source = ambChild.source;
        //Set target clip
        switch (currentLevel)
        {
            case MusicSoundBank.TrackList.None:
                // Menu and None leave the ambience voice untouched, so the previous level's
                // ambience keeps playing.
                return;
            case MusicSoundBank.TrackList.Menu:
                return;
            case MusicSoundBank.TrackList.LevelSelect:
                source.clip = ambienceBank.levelSelectMusic;
                // Each level sets its own ambience volume, for example 0.35 for Water and 1 for
                // Wasteland.
                source.volume = 0.5f;
                break;
            case MusicSoundBank.TrackList.Moon:
                source.clip = ambienceBank.moonMusic;
                source.volume = 0.5f;
                break;
            case MusicSoundBank.TrackList.Forest:
                source.clip = ambienceBank.forestMusic;
                source.volume = 0.5f;
                break;
            case MusicSoundBank.TrackList.Desert:
                source.clip = ambienceBank.desertMusic;
                source.volume = 0.7f;
                break;
            case MusicSoundBank.TrackList.Water:
                source.clip = ambienceBank.waterMusic;
                source.volume = 0.35f;
                break;
            case MusicSoundBank.TrackList.Wasteland:
                source.clip = ambienceBank.wastelandMusic;
                source.volume = 1f;
                break;
            case MusicSoundBank.TrackList.Tech:
                source.clip = ambienceBank.techMusic;
                source.volume = 0.7f;
                break;
            case MusicSoundBank.TrackList.Mothership:
                source.clip = ambienceBank.mothershipMusic;
                source.volume = 0.5f;
                break;
        }

        if (source.clip != null)
        {
            //Set properties
            source.outputAudioMixerGroup = TatManager.Instance.config.sfx;
            // The level volume is copied into _triggerVolume before the 0.75 second fade-in
            // starts.
            ambChild._triggerVolume = source.volume;
            ambChild.FadeIn(0.75f);
            source.Play();
        }
    }

    public void SetLevel(MusicSoundBank.TrackList input)
    {
        // Changing the level always ends in Play, which decides whether anything restarts.
        currentLevel = input;
        Play();
    }

    //int PlanetID version
    public void SetLevel(int planetID)
    {
        // Maps planet IDs to tracks: -2 is Menu, -1 is LevelSelect, and 0 to 5 run from Moon to
        // Tech. Mothership has no ID here, and any other value changes nothing.
        switch(planetID)
        {
            case -2:
                SetLevel(MusicSoundBank.TrackList.Menu);
                break;
            case -1:
                SetLevel(MusicSoundBank.TrackList.LevelSelect);
                break;
            case 0:
                SetLevel(MusicSoundBank.TrackList.Moon);
                break;
            case 1:
                SetLevel(MusicSoundBank.TrackList.Forest);
                break;
            case 2:
                SetLevel(MusicSoundBank.TrackList.Desert);
                break;
            case 3:
                SetLevel(MusicSoundBank.TrackList.Water);
                break;
            case 4:
                SetLevel(MusicSoundBank.TrackList.Wasteland);
                break;
            case 5:
                SetLevel(MusicSoundBank.TrackList.Tech);
                break;
        }
    }

}
