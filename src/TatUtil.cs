using UnityEngine;

// Shared helpers of the Tat audio system: time stamps, decibel and semitone conversions.
public static class TatUtil
{
	// Marks an unset index or parameter.
	public const int INVALID = -1;

	// Silence floor of the mixer, in dB.
	public const float MinDecibel = -80f;

	// Seconds since startup, unaffected by the time scale.
	public static float Timestamp()
	{
		return Time.realtimeSinceStartup;
	}

	public static float LinearToDecibel(float linear)
	{
		if (linear <= 0.0001f)
			return MinDecibel;
		return 20f * Mathf.Log10(linear);
	}

	public static float DecibelToLinear(float dB)
	{
		if (dB <= MinDecibel)
			return 0f;
		return Mathf.Pow(10f, dB / 20f);
	}

	// A random value within range around center: RandomRange(1, 2) gives 0 to 2.
	public static float RandomRange(float center, float range)
	{
		return Random.Range(center - range * 0.5f, center + range * 0.5f);
	}

	// Semitones to a pitch factor: 0 gives 1, +12 gives 2, -12 gives 0.5.
	public static float St2pitch(float semitones)
	{
		return Mathf.Pow(2f, semitones / 12f);
	}

	// Makes the curve a straight line from (0, 0) to (1, 1), so a parameter passes through unchanged.
	public static void CurveReset(AnimationCurve curve)
	{
		curve.keys = AnimationCurve.Linear(0f, 0f, 1f, 1f).keys;
	}
}
