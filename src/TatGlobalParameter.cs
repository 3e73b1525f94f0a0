/*
 * Serializable settings for one named global parameter: its hash, a default value, a seek speed
 * and a value range that starts at 0..1.
 */
using UnityEngine;

[System.Serializable]
public class TatGlobalParameter
{
	[SerializeField]
	public string parameterName;

	public int parameterHash;

	[Range(0,1)]
	[SerializeField]
	public float defaultValue;
	[Range(0,30)]
	[SerializeField]
	public float seekspeed;
	[SerializeField]
    public Vector2 range = new Vector2(0f, 1f);
}
