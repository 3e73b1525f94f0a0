using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Game-wide tuning and level tables, loaded from a Resources prefab. It is not a scene object that
/// is found at runtime.
/// </summary>
public class Globals : MonoBehaviour 
{
#region vars
    
	/// <summary>
	/// The Resources path of the prefab that carries this component. Renaming the asset without
	/// updating this makes instance return null.
	/// </summary>
	public static string PATH_TO_GLOBALS = "Globals";

    public float musicVolume = 0.5f;
    public float rtpcFadeoutDefault = 0.5f;
    public AudioLibrary _audioLibrary;
    public GameObject _tatManagerPrefab;
    public bool stopTimeOnUnsplit = true;
    /// <summary>
    /// Negative values pull objects toward split lines instead of pushing them away.
    /// </summary>
    [Tooltip("All objects will be moved away from split lines by this amount (or closer, if negative)")]
    public float splitTangentOffset = -0.005f;

    private static Globals _instance;

	// always load these assets from the title screen.
	// at the title screen, if we're using Asset Bundles, it will TRY to
	// preload these assets and assign them to "AlwaysLoaded" asset bundle IDs
	// before loading additional levels.
	// If you have an object such as a Critter:
	//       #1, Go to the object in question, it must have a PrefabMarker on it
	//       #2, rename the object in question to "AlwaysLoaded_<NAME>" (where <NAME> is what you're going to name this asset bundle)
	//       #3. Drag it to the right prefab slot (right now there is only a Critter Slot, but can easily add more)
	//       #4. Hit Regenerate Menu and Prefab list.
	//       #5. In the critter from the scene make sure its still renamed to "AlwaysLoaded_<NAME>", make sure the prefabMarker has been deleted off it.
	//       #6. Delete the critter from the scene. 
	// PrefabMarker is probably not necessary any more, but we could use it again if _necessary_.
	// Lastly, these assets should be pretty small, avoid dependencies so that they aren't pre-loaded that aren't necessary.
	public List<UnityEngine.Object> alwaysLoadedAssets = new List<UnityEngine.Object>();

	[Tooltip("When physics validation is enabled, colliders must have at least this much area to be valid.")]
    public float minimumPhysicsPolyArea;
	public bool enableSliverElimination;
    /// <summary>
    /// This is a cosine, so 0.99 allows only about 8 degrees of deviation. Lowering it removes
    /// wider angles.
    /// </summary>
    [Tooltip("The tolerable angle between intersections and their nearby points. Value is the cosine of the delta angle. Lower value = larger angles eliminated.")]
    public float colliderSliverEliminationAngle = 0.99f;
    [Tooltip("The maximum distance allowed between the origin of the intersected line segment and the 'fixed up' point. ")]
    public float colliderSliverMaxDistFromIntersection = 0.7f;
    [Tooltip("if true, splits will ALWAYS be in a specific direction (to make sure the handle stays on the right side)")]
    public bool consistentCutDirection = true;
    public bool tapAnywhereUnsplit = true;
    public bool twoTouchSplitting = true;
    [Tooltip("Disables the second handle on each split line.")]
    public bool onlyUseOneHandle;
    [Tooltip("when only using one handle, this will disable the FAR handle instead of the close one.")]
    public bool disableFarHandle;
    [Tooltip("which control type to use.")]
    public InputSystem.ControlType controlType;
    public bool slideOtherSide;
    public bool handleOnOtherSide;
    [Tooltip("If true, record replays option will be available in the settings menu.")]
    public bool allowScreenRecording;
    public AnimationCurve slideScaleCurve;
    public float slideScaleMin;
    public float slideScaleMax = 40;
    public float foldLineZ;
	public GameObject transitionCardPrefab;
    [Tooltip("for testing - this will make all levels advance to the next one without going back to the level select.")]
    public bool forceAutoAdvance;
    [Tooltip("During level progression sequence, level select will automatically enter the next level if this is true.")]
    public bool autoPlayNextLevel;
    [Tooltip("On level complete, if this is true the player is always dumped out to level select to see their progress.")]
    public bool alwaysExitToLevelSelect = true;
    [Tooltip("After releasing a shift, it will lock into place if this is set.")]
    public bool autoLockOnShiftRelease;
    public bool tapToToggleLineLock;
    [Tooltip("When you let go of a split, it will snap back to the nearest 'good' position.")]
    public bool snapBackOvershiftedSplit;
    public MouseCursorUtil mouseCursorUtil;
    [Tooltip("How many onscreen pixels away the touch can be moved until it becomes 'invalid'")]
    public float levelSelectClickSensitivity = 20;
    [Tooltip("How long critters will randomly stagger their intro transition animations. ")]
    public float critterRandomIntroDelay = .5f;
    [Tooltip("Critters entering the ship will offset playing their enter sounds by this much at least, so the sounds won't stack.")]
    public float critterEnterShipSoundDelayInterval = .1f;
    public bool disableInGameUI;
    public bool muteMusic;
    public GameObject followHand;
    public bool disableTutorialText;

