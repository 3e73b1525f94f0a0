/*
 * Scripts the ending cutscene on top of the level-select scene. RunSequence starts Setup, which
 * hides and disables the map and loads the Ship_Bridge scene additively. It then switches between
 * the level-select camera and the bridge camera through three shots: flying to the ship, a bridge
 * distress signal and a mothership liftoff. A transition card then loads the credits. The later
 * steps all use the levelSelectController and bridgeController fields that Setup caches. The
 * static ShipBridgeController.endingSequence flag stays raised while this component exists and is
 * cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndingSequence : MonoBehaviour
{
    public GameObject mothership;
    public LevelSelectMothership mothershipController;
    public DrunkMovement mothershipMovement;
    public CameraController camController;
    public Spaceship spaceship;
    public Transform stagingArea;
    public bool testMothershipLiftoff;

    private ShipBridgeController bridgeController;
    private LevelSelectController levelSelectController;
    public FlyToShipShotData enterShipShot;
    public Animation spaceshipAnim;
    public MothershipLiftoffShotData mothershipLiftoffData;
    public RTPCSpeedModifier mothershipRTPCtracker;

    private TatInstance mothershipEngines;
    public BridgeSignalShot signalShot;

    

    /// <summary>
    /// Camera settings for the shot that follows the spaceship while its entry animation plays.
    /// </summary>
    [System.Serializable]
    public class FlyToShipShotData
    {
        public float postAnimWait = 1f;
        public float cameraFoV = 80f;
        public SuperSimpleTweenSettings fovTween = new SuperSimpleTweenSettings(2f, GoEaseType.SineInOut);
        public float followZoffset = -15f;
    }

    /// <summary>
    /// Settings for the liftoff shot, in which the camera follows the mothership while its
    /// animation plays.
    /// </summary>
    [System.Serializable]
    public class MothershipLiftoffShotData
    {
        public Animation mothershipAnimation;
        public SimpleTweenSettings cameraFoVtween;
        public float camFoV;
        public Transform starfieldEnd;
        public float followZoffset = -15f;
        public float finalLaunchDelay = 2f;
    }

    [System.Serializable]
    public class BridgeSignalShot
    {
        public float zoomDelay = 3f;
        public float warningSoundDelay = 2f;
        public float scanSoundDelay = 2f;
        public float zoomSoundDelay = 1f;
        public float critterSoundDelay = 1f;
        public float critterSoundDelay2 = 0.5f;
    }

    /// <summary>
    /// Disables camera input, the test planet, every planet's markers, links and collider, every
    /// interplanetary link and the spaceship, so nothing on the map can be used during the
    /// cutscene. The static flag is raised before the additive load so the bridge scene can read
    /// it. bridgeController is read only after one frame, once the loaded scene has started, and
    /// the bridge is then left hidden.
    /// </summary>
    IEnumerator Setup()
    {
        // Turn off input on camera
        camController.enabled = false;

        levelSelectController = LevelSelectController.instance;
        levelSelectController._testPlanet.SetActive(false);
        foreach (var planet in levelSelectController.planets)
        {
            planet.markerContainer.SetActive(false);
            planet.linksContainer.SetActive(false);
            planet.planetCollider.enabled = false;
            planet.enabled = false;
            planet.PlanetObjectVisibility = 0f;
        }

        foreach (var link in levelSelectController.interplanetaryLinks)
        {
            link.gameObject.SetActive(false);
        }

        spaceship.enabled = false;
        spaceship.gameObject.SetActive(false);

        ShipBridgeController.endingSequence = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Ship_Bridge", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        yield return null;
        bridgeController = ShipBridgeController.instance;
        SwitchToBridge(false, false);
    }

    void OnDestroy()
    {
        ShipBridgeController.endingSequence = false;
    }

    /// <summary>
    /// Runs the ending and awaits each shot in order. Setup is started but not awaited. Its code up
    /// to the first yield runs at once, so levelSelectController is already set when the exit
    /// sequence below uses it.
    /// </summary>
    public IEnumerator RunSequence()
    {
        StartCoroutine(Setup());
        yield return StartCoroutine(levelSelectController._ExitLevelSequence(levelSelectController.lastLevel, false, true));
        yield return StartCoroutine(FlyToShipShot());
        SwitchToBridge(true, false);

        AudioLibrary.sfx(AudioLibraryIntroSequence.instance.intro04ShipInt);

        TatMusic.Instance.FadeOut(2f);

        yield return StartCoroutine(bridgeController.SpaceshipSequence());

        yield return StartCoroutine(BridgeDistressSignal());

        bridgeController.FadeOutAmbience();

        yield return StartCoroutine(MothershipLiftoff());

        SceneAudio.instance.FadeOut(true);

        // The card's callback loads the credits. hasPostgameStuff is true only while the bonus
        // levels are still locked.
        TransitionCard.BasicDirection(TransitionCard.Dir.Right, camController.cam, delegate
        {
            var hasPostgameStuff = true;
            if (GameModel.instance.HasUnlockedBonusLevels)
                hasPostgameStuff = false;

            CreditsController.Load(hasPostgameStuff);
        }, false);
    }

    /// <summary>
    /// Adds a temporary FollowTarget that tracks the spaceship at a Z offset and tweens the
    /// camera's FoV. It plays the ship animation and shake and waits for the animation to end plus
    /// postAnimWait. The follower is then destroyed so later shots can add their own.
    /// </summary>
    IEnumerator FlyToShipShot()
    {
        SwitchToBridge(false, false);
        spaceshipAnim.gameObject.SetActive(true);
        var followTarget = levelSelectController.cameraController.gameObject.AddComponent<FollowTarget>();
        followTarget.SetTarget(spaceship.xform, false);
        followTarget.followZ = true;
        followTarget.zOffset = enterShipShot.followZoffset;
        levelSelectController.disableAutoZ = true;

        // Turned off before fieldOfView is tweened directly on the camera, so the controller is
        // not setting the FoV at the same time.
        levelSelectController.cameraController.manageFoV = false;
        Go.to(levelSelectController.cameraController.cam, enterShipShot.fovTween.duration, Go.GetConfig.floatProp("fieldOfView", enterShipShot.cameraFoV).setEaseType(enterShipShot.fovTween.easeType));

        spaceship.ToggleShipAudio(true, false);
        spaceshipAnim.Play();

    // hack
    spaceship.shakeyShip.enabled = true;
    spaceship.shakeyShip.BeginTween();

        while (spaceshipAnim.isPlaying)
            yield return null;

        yield return new WaitForSeconds(enterShipShot.postAnimWait);
        Destroy(followTarget);
    }

    /// <summary>
    /// Parks the bridge's warp starfield at starfieldEnd and gives its transform to the mothership
    /// controller. A slow, locked follower is aimed at the mothership, and its drift and the
    /// delayed FoV tween are started. The liftoff animation then plays with a tracked engine sound.
    /// The RTPC tracker drives that sound only while the animation plays. After finalLaunchDelay
    /// the follower is disabled before FinalLaunch, and a fixed 2 s wait ends the shot.
    /// </summary>
    public IEnumerator MothershipLiftoff()
    {
        SwitchToBridge(false, false);

        bridgeController.warpStarfield.transform.position = mothershipLiftoffData.starfieldEnd.position;
        bridgeController.warpStarfield.SetActive(true);
        mothershipController.warpstarContainer = bridgeController.warpStarfield.transform;

        // Camera perspective, zoom out and zoom towards center of screen
        levelSelectController.cameraController.GetComponent<DrunkMovement>().enabled = false;
        var followTarget = levelSelectController.cameraController.gameObject.AddComponent<FollowTarget>();
        followTarget.SetTarget(mothership.transform, true);
        followTarget.followZ = true;
        followTarget.locked = true;
        followTarget.speed = .05f;
        followTarget.minRadius = 0f;
        followTarget.zOffset = mothershipLiftoffData.followZoffset;
        levelSelectController.disableAutoZ = true;

        var dm = mothershipController.drunkMovement;
        dm.begin(2, 2);

        levelSelectController.cameraController.manageFoV = false;
        var tween = mothershipLiftoffData.cameraFoVtween;
        Go.to(levelSelectController.cameraController.cam, tween.duration, Go.GetConfig.floatProp("fieldOfView", mothershipLiftoffData.camFoV).setEaseType(tween.easeType).setDelay(tween.delay));

        mothershipLiftoffData.mothershipAnimation.Play();
        mothershipEngines = AudioLibraryExtensions.SFXTriggerTracked(mothership, AudioLibraryIntroSequence.instance.mothershipEngines);
        mothershipRTPCtracker.soundInstance = mothershipEngines;
        mothershipRTPCtracker.enabled = true;
        while (mothershipLiftoffData.mothershipAnimation.isPlaying)
            yield return null;

        mothershipRTPCtracker.enabled = false;
        yield return new WaitForSeconds(mothershipLiftoffData.finalLaunchDelay);
        followTarget.enabled = false;
        mothershipController.FinalLaunch();
        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// Shows the bridge from its set camera position. The screen zoom starts one second later,
    /// running alongside the scan animation, and ScreenZoomIn(false) is called once the scan ends.
    /// One critter is then sent to the left terminal and celebrates on arrival. The 2.25 s wait
    /// covers its 1.5 s walk.
    /// </summary>
    IEnumerator BridgeDistressSignal()
    {
        SwitchToBridge(true, false);

        bridgeController.bridgeCamera.transform.position = bridgeController.bridgeCamPosition.position;
        StartCoroutine(BridgeZoomin());
        yield return StartCoroutine(bridgeController.ScanAnimSequence(1));

        bridgeController.ScreenZoomIn(false);

        // Critters on bridge goto terminals
        AudioLibrary.sfx(AudioLibraryIntroSequence.instance.intro09Move);
        bridgeController.CritterGoto(bridgeController.bridgeCritterOne, bridgeController.leftTerminal.transform.position, 1.5f, delegate
        {
            bridgeController.CritterAnim(bridgeController.bridgeCritterOne, "celebrate", true);
        });
        yield return new WaitForSeconds(2.25f);
    }

    IEnumerator BridgeZoomin()
    {
        yield return new WaitForSeconds(1f);
        bridgeController.ScreenZoomIn(true);
    }

    /// <summary>
    /// Passing true turns on the bridge camera and its animations and shows either the warp
    /// starfield or the static background. At the same time it turns off the level-select camera
    /// and its AudioListener. Passing false does the reverse and hides both bridge backdrops.
    /// </summary>
    public void SwitchToBridge(bool val, bool useWarpStars = false)
    {
        bridgeController.ActivateCamera(val);
        camController.cam.enabled = !val;
        camController.cam.GetComponent<AudioListener>().enabled = !val;

        if (val) {
            bridgeController.ToggleAnimations(true);
            if (useWarpStars) {
                bridgeController.warpStarfield.SetActive(true);
                bridgeController.staticBackground.SetActive(false);
            }
            else {
                bridgeController.warpStarfield.SetActive(false);
                bridgeController.staticBackground.SetActive(true);
            }
        }
        else {
            bridgeController.ToggleAnimations(false);
            bridgeController.warpStarfield.SetActive(false);
            bridgeController.staticBackground.SetActive(false);
        }
    }

    /// <summary>
    /// Moves only in X and Y. For example, an object at z -10 moved to (3,4,0) ends up at
    /// (3,4,-10).
    /// </summary>
    public void MoveObjectXY(Transform xform, Vector3 toPos)
    {
        xform.position = toPos.SetZ(xform.position.z);
    }

    /// <summary>
    /// Same Z rule as MoveObjectXY, but it only returns the position.
    /// </summary>
    public Vector3 GetXYPos(Transform xform, Vector3 pos)
    {
        return pos.SetZ(xform.position.z);
    }

    public void MoveCamera(Vector3 pos)
    {
        var cam = LevelSelectController.instance.cameraController;
        MoveObjectXY(cam.transform, pos);
    }

}
