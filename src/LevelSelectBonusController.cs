/*
 * Manages the bonus planets on the level select screen and the post-credits camera shot. Reveal
 * state lives in GameModel. NeedsUnlock checks that state, and AwakeCheckBonusLevels shows the
 * bonus planets on load once bonus levels are unlocked. BonusUnlockSequence pops in each
 * unrevealed planet and pans the camera, then writes the unlock and reveal flags and saves.
 * ShowBonusLevels appends the bonus planets to the level select controller's planet list on every
 * call. PostCredits_MothershipApproach places the camera and mothership, waits out any transition
 * card, then tweens both.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LevelSelectBonusController : MonoBehaviour 
{
    public CameraController cameraController;
    public LevelSelectController levelSelectController;
    public EndingSequence endingSequence;
    public Transform bonusPlanetContainer;
    public TatSound planetRevealSound;
    public PostCreditsRevealSettings postCreditsShot;

    [NonSerialized]
    public List<LevelSelectPlanet> bonusPlanets = new List<LevelSelectPlanet>();

    public SuperSimpleTweenSettings bonusPlanetPopTween = new SuperSimpleTweenSettings(0.5f, GoEaseType.BackOut);
    public float bonusPlanetDelayPerUnlock = 0.3f;

    public SuperSimpleTweenSettings bonusPlanetZoomTween = new SuperSimpleTweenSettings(1, GoEaseType.SineInOut);

    /// <summary>
    /// True when the last level is done but bonus levels were never unlocked. Also true when bonus
    /// levels are unlocked but some bonus planet in the global data is still unrevealed.
    /// </summary>
    public bool NeedsUnlock
    {
        get
        {
            if (GameModel.instance.HasCompletedLastLevel && !GameModel.instance.HasUnlockedBonusLevels)
            {
                Debug.Log("NeedsUnlock reason: has completed last level, but not unlocked bonus levels.");
                return true;
            }

            if (GameModel.instance.HasUnlockedBonusLevels)
            {
                List<int> unrevealedPlanets = GetUnrevealedPlanets();
                if (unrevealedPlanets.Count > 0)
                {
                    Debug.Log("NeedsUnlock reason: has completed last level, but not revealed (" + unrevealedPlanets.Count + ") planets: " + unrevealedPlanets[0]);
                    return true;
                }
            }
            return false;
        }
    }
    
    /// <summary>
    /// Scans every planet in the global data and returns the ids of bonus-type planets not yet
    /// marked revealed, in data order. The list is empty when all are revealed.
    /// </summary>
    public List<int> GetUnrevealedPlanets()
    {
        List<int> ids = new List<int>();
        foreach (PlanetData data in Globals.instance.planetData)
        {
            if (data.type == PlanetData.PlanetType.Bonus && !GameModel.instance.IsBonusPlanetRevealed(data.id))
            {
                ids.Add(data.id);
            }
        }

        return ids;
    }

    public void AwakeCheckBonusLevels()
    {
        bool isRevealed = GameModel.instance.HasUnlockedBonusLevels;
        if (isRevealed)
        {
            ShowBonusLevels();
        }
    }

    /// <summary>
    /// Activates the container and collects every LevelSelectPlanet beneath it, inactive ones
    /// included, into a new list appended to the controller's planets. Unrevealed planets are
    /// hidden, and revealed ones unlock the network nodes of their always-unlocked markers.
    /// </summary>
    private void ShowBonusLevels()
    {
        bonusPlanetContainer.gameObject.SetActive(true);
        bonusPlanets = new List<LevelSelectPlanet>();
        bonusPlanetContainer.GetComponentsInChildren<LevelSelectPlanet>(true, bonusPlanets);
        levelSelectController.planets.AddRange(bonusPlanets);
        foreach (LevelSelectPlanet planet in bonusPlanets)
        {
            if (!GameModel.instance.IsBonusPlanetRevealed(planet.id))
            {
                planet.gameObject.SetActive(false);
            }
            else
            {
                foreach (LevelMarker marker in planet.levelMarkers)
                {
                    if (marker.alwaysUnlocked)
                    {
                        levelSelectController.UnlockNetworkNodes(marker);
                    }
                }
            }

        }
    }

    public IEnumerator BonusUnlockSequence()
    {
        // This local list shadows the field, so the reveal works on a fresh scan; ShowBonusLevels
        // replaces the field at the end.
        List<LevelSelectPlanet> bonusPlanets = new List<LevelSelectPlanet>();
        bonusPlanetContainer.GetComponentsInChildren<LevelSelectPlanet>(true, bonusPlanets);

        List<LevelSelectPlanet> planetsToReveal = new List<LevelSelectPlanet>();

        //show container so mesh update works
        bonusPlanetContainer.gameObject.SetActive(true);
        // Unrevealed planets are hidden first so they can pop in one at a time, while already
        // revealed ones stay visible.
        foreach (LevelSelectPlanet planet in bonusPlanets)
        {

            if (!GameModel.instance.IsBonusPlanetRevealed(planet.id))
            {
                planet.gameObject.SetActive(false);
                planetsToReveal.Add(planet);
            }
            else
            {
                planet.gameObject.SetActive(true);
            }
        }

        //do reveals
        foreach (LevelSelectPlanet planet in planetsToReveal)
        {
            // Each reveal scales a planet from zero to one. With the defaults of a 0.5 s pop and a
            // 0.3 s delay, three planets take 2.4 s before the camera moves.
            planet.transform.localScale = Vector3.zero;
            planet.gameObject.SetActive(true);
            Extensions.TweenLocalScale(planet.transform, 1f, bonusPlanetPopTween.duration, bonusPlanetPopTween.easeType);
            planet.SFXTrigger(planetRevealSound);

            yield return new WaitForSeconds(bonusPlanetPopTween.duration);
            yield return new WaitForSeconds(bonusPlanetDelayPerUnlock);
        }

        //camera zoom out and pan
        Go.to(cameraController.cam, 1f, Go.GetConfig.floatProp("fieldOfView", cameraController.minFoV).setEaseType(GoEaseType.SineInOut));

        // The camera centres on the first newly revealed planet, or on the controller's first
        // planet when none was revealed.
        LevelSelectPlanet zoomPlanet = null;
        if (planetsToReveal.Count > 0)
        {
            zoomPlanet = planetsToReveal[0];
        }
        else //just center on first planet
        {
            zoomPlanet = levelSelectController.planets[0];
        }

        Extensions.TweenPosition(cameraController.transform, levelSelectController.ApplyAutoZ(endingSequence.GetXYPos(cameraController.transform, zoomPlanet.transform.position)), bonusPlanetZoomTween.duration, bonusPlanetZoomTween.easeType);

        // Flags are written only after the pop-ins and then force-saved. This happens before
        // ShowBonusLevels, which reads the revealed flags to decide which planets stay visible.
        GameModel.instance.HasUnlockedBonusLevels = true;

        //save out revealed status
        foreach (LevelSelectPlanet planet in planetsToReveal)
        {
            GameModel.instance.MarkBonusPlanetRevealed(planet.id, true);
        }
        GameModel.instance.ForceSave();
        ShowBonusLevels();

        // Waits only for the pan tween; the field-of-view tween above is fixed at one second.
        yield return new WaitForSeconds(bonusPlanetZoomTween.duration);
    }

    /// <summary>
    /// Inspector settings for the post-credits shot: start and end markers for camera and ship,
    /// their tweens, the field-of-view change, and how long the shot holds.
    /// </summary>
    [Serializable]
    public class PostCreditsRevealSettings
    {
        public TweenSettings panTween;
        public TweenSettings shipTween;
        public Transform panStart;
        public Transform panEnd;
        public Transform shipStart;
        public Transform shipEnd;
        public float cameraStartFoV = 80;
        public float cameraTargetFoV = 130;
        public SuperSimpleTweenSettings cameraFoVTween = new SuperSimpleTweenSettings(3, GoEaseType.Linear);
        public float duration = 5;
    }

    public IEnumerator PostCredits_MothershipApproach()
    {
        var mothership = endingSequence.mothershipController;

        //set up camera start position independently - nonstandard
        endingSequence.MoveCamera(postCreditsShot.panStart.position);
        endingSequence.MoveObjectXY(mothership.transform, postCreditsShot.shipStart.position);
        cameraController.cam.fieldOfView = postCreditsShot.cameraStartFoV;

        // Camera, ship and field of view are set before this wait, so the scene is already at the
        // start framing while the transition card runs.
        while (TransitionCard.isRunning)
        {
            yield return null;
        }

        Go.to(cameraController.cam, postCreditsShot.cameraFoVTween.duration,
            Go.GetConfig.floatProp("fieldOfView", postCreditsShot.cameraTargetFoV).setEaseType(postCreditsShot.cameraFoVTween.easeType));

        Extensions.TweenPosition(mothership.transform, 
            endingSequence.GetXYPos(mothership.transform, postCreditsShot.shipEnd.position), 
            postCreditsShot.shipTween);

        Extensions.TweenPosition(cameraController.transform, 
            endingSequence.GetXYPos(cameraController.transform, postCreditsShot.panEnd.position),
            postCreditsShot.panTween);

        // The hold uses duration alone, independent of the tween lengths; a longer tween keeps
        // running after this returns.
        yield return new WaitForSeconds(postCreditsShot.duration);
    }
}
