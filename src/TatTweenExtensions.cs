/*
 * Sets or tweens VolumeMultiplier on each child controller of a TatInstance. TweenVolume starts a
 * Go float tween per child when duration is positive, passing killOnSceneLoad to it, and otherwise
 * sets the value at once.
 */
using UnityEngine;

public static class TatTweenExtensions
{
	public static void SetVolumeMultiplier(this TatInstance instance, float targetVolume)
	{
		for(int i = 0; i < instance.instanceChildren.Count; i++)
		{
			var controller = instance.instanceChildren[i];
			controller.VolumeMultiplier = targetVolume;
		}
	}

	public static void TweenVolume(this TatInstance instance, float targetVolume, float duration, GoEaseType easeType, bool killOnSceneLoad = true)
	{
		for(int i = 0; i < instance.instanceChildren.Count; i++)
		{
			var controller = instance.instanceChildren[i];
			if(duration > 0)
			{
				var tween = Go.to(controller, duration, Go.GetConfig.floatProp("VolumeMultiplier", targetVolume));
				tween.killOnSceneLoad = killOnSceneLoad;
			}
			else
			{
				controller.VolumeMultiplier = targetVolume;
			}
		}
	}
}
