using UnityEngine;

/// <summary>
/// Moves the perspective game camera: pans with throw, zooms by field of view between minFoV and
/// maxFoV, keeps the view inside the bounds rect, and tweens to points.
/// </summary>
public class CameraController : MonoBehaviour
{
	public Camera cam;
	public Shaker shaker;

	[Header("Zoom")]
	public bool allowZoom = true;
	public bool manageFoV = true;
	public float minFoV = 60f;
	public float maxFoV = 90f;
	public float zoomFoV = 70f;
	[Tooltip("FoV change per pixel of pinch; negative so spreading the fingers zooms in.")]
	public float zoomScaler = -0.05f;
	public float minimumZoomDist = 20f;
	public SmoothDampSettings fovSmoothing = new SmoothDampSettings(0.3f);
	public SimpleTweenSettings zoomStartTween = new SimpleTweenSettings();
	public SimpleTweenSettings zoomEndTween = new SimpleTweenSettings();
	[Tooltip("Seconds after a player zoom during which HasZoomedRecently stays true.")]
	public float zoomRecentTime = 1f;

	[Header("Pan")]
	public bool inputEnabled = true;
	public bool allowRotation = false;
	public float panScaler = 1f;
	public float scrollSpeed = 15f;
	[Tooltip("Share of the throw kept after each 60th of a second.")]
	public float throwDecay = 0.9f;

	[System.NonSerialized]
	public Transform xform;
	[System.NonSerialized]
	public float targetFoV;
	[System.NonSerialized]
	public float defaultZ;
	[System.NonSerialized]
	public bool isPanning;
	[System.NonSerialized]
	public bool isScrolling;
	[System.NonSerialized]
	public Vector2 throwVelocity;
	[System.NonSerialized]
	public float throwRotation;
	[System.NonSerialized]
	public Rect boundsRect;
	[System.NonSerialized]
	public bool hasBoundsConstraints;

	float lastZoomTime = float.MinValue;

	void Awake()
	{
		this.xform = transform;
		this.defaultZ = this.xform.localPosition.z;
		this.targetFoV = this.cam.fieldOfView;
	}

	public float TargetFoV
	{
		get { return this.targetFoV; }
		set { this.targetFoV = value; }
	}

	public bool HasZoomedRecently
	{
		get { return Time.unscaledTime - this.lastZoomTime < this.zoomRecentTime; }
	}

	public bool IsMovingAround
	{
		get { return this.isPanning || this.isScrolling || this.throwVelocity.sqrMagnitude > 0.0001f; }
	}