    /// <summary>
    /// Filled in by tooling, so hand edits may be overwritten.
    /// </summary>
    [Header("Auto Generated")]
    public List<LevelData> levelData;
    public List<PlanetData> planetData;
    public int lastLevelIndex;
    public int firstLevelIndex;
    public int numTotalCritters;
    public int numBlueCritters;
    public int numOrangeCritters;
    public int numRedCritters;
#endregion vars

#region instance
    
    public LevelData FirstLevel { get {
            // Throws if firstLevelIndex is outside levelData.
            return levelData[firstLevelIndex];
    }}

    public LevelData LastLevel { 
         get {
            return levelData[lastLevelIndex];
         }
    }

    /// <summary>
    /// A linear search that returns the first match, or null if the ID is not found.
    /// </summary>
    public LevelData GetLevelDataByID(string levelID)
    {
        for(int i = 0; i < levelData.Count; i++)
        {
            if(levelData[i].levelID == levelID)
                return levelData[i];
        }
    	return null;
    }

    public LevelData GetLevelDataBySceneName(string sceneName)
    {
        for(int i = 0; i < levelData.Count; i++)
        {
            if(levelData[i].sceneName == sceneName)
                return levelData[i];
        }
        return null;
    }

    public PlanetData GetPlanetByID(int planetID)
    {
        foreach(PlanetData data in planetData)
        {
            if(data.id == planetID)
                return data;
        }
        return null;
    }

    public string GetLastLevelID()
    {
        return LastLevel.levelID;
    }
    public int GetLastLevelIndex()
    {
        return lastLevelIndex;
    }

    /// <summary>
    /// Loads the prefab asset itself, not an instance, so changes made at runtime apply to the
    /// loaded asset. Awake on an asset loaded this way is not guaranteed to run.
    /// </summary>
    public static Globals instance{
        get{
            if(_instance == null){
                GameObject globs = Resources.Load( PATH_TO_GLOBALS ) as GameObject;
                if(globs == null)
                {
                    Debug.LogError("Could not find Globals at path: " + PATH_TO_GLOBALS );
                    return null;
                }
                _instance = globs.GetComponent<Globals>();
            }

            return _instance;
        }
    }
#endregion instance

    public static AudioLibrary audioLibrary {
        get {
            // Throws a NullReferenceException when the Globals prefab can't be found, because
            // instance is null then.
            return instance._audioLibrary;
        }
    }

    public static GameObject tatManagerPrefab {
        get {
            return instance._tatManagerPrefab;
        }
    }
    

    /// <summary>
    /// Resets debug toggles that may have been saved on in the prefab, so they are always off at
    /// startup.
    /// </summary>
    void Awake()
    {
        disableInGameUI = false;
        muteMusic = false;
        forceAutoAdvance = false;
    }
}
