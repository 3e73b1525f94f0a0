/*
 * Plays the assigned sound once at this object's transform during Awake, if a sound is set.
 */
using UnityEngine;

public class TatNoiseOnAwake : MonoBehaviour
{
    public TatSoundObject AudioEvent;
    public void Awake()
    {
        if (AudioEvent != null)
        {
            TatManager.PlaySound(AudioEvent, this.transform);
        }
    }
}
