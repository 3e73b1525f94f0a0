/*
 * Runtime state of the audio manager: listener, mixer, the start, current and previous scenes,
 * room size, slow-motion, debug and rail-cart flags, and pitch. Every field is NonSerialized, so
 * none of it is saved.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

[System.Serializable]
public class TatManagerState
{
	[System.NonSerialized]
	public AudioListener listener;
	[System.NonSerialized]
	public AudioMixer Mixer;

	[System.NonSerialized]
	public Scene StartScene;
	[System.NonSerialized]
	public Scene CurrentScene;
	[System.NonSerialized]
	public Scene PreviousScene;

	[System.NonSerialized]
	public float roomSize;

	[System.NonSerialized]
	public bool slowMotion;

	[System.NonSerialized]
	public bool TatDebug;

	[System.NonSerialized]
	public bool railCart_started;

	/// <summary>
	/// Both pitch values start at 1, the neutral pitch.
	/// </summary>
	[System.NonSerialized]
	public float currentPitch = 1f;
	[System.NonSerialized]
	public float previousPitch = 1f;
}
