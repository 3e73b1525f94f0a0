using UnityEngine;

// Embeds a child object as a child of the main camera so resizing the FoV used to account for wider
//  screens (ex. 5:4 vs 4:3 etc) will account for the full width of the screen.  Manually adding an
//  object as a child of the camera has mostly the same effect but supports a few other difference in units
//  used in positioning the object (not measuring from the center of the camera)
public class AnchorIntoCamera : MonoBehaviour {
	private void Start() {
		if (GameController.instance == null) {
			Debug.LogError("GameController not found.", this);
			return;
		}
		if (GameController.instance.gameCamera == null) {
			Debug.LogError("AnchorIntoCamera couldn't find a camera to anchor into.", this);
			return;
		}
		// Reparenting under the game camera makes the object follow the camera's FoV and position.
		transform.parent = GameController.instance.gameCamera.transform;
		// X and Y are zeroed so the object sits on the camera's axis, and only local Z is kept.
		transform.localPosition = transform.localPosition.SetX(0).SetY(0);
	}
}
