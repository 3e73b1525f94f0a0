using UnityEngine;

[ExecuteInEditMode]
public class CameraFoVHelper : MonoBehaviour {
	public CameraController camController;

	[Header("optional setup")]
	public Camera cam;

	public PerPlatformFloat minimumFoV = new PerPlatformFloat(75f);

	public float threeByTwoOverride = 65;
	public PerPlatformFloat defaultFoV = new PerPlatformFloat(75f);

	void Awake() {
		UpdateFoV();
	}

	void Start(){
		UpdateFoV();
	}

	/// <summary>
	/// The camera controller's target and minimum FoV are set along with the camera's FoV so that
	/// later controller updates keep the new value.
	/// </summary>
	private void UpdateFoV() {
		if (camController != null) {
			float fov = GetFoV(minimumFoV, camController.cam);
			camController.cam.fieldOfView = fov;
			camController.TargetFoV = fov; // kind of hacky but couldn't figure out what else was keeping FoV from updating in edit mode and can't use matrix u iOS
			camController.minFoV = fov;
		}
		if (cam != null) {
			cam.fieldOfView = GetFoV(defaultFoV, cam);
		}
	}

	private float GetFoV(PerPlatformFloat ppf, Camera c) {
		float fov = ppf.Value;
		float aspect = c.aspect;
		// An exact 3:2 aspect, within float tolerance, swaps in threeByTwoOverride regardless of
		// platform. For example, 960x640 gives 1.5.
		if(Mathf.Approximately(aspect, 3f/2f)) 
		{
			fov = threeByTwoOverride;
		}
		return fov;
	}

}
