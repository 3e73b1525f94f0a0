using UnityEngine;
using MiniJSON;

public class CloudSaveUtil {
	public static float lastMergeTime = -1;
	public static int numMerges = 0;

	public static void Init() {
	}

	public static void OnSave(string data, byte[] bytes) {
		GPSavedGameUtil.Save(bytes);
	}

	/// <summary>
	/// Only the first merge in a session refreshes an open level select. Later merges only update
	/// the counters.
	/// </summary>
	public static void OnMergeSuccess() {
		lastMergeTime = Time.realtimeSinceStartup;
		numMerges++;
		//if we are in the level select and we get a merge, re-initialize the level select!
		if (LevelSelectController.instance != null && numMerges == 1)
			LevelSelectController.instance.ReinitializeFromCloud();
	}
}
