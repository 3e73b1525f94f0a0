using UnityEngine;

// A four-corner ambience bed: one clip for each corner of the ambience rig.
public class TatAmbience : TatSoundObject
{
	public AudioClip FL;
	public AudioClip FR;
	public AudioClip RL;
	public AudioClip RR;
}
