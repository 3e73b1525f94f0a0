/*
 * Serializable sine oscillator returning sin(t * period + periodOffset) * magnitude + baseValue,
 * so the defaults swing between 0 and 1. period multiplies time: with period 1, one cycle takes
 * about 6.28 seconds. With randomizeOffset set, the first call picks a random phase once.
 */
using UnityEngine;

[System.Serializable]
public class SineWaveSettings
{
	public float baseValue = 0.5f;
	public float magnitude = 0.5f;
	public float period = 1.0f;
	public float periodOffset;
	public bool randomizeOffset;
	private bool hasRandomizedOffset;

	public float GetValue()
	{
		return GetValue( Time.time );
	}

	public float GetValue( float t )
	{
		if ( randomizeOffset && !hasRandomizedOffset )
		{
			periodOffset = Random.value * 10000;
			hasRandomizedOffset = true;
		}

		return Mathf.Sin( t * period + periodOffset ) * magnitude + baseValue;
	}

	public float GetValueCos( float t )
	{
		if ( randomizeOffset && !hasRandomizedOffset )
		{
			periodOffset = Random.value * 10000;
			hasRandomizedOffset = true;
		}

		return Mathf.Cos( t * period + periodOffset ) * magnitude + baseValue;
	}
}
