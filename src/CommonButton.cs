using UnityEngine;

/// <summary>
/// Press feedback for a tk2d UI button: it shrinks while pressed and springs back to BaseScale on
/// release.
/// </summary>
public class CommonButton : MonoBehaviour
{
	public float pressScale = 0.9f;
	public SuperSimpleTweenSettings releaseTween = new SuperSimpleTweenSettings(0.3f, GoEaseType.BackOut);

	public Vector3 BaseScale { get; set; }

	void Awake()
	{
		BaseScale = transform.localScale;
	}

	void OnPress()
	{
		Go.killAllTweensWithTarget(transform);
		transform.localScale = BaseScale * pressScale;
		this.SFXTrigger(AudioLibrary.instance.genericButtonPress);
	}

	void OnRelease()
	{
		transform.TweenLocalScaleVec(BaseScale, releaseTween.duration, releaseTween.easeType);
		this.SFXTrigger(AudioLibrary.instance.genericButtonRelease);
	}
}
