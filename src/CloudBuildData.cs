/*
 * Reads the cloud build manifest from Resources once at Init and exposes its build number, Unity
 * version and Xcode version through a formatted debug string.
 */
using UnityEngine;
using System;
using MiniJSON;

public class CloudBuildData {

	public static bool available = false;
	public static string buildVersion = "";
	public static string unityVersion = "";
	public static string xcodeVersion = "";

	public static string DebugString {
		get {
			if (!available)
				return "???";
			return string.Format("Version={0}  Build={1}  Unity={2}  XCode={3})", "1.1.4.2", buildVersion, unityVersion, xcodeVersion);
		}
	}

	public static void Init() {
		TextAsset manifestText = (TextAsset) Resources.Load("UnityCloudBuildManifest.json");
		if (manifestText != null) {
			// If FromJSON throws, available stays false and DebugString returns "???"; keys
			// missing from the manifest read as "N/A".
			try {
				JsonObject manifestJson = JsonObject.FromJSON(manifestText.text);
				available = true;
				buildVersion = manifestJson.GetString("buildNumber", "N/A");
				unityVersion = manifestJson.GetString("unityVersion", "N/A");
				xcodeVersion = manifestJson.GetString("xcodeVersion", "N/A");
			} catch (Exception) {}
		}
	}
}
