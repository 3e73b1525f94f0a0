/*
 * Wraps a cloud key-value store that holds the save profile as JSON. Init runs once; when the
 * store starts, it creates a persistent object hosting this component, whose Start pulls the cloud
 * copy and merges it into the local profile, saving on success. Reads and writes return null or do
 * nothing until Init has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class iCloudUtility : MonoBehaviour
{
    private static bool _isInited;

    public static void Init()
    {
        if (_isInited)
        {
            return;
        }

        if (UnityKVS_Init())
        {
			GameObject cloudSubscriber = new GameObject("iCloudUtility");
			DontDestroyOnLoad(cloudSubscriber);
			cloudSubscriber.AddComponent<iCloudUtility>();

			if (VERBOSE_LOG) {
            	Debug.Log("iCloud Initialized");
			}
        }
        else
        {
            Debug.Log("iCloud Failed to Initialize");
        }
        // Set even when startup fails, so a failed Init is not retried.
        _isInited = true;
    }

    void Start()
    {
        OnCloudUpdate(string.Empty);
    }

    void OnProfileSaved(string data, byte[] wrappedByteData)
    {
        SetString(data);
    }

    public void OnCloudUpdate(string filename)
    {
        Debug.Log("OnCloudUpdate");

        string cloudSaveData = GetString();
        // Null or empty cloud data skips merging, and local progress is left as it is.
        if (cloudSaveData != null && cloudSaveData.Length > 0) {
			Dictionary<string, object> cloudDataDict = MiniJSON.Json.Deserialize(cloudSaveData) as Dictionary<string, object>;
			var localSaveData = GameModel.instance.UserProfile.data.dictionary;

			// When the merge reports failure, no forced save or merge callback happens; only the
			// error is tracked and logged.
			if (UserProfile.MergeData(localSaveData, cloudDataDict)) {
				if (VERBOSE_LOG) { Debug.Log("Successfully merged progress from icloud"); }
				GameModel.instance.ForceSave();
				CloudSaveUtil.OnMergeSuccess();

			} else {
				AnalyticsTracker.OnError("MergeError");
				Debug.LogError("Error merging cloud data. Aborting.");
			}

			if (VERBOSE_LOG) {
				Debug.Log("In sync with iCloud.");
			}
		}
	}

    private static bool UnityKVS_Init()
    {
        return false;
    }

    private static string UnityKVS_GetString(string keyName)
    {
        return null;
    }

    private static void UnityKVS_SetString(string keyName, string value)
    {
    }

    /// <summary>
    /// Both accessors use the key "default" unless given another.
    /// </summary>
    public static string GetString(string keyName = "default")
    {
        if (!_isInited)
        {
            return null;
        }

        var data = UnityKVS_GetString(keyName);
		if (VERBOSE_LOG) {
        	Debug.Log("Fetching Cloud Data\n" + data);
		}
        return data;
    }

    public static void SetString(string value, string keyName = "default")
    {
        if (!_isInited)
        {
            return;
        }

		if (VERBOSE_LOG) {
        	Debug.Log("Storing Cloud Data\n" + value);
		}
        UnityKVS_SetString(keyName, value);
    }

	static bool VERBOSE_LOG = false;
}
