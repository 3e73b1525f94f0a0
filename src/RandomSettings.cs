/*
 * Serializable min/max pair whose GetValue draws a new Random.Range float between them on each
 * call.
 */
using UnityEngine;

[System.Serializable]
public struct RandomSettings
{
	public float min, max;

	public RandomSettings(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	public float GetValue()
	{
		return Random.Range( min, max );
	}
}
