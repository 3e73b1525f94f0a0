/*
 * Sound object holding a parameter name, a relative-mode flag, and a value the inspector limits to
 * -1..1.
 */
using UnityEngine;

[System.Serializable]
public class TatParamSet : TatSoundObject 
{
	[SerializeField]
	public string parameterName;
	public bool relativeMode;
	[Range(-1, 1)]
	[SerializeField]
	public float value;

    public void Init()
    {
    }
}
