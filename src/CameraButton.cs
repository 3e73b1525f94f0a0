using UnityEngine;

/// <summary>
/// Shown when the player took the camera away from the critters; tapping it hands the camera
/// back to the critter tracker.
/// </summary>
public class CameraButton : MonoBehaviour
{
	public SuperSimpleTweenSettings showTween = new SuperSimpleTweenSettings(0.25f, GoEaseType.BackOut);
	public SuperSimpleTweenSettings hideTween = new SuperSimpleTweenSettings(0.25f, GoEaseType.SineIn);

	public void Show()
	{
		gameObject.SetActive(true);
		Go.killAllTweensWithTarget(transform);
		transform.TweenLocalScale(1f, showTween.duration, showTween.easeType);
	}

	public void Hide()
	{
		Go.killAllTweensWithTarget(transform);
		transform.TweenLocalScale(0f, hideTween.duration, hideTween.easeType);
	}

	void OnClick()
	{
		GameController.instance.disableCritterTracker = false;
		GameController.instance.critterTracker.ResetLockout();
		Hide();
	}
}
