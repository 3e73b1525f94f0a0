/*
 * Switches to a different CritterTracker once any landing beacon reports activated. Update polls
 * the registry each frame, and TryActivate lets the switch happen only once, optionally after
 * activationDelay seconds through a coroutine. Activate deactivates the current tracker's
 * GameObject before activating newTracker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CritterTrackerTrigger : MonoBehaviour {

    public CritterTracker newTracker;

    bool _activated;
	
    public bool triggerOnBeaconActivate = true;
    public float activationDelay = 1;

	// Update is called once per frame
	void Update () {
        List<LandingBeacon> beacons = ObjectRegistry.landingBeacons;
        if (beacons.Count > 0) {
            for (int i = 0; i < beacons.Count; i++) {
                if (beacons[i].activated) {
                    TryActivate();
                    break;
                }
            }
        }
	}

    void TryActivate() {
        if (_activated) {
            return;
        }
        _activated = true;

        if (activationDelay <= 0) {
            Activate();
        } else {
            StartCoroutine(ActivateSequence());
        }
    }

    IEnumerator ActivateSequence() {
        yield return new WaitForSeconds(activationDelay);
        Activate();
    }

    /// <summary>
    /// With no newTracker set, nothing changes. The newly enabled tracker's Awake, on its first
    /// activation, takes over the GameController reference.
    /// </summary>
    void Activate() {
        CritterTracker tracker = GameController.instance.critterTracker;

        if (newTracker != null) {
            tracker.gameObject.SetActive(false);
            newTracker.gameObject.SetActive(true);
        }
    }
}
