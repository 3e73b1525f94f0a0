/*
 * Wobbles a transform with three sine waves, one per axis, scaled by a tweenable factor and
 * applied each frame in Update or LateUpdate. begin tweens the scale up from zero to a target,
 * while levelIntro tweens it from 0.5 down to zero and then disables the component.
 */
using UnityEngine;

public class DrunkMovement : MonoBehaviour {
	public Transform xform;
	public SineWaveSettings xWave;
	public SineWaveSettings yWave;
	public SineWaveSettings zWave;
	private Vector3 basePos;

	public SimpleTweenSettings beginTween;
	public SimpleTweenSettings levelIntroTween;
	public bool relative = false;
	/// <summary>
	/// Offset applied on the previous frame; relative mode adds only the change since then, so
	/// other motion of the transform is kept.
	/// </summary>
	Vector3 lastOffset;

	public bool updateInLateUpdate = false;
	public bool useLocalPos = false;

	public float scaler = 1f;

	/// <summary>
	/// A property because the Go tweens in begin and levelIntro find it by the name "Scaler".
	/// </summary>
	public float Scaler {
		get {
			return scaler;
		}
        set {
            scaler = value;
        }
	}

	// Use this for initialization
	void Awake () {
		if (xform == null) {
			xform = this.transform;
		}
	}
	
	public void begin(float durationScaler = 1f, float target = 1) {
		enabled = true;
		scaler = 0;
		Go.to(this, beginTween.duration * durationScaler, beginTween.Config.floatProp("Scaler", target));
	}

	public void levelIntro() {
		enabled = true;
		scaler = 0.5f;
		Go.to(this, levelIntroTween.duration, levelIntroTween.Config
			.floatProp("Scaler", 0)
			.onComplete(OnComplete)
		);
	}

	private void OnComplete(AbstractGoTween tween) {
		scaler = 0;
		enabled = false;
	}

    /// <summary>
    /// Captures the rest position and current offset on each enable, so absolute mode swings around
    /// where the object is now and relative mode does not jump on its first frame.
    /// </summary>
    void OnEnable() {
		if (useLocalPos)
			basePos = xform.localPosition;
		else
			basePos = xform.position;
		lastOffset = Offset;
	}

	public Vector3 Offset {
		get {
			return new Vector3(xWave.GetValue(), yWave.GetValue(), zWave.GetValue()) * scaler;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!updateInLateUpdate)
			UpdateDrunk();
	}

	void LateUpdate() {
		if (updateInLateUpdate)
			UpdateDrunk();
	}

	private void UpdateDrunk() {
		Vector3 offset = Offset;

		if (useLocalPos)
		{
			if (relative)
				xform.localPosition = xform.localPosition + (offset - lastOffset);
			else
				xform.localPosition = basePos + offset;
		}
		else
		{
			if (relative)
				xform.position = xform.position + (offset - lastOffset);
			else
				xform.position = basePos + offset;
		}
		lastOffset = offset;
	}
}
