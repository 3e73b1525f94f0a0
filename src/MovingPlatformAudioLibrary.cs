/*
 * Asset that holds the start, loop, stop and impact sounds for a moving platform, plus a
 * useModifier flag and a SoundSpeedModifier.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MovingPlatformAudio", menuName = "SplitterCritters/Moving Platform AudioLibrary", order = 5)]
public class MovingPlatformAudioLibrary : ScriptableObject
{
	public TatSoundObject startSFX, loopSFX, stopSFX, impactSFX;
	public bool useModifier;
	public SoundSpeedModifier speedModifier;
}
