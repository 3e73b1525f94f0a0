using UnityEngine;
using System.Collections;

/// <summary>
/// A hand drawn over the UI camera that acts out a gesture: it presses at the first point, drags
/// through the others, lifts, and repeats until aborted. Points are level positions, mapped from
/// the game camera to the UI camera.
/// </summary>
public class TutorialHand : MonoBehaviour
{
	[System.Serializable]
	public class TutorialSettings
	{
		[Tooltip("Level positions the finger travels through. With none, it taps where it is.")]
		public Transform[] points;
		public float moveDuration = 1f;
		public GoEaseType easeType = GoEaseType.SineInOut;
		public float pressDuration = 0.3f;
		public float loopDelay = 1f;
	}

	[Tooltip("The hand's sprites; faded in while a tutorial plays.")]
	public GameObject hand;
	public tk2dSprite rightClickSprite;
	public float fadeDuration = 0.3f;
	public float pressedScale = 0.85f;

	[System.NonSerialized]
	public bool tutorialActive;
	[System.NonSerialized]
	public bool fingerPressed;
	[System.NonSerialized]
	public WalkyDude critter;

	public void PlayAnim(TutorialSettings settings)
	{
		Abort();
		tutorialActive = true;
		// A tap on a critter starts over the critter; the caller may move the hand from there.
		if (settings.points.Length == 0 && critter != null)
			transform.position = ToHandSpace(critter.xform.position);
		hand.FadeInSprites(fadeDuration);
		StartCoroutine(Animate(settings));
	}

	public void Abort()
	{
		StopAllCoroutines();
		Go.killAllTweensWithTarget(transform);
		if (tutorialActive)
			hand.FadeOutSprites(fadeDuration);
		tutorialActive = false;
		SetPressed(false);
	}

	IEnumerator Animate(TutorialSettings settings)
	{
		while (true)
		{
			if (settings.points.Length > 0)
				transform.position = ToHandSpace(settings.points[0].position);
			SetPressed(true);
			yield return new WaitForSeconds(settings.pressDuration);

			for (int i = 1; i < settings.points.Length; i++)
			{
				transform.TweenPosition(ToHandSpace(settings.points[i].position), settings.moveDuration, settings.easeType);
				yield return new WaitForSeconds(settings.moveDuration);
			}

			SetPressed(false);
			yield return new WaitForSeconds(settings.loopDelay);
		}
	}

	void SetPressed(bool val)
	{
		fingerPressed = val;
		hand.transform.localScale = Vector3.one * (val ? pressedScale : 1f);
	}

	Vector3 ToHandSpace(Vector3 levelPos)
	{
		Vector3 pos = GameController.instance.gameCamera.WorldToScreenPoint(levelPos);
		pos = GameController.instance.uiCamera.ScreenToWorldPoint(pos);
		pos.z = transform.position.z;
		return pos;
	}
}
