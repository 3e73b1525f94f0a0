using UnityEngine;

// A sound object that plays a single clip.
public class TatClip : TatSoundObject
{
	public AudioClip clip;
}
