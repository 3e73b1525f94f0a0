/*
 * Plays the assigned sound once at this object's transform during Start, if a sound is set.
 */
using UnityEngine;

public class TatNoiseOnStart : MonoBehaviour
{
    public TatSoundObject AudioEvent;
    public void Start()
    {
        if (AudioEvent != null)
        {
            TatManager.PlaySound(AudioEvent, this.transform);
        }
    }
}
