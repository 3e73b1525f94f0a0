/*
 * Marks one side of the area the camera tracker may move into. In Start it can snap itself to the
 * camera start position, caches its world position once, and registers with the tracker on
 * GameController, logging an error if there is none.
 */
using UnityEngine;

public class CritterTrackerBounds : MonoBehaviour {
    public enum Type { Left, Right, Top, Bottom }
    public Type type;

    public bool anchorToCameraStartPos;

    [System.NonSerialized]
    public Vector3 worldPos;
	
    void Awake() {
    }
    
    void Start () {
        Transform xform = transform;
        if (anchorToCameraStartPos) {
            Vector3 camStart = GameController.instance.camStart.transform.position;
            xform.position = camStart;
        }
        worldPos = xform.position; // this will be accurate - the camera won't move
        if (GameController.instance.critterTracker != null) {
            GameController.instance.critterTracker.RegisterBoundary(this);
        }
        else {
            Debug.LogError("CritterTrackerBounds can't find a tracker to register with. ", this);
        }

	}
}