	/// <summary>
	/// 1 at minFoV; grows with the visible height, so objects scaled by it keep their screen size.
	/// </summary>
	public float Scaler
	{
		get { return Mathf.Tan(this.cam.fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Tan(this.minFoV * 0.5f * Mathf.Deg2Rad); }
	}

	/// <summary>
	/// The part of the z = 0 plane that the camera sees.
	/// </summary>
	public Rect ScreenRect
	{
		get
		{
			Vector2 a = PlanePoint(new Vector3(0f, 0f)), b = PlanePoint(new Vector3(1f, 1f));
			Vector2 min = Vector2.Min(a, b), max = Vector2.Max(a, b);
			return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		}
	}

	Vector3 PlanePoint(Vector3 viewportPos)
	{
		viewportPos.z = -this.xform.position.z;
		return this.cam.ViewportToWorldPoint(viewportPos);
	}

	void Update()
	{
		float frames = Time.unscaledDeltaTime * 60f;

		// The default axes are the arrow keys.
		Vector2 keys = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		this.isScrolling = this.inputEnabled && keys != Vector2.zero;
		if (this.isScrolling)
		{
			AddPanShift(-keys * this.scrollSpeed * this.Scaler * Time.unscaledDeltaTime);
		}

		// Throw motion is per frame at 60 fps and fades while no pan holds the camera.
		if (!this.isPanning && this.throwVelocity != Vector2.zero)
		{
			AddPanShift(this.throwVelocity * frames);
			this.throwVelocity *= Mathf.Pow(this.throwDecay, frames);
			if (this.throwVelocity.sqrMagnitude < 0.0001f)
				this.throwVelocity = Vector2.zero;
		}
		if (!this.isPanning && this.throwRotation != 0f)
		{
			if (this.allowRotation)
				this.xform.RotateAround(PlanePoint(new Vector3(0.5f, 0.5f)), Vector3.forward, this.throwRotation * frames);
			this.throwRotation *= Mathf.Pow(this.throwDecay, frames);
			if (Mathf.Abs(this.throwRotation) < 0.01f)
				this.throwRotation = 0f;
		}

		if (this.manageFoV)
		{
			this.cam.fieldOfView = this.fovSmoothing.GetValue(this.cam.fieldOfView, this.targetFoV);
			this.xform.position = ConstrainPoint(this.xform.position, this.ScreenRect);
		}
	}

	/// <summary>
	/// shift is how far the finger moved in the world, so the camera moves the other way.
	/// </summary>
	public void AddPanShift(Vector3 shift)
	{
		shift.z = 0f;
		this.xform.position = ConstrainPoint(this.xform.position - shift, this.ScreenRect);
	}

	public void OnStartPan()
	{
		this.isPanning = true;
		this.throwVelocity = Vector2.zero;
		this.throwRotation = 0f;
	}

	public void OnEndPan()
	{
		this.isPanning = false;
	}

	/// <summary>
	/// Changes the target FoV by fovChange at once, keeping the world point under screenPos in
	/// place.
	/// </summary>
	public void ZoomToTarget(float fovChange, Vector3 screenPos)
	{
		this.lastZoomTime = Time.unscaledTime;
		this.targetFoV = Mathf.Clamp(this.targetFoV + fovChange, this.minFoV, this.maxFoV);

		Vector3 anchor = this.cam.ScreenToViewportPoint(screenPos);
		Vector3 before = PlanePoint(anchor);
		this.cam.fieldOfView = this.targetFoV;
		Vector3 shift = PlanePoint(anchor) - before;
		shift.z = 0f;
		AddPanShift(shift);
	}

	public void SetCameraBoundsRect(Rect rect)
	{
		this.boundsRect = rect;
		this.hasBoundsConstraints = true;
	}

	/// <summary>
	/// Moves a camera position so a view of screenRect's size stays inside the bounds; a view
	/// wider or taller than the bounds is centred on them.
	/// </summary>
	public Vector3 ConstrainPoint(Vector3 point, Rect screenRect)
	{
		if (!this.hasBoundsConstraints)
			return point;

		point.x = Constrain(point.x, screenRect.width * 0.5f, this.boundsRect.xMin, this.boundsRect.xMax);
		point.y = Constrain(point.y, screenRect.height * 0.5f, this.boundsRect.yMin, this.boundsRect.yMax);
		return point;
	}

	static float Constrain(float val, float halfSize, float min, float max)
	{
		if (max - min < halfSize * 2f)
			return (min + max) * 0.5f;
		return Mathf.Clamp(val, min + halfSize, max - halfSize);
	}

	public bool IsPointOnscreen(Vector3 worldPos)
	{
		return this.cam.IsPointOnscreen(worldPos);
	}

	/// <summary>
	/// margin widens the screen by that share of it on every side; a negative margin narrows it.
	/// </summary>
	public bool IsPointOnscreen(Vector2 worldPos, float margin)
	{
		Vector3 view = this.cam.WorldToViewportPoint(worldPos);
		return view.x > -margin && view.x < 1f + margin && view.y > -margin && view.y < 1f + margin;
	}

	/// <summary>
	/// Turns the camera's own input off or on; turning it off also stops any throw.
	/// </summary>
	public void SetEnabled(bool val)
	{
		this.inputEnabled = val;
		if (!val)
		{
			this.throwVelocity = Vector2.zero;
			this.throwRotation = 0f;
			this.isScrolling = false;
		}
	}

	/// <summary>
	/// Tweens the camera to pos in x and y, keeping its depth.
	/// </summary>
	public AbstractGoTween Goto(Vector3 pos, float duration)
	{
		this.throwVelocity = Vector2.zero;
		pos.z = this.xform.position.z;
		return Go.to(this.xform, duration, new GoTweenConfig().position(pos).setEaseType(GoEaseType.SineInOut));
	}

	/// <summary>
	/// Stops all player and automatic camera movement, then tweens to pos.
	/// </summary>
	public AbstractGoTween FreezeAndGoto(Vector3 pos, float duration)
	{
		SetEnabled(false);
		this.enabled = false;
		return Goto(pos, duration);
	}
}
