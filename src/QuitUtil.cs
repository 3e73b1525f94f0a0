/*
 * Sends the current Android activity to the background via moveTaskToBack, through the Unity
 * player class, rather than ending the process.
 */
using UnityEngine;

public static class QuitUtil
{
	public static void TryQuit()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call<bool>("moveTaskToBack", true);
		}
	}
}
