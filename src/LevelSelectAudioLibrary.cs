/*
 * Holds the level-select music and progression and button sounds, reachable through a static
 * instance set in Awake. The last object to wake replaces any earlier one, and destroying any
 * instance clears the field.
 */
using UnityEngine;

public class LevelSelectAudioLibrary : MonoBehaviour
{
    // singleton
    public static LevelSelectAudioLibrary instance;

    public AudioClip music;


    [Header("Progression Sequence")]
    public TatSoundObject newLevelDraw;
    public TatSoundObject newLevelDrawStop;
    public TatSoundObject levelUnlock;
    public TatSoundObject newPlanetDraw;
    public TatSoundObject newPlanetDrawStop;
    public TatSoundObject newPlanetUnlock;
    public TatSoundObject newPlanetNodeReveal;

    [Header("Level Buttons")]
    public TatSoundObject levelButtonPress;
    public TatSoundObject levelButtonRelease;
    public TatSoundObject levelButtonHoverOver;
    public TatSoundObject levelButtonHoverOut;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }


}
