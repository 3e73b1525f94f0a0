using UnityEngine;

// An event that stops the plays of another sound object when triggered.
public class TatStop : TatSoundObject
{
	public TatSoundObject soundObject;
	public TatManager.StopMode _StopMode = TatManager.StopMode.all;
	// A negative fade uses each voice's own fade-out time.
	public float fadeToStop = TatUtil.INVALID;
}
