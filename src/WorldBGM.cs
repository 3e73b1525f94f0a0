using UnityEngine;

public class WorldBGM : MonoBehaviour
{
    #region Singleton Instance

    public static WorldBGM instance = null;

    void Awake()
    {
        // Only the old component is destroyed, not its GameObject.
        if (instance != null)
            Destroy(instance);
        instance = this;
    }

    void OnDestroy()
    {
        // The old component's OnDestroy runs later and leaves the new instance in place.
        if (instance == this)
            instance = null;
    }

    #endregion
	
	public MusicSoundBank.TrackList track;


}
