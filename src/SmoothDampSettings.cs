/*
 * Wraps Mathf.SmoothDamp with a velocity stored in the struct, so repeated GetValue calls on the
 * same instance ease a value toward a target, and Reset clears that velocity for a fresh start.
 */
using UnityEngine;
using System;

[Serializable]
public struct SmoothDampSettings
{
	[NonSerialized]
	public float velocity;

	public float smoothTime;

	public SmoothDampSettings(float smoothTime)
	{
		this.smoothTime	 	= smoothTime;
		this.velocity	 	= 0f;
	}

	public float GetValue(float curr, float targ)
	{
		velocity	= MathUtil.FixVelo(velocity);
		return Mathf.SmoothDamp(curr, targ, ref velocity, smoothTime); 
	}

	/// <summary>
	/// The smoothTime argument applies to this call only; the stored field is not changed, and the
	/// stored velocity is still carried over.
	/// </summary>
	public float GetValue(float curr, float targ, float smoothTime)
	{
		velocity	= MathUtil.FixVelo(velocity);
		return Mathf.SmoothDamp(curr, targ, ref velocity, smoothTime); 
	}

	public void Reset()
	{
		velocity = 0f;
	}
};
