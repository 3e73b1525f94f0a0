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
        // Its OnDestroy still runs, which is why instance is set again after the Destroy call.
        instance = null;
    }

    #endregion
	
	public MusicSoundBank.TrackList track;


}
