using UnityEngine;

/// <summary>
/// Circular wipe: a window of the given radius (the transform's scale) shows the scene and the
/// rest stays covered. FadeIn opens it to openRadius, FadeOut closes it to 0.
/// </summary>
public class CircleFader : MonoBehaviour
{
	public float openRadius = 20f;
	public SuperSimpleTweenSettings fadeTween = new SuperSimpleTweenSettings(1f, GoEaseType.SineInOut);

	public float Radius
	{
		get { return transform.localScale.x; }
		set { transform.localScale = new Vector3(value, value, 1f); }
	}

	public void FadeIn(bool timeScaleIndependent)
	{
		TweenRadius(openRadius, timeScaleIndependent);
	}

	public void FadeOut(bool timeScaleIndependent)
	{
		TweenRadius(0f, timeScaleIndependent);
	}

	void TweenRadius(float radius, bool timeScaleIndependent)
	{
		Go.killAllTweensWithTarget(this);
		Go.to(this, fadeTween.duration, new GoTweenConfig().floatProp("Radius", radius).setEaseType(fadeTween.easeType)
			.setUpdateType(timeScaleIndependent ? GoUpdateType.TimeScaleIndependentUpdate : GoUpdateType.Update));
	}
}
