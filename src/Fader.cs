/*
 * Fades its sprite with Go tweens built from fadeSettings: FadeOut starts it at alpha 0 and raises
 * it to 1, while FadeIn starts it at 1, lowers it to 0 and then deactivates the object. Each call
 * kills the sprite's tweens first, so a new fade replaces one in progress.
 */
using UnityEngine;

public class Fader : MonoBehaviour
{
	public void FadeOut(float len, bool timescaled = true)
	{
		Go.killAllTweensWithTarget(this.sprite);
		this.sprite.Alpha = 0f;
		base.gameObject.SetActive(true);
		GoTweenConfig goTweenConfig = this.fadeSettings.Config.floatProp("Alpha", 1f, false);
		if (!timescaled)
		{
			goTweenConfig.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
		}
		Go.to(this.sprite, len, goTweenConfig);
	}

	public void FadeIn(float len, bool timescaled = true)
	{
		Go.killAllTweensWithTarget(this.sprite);
		this.sprite.Alpha = 1f;
		base.gameObject.SetActive(true);
		GoTweenConfig goTweenConfig = this.fadeSettings.Config.floatProp("Alpha", 0f, false).onComplete(delegate(AbstractGoTween x)
		{
			base.gameObject.SetActive(false);
		});
		if (!timescaled)
		{
			goTweenConfig.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
		}
		Go.to(this.sprite, len, goTweenConfig);
	}

	public tk2dSprite sprite;

	public SuperSimpleTweenSettings fadeSettings;
}
