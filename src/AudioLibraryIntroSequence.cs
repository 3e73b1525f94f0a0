/*
 * Holds the intro sequence's sound assets and exposes the live component through a static field.
 * Awake sets the field and OnDestroy clears it, so other code must null-check it when no intro
 * object is loaded.
 */
using UnityEngine;


public class AudioLibraryIntroSequence : MonoBehaviour
{
    // to look for and create singletons from
    public static AudioLibraryIntroSequence instance;
	
	void Awake()
	{
		instance = this;
	}	
	
	void OnDestroy()
	{
		instance = null;
	}


	
    public TatSoundObject intro04ShipInt;
	
    public TatSoundObject intro09Move;

    public TatSoundObject mothershipAmbience;
    public TatSoundObject counterAppear;

    public TatSoundObject counterDisappear;

    public TatSoundObject counterLoop;
    public TatSoundObject counterFinish;

    public TatSoundObject screenScanBiome;
    public TatSoundObject screenScanPlanets;
    public TatSoundObject screenZoom;
    public TatSoundObject mothershipEngines;
    
    //launching
    public TatSoundObject mothershipDepartLoop;
    public TatSoundObject mothershipFinalLaunch;

}
