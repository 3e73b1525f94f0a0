/*
 * Sways an object by adding sine waves into a Z rotation and into a position offset around a
 * followed target, and smooths its movement toward that target. scaler scales the sway amplitude
 * and the smoothing time together. BeginTween drops scaler to 0 and tweens it up to 1, and Tween
 * drives it to any value; both go through the Scaler property, which the tween engine sets by
 * name.
 */
using UnityEngine;

public class ShakeyShip : MonoBehaviour
{
	public float targAngle;
	public SineWaveSettings angleWave;
	public SineWaveSettings angleWaveTwo;
	public SineWaveSettings angleWaveMultiplier;
	public Transform followTarget;
	public SineWaveSettings positionWaveX;
	public SineWaveSettings positionWaveY;
	public SineWaveSettings positionWaveZ;
	public SimpleTweenSettings beginTween;
	private Vector3 initialOffset;

	public float smoothTime = 0.3f;
	public float scaler = 1f;

	private Vector3 velo = new Vector3();

	/// <summary>
	/// The tweens refer to this property by the string "Scaler", so renaming it breaks them.
	/// </summary>
	public float Scaler { get { return scaler; } set { scaler = value; } }

	void Awake()
	{
		// The starting local position, used only by ResetPosition.
		initialOffset = transform.localPosition;
	}

	public void BeginTween()
	{
		scaler = 0f;

		Go.to(this, beginTween.duration, beginTween.Config.floatProp("Scaler", 1f));
	}

	public void Tween(float targetValue, float duration, GoEaseType easeType)
	{
		Go.to(this, duration, new GoTweenConfig().floatProp("Scaler", targetValue).setEaseType(easeType));
	}

	public void ResetPosition()
	{
		transform.localPosition = initialOffset;
	}

	void Update()
	{
		// The first wave is multiplied by the multiplier wave, and the second wave is added on
		// top.
		float angle = (angleWave.GetValue() * angleWaveMultiplier.GetValue()) + angleWaveTwo.GetValue();

		transform.localRotation = Quaternion.AngleAxis(angle * scaler, Vector3.forward);

		Vector3 targ = followTarget.position;

		Debug.DrawLine(transform.position, targ, Color.red);

		Vector3 sineOffset = new Vector3(positionWaveX.GetValue(), positionWaveY.GetValue(), positionWaveZ.GetValue());
		targ += sineOffset * scaler;

		velo = MathUtil.FixVelo(velo);

		Vector3 pt = transform.position;
		// With scaler 0, the smoothing time is 0, which SmoothDamp clamps to a tiny minimum, so
		// the object snaps almost at once to the target.
		pt.x = Mathf.SmoothDamp(pt.x, targ.x, ref velo.x, smoothTime * scaler);
		pt.y = Mathf.SmoothDamp(pt.y, targ.y, ref velo.y, smoothTime * scaler);
		pt.z = Mathf.SmoothDamp(pt.z, targ.z, ref velo.z, smoothTime * scaler);

		transform.position = pt;
	}
}
