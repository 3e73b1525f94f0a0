/*
 * Supplies hand-placed target transforms to CritterTracker and draws the tracker's rects for
 * inspection. Start registers with the tracker and then deactivates its own GameObject. The
 * drawing in Update therefore runs only if the object is switched back on, while the tracker still
 * reads targets and useTargets.
 */
using System.Collections.Generic;
using UnityEngine;

public class CritterTrackerDebug : MonoBehaviour {
    public List<Transform> targets;

    CritterTracker tracker;

    public bool useTargets = true;

	void Start () {
        tracker = GameController.instance.critterTracker;
        tracker.debug = this;
        gameObject.SetActive(false);
	}

    void Update() {
        // Colors: cyan for the screen, green for the safe zone, lighter green for the zoom zone,
        // red for the target rects and center, magenta for the camera bounds.
        DebugUtil.DebugDrawRect(GameController.instance.cameraController.ScreenRect, 0, Color.cyan);
        Rect screenRect = GameController.instance.cameraController.ScreenRect;
        Rect safeRect = tracker.GetSafeZoneRect(screenRect);
        Rect zoomSafeRect = tracker.GetZoomSafeRect(screenRect);

        DebugUtil.DebugDrawRect(safeRect, 0, Color.green);
        DebugUtil.DebugDrawCircle((Vector3)safeRect.center, 0.2f, Color.green);

        if (tracker.zoomToFit) {
            DebugUtil.DebugDrawRect(zoomSafeRect, 0, new Color(0.2f,0.8f,0.2f,1));
        }

        DebugUtil.DebugDrawRect(tracker.TargetRect, 0, Color.red);
        DebugUtil.DebugDrawRect(tracker.UnclampedTargetRect, 0, new Color(0.8f, 0.2f, 0.2f, 1));

        DebugUtil.DebugDrawCircle((Vector3)tracker.TargetCenter, 1, Color.red);

        if (GameController.instance.cameraController.hasBoundsConstraints) {
            DebugUtil.DebugDrawRect(GameController.instance.cameraController.boundsRect, 0, Color.magenta);
        }
    }
}
