using UnityEngine;

/// <summary>
/// Asset holding a door's movement sound and the sounds played when it finishes opening or closing.
/// </summary>
[CreateAssetMenu(fileName = "RetractableDoorAudioLibrary", menuName = "SplitterCritters/RetractableDoorAudioLibrary", order = 5)]
public class RetractableDoorAudioLibrary : ScriptableObject
{
	/// <summary>
	/// movementSoundInput is a parameter passed alongside the movement sound.
	/// </summary>
	public TatSoundObject movementSound, openCompleteSound, closeCompleteSound;
	public float movementSoundInput = 0.5f;
}
