/*
 * Drives an undo button with press, release, show, hide and highlight tweens; on desktop it
 * deactivates itself in Awake and ignores Show, TutorialIntro and OnTapAnywhere. Show kills all
 * four tweens for state changes and then runs either the show or the hide tween. Highlight starts
 * an open-ended colour pulse with camera shake and a rumble sound whose strength comes from
 * SetHighlightMagnitude, and it lasts until StopHighlight.
 */
using UnityEngine;
using System.Collections;

public class UndoButton : MonoBehaviour 
{
	public SplitManager splitManager;
	public tk2dBaseSprite sprite;
	Collider2D _collider;

	public TweenData pressTween;
	public TweenData releaseTween;
	public TweenData showTween;
	public TweenData hideTween;
	public TweenData highlightTween;

	public SuperSimpleTweenSettings tutorialIntroTween;

	bool isDesktop;

	[System.NonSerialized] public bool isShowing;

	void Awake()
	{
		_collider = GetComponent<Collider2D>();
		// Running the hide tween at once makes the button start out hidden.
		hideTween.RunInstantly ();
		isShowing = false;

        if (PlatformDetector.IsDesktop())
		{
            isDesktop = true;
			gameObject.SetActive (false);
		}
	}

	bool disabled;

	public bool Disabled
	{
		get
		{
			return disabled;
		}
		set
		{
			disabled = value;
		}
	}

	public void Show(bool val)
	{
		if (isDesktop)
		{
			return;
		}

		if (disabled)
		{
			return;
		}
		
		isShowing = val;
		pressTween.Kill ();
		releaseTween.Kill ();
		showTween.Kill ();
		hideTween.Kill ();
		

		if (val)
		{
			showTween.Run ();
		}
		else
		{
			hideTween.Run ();
		}
	}

	public void TutorialIntro()
	{
		if (isDesktop)
		{
			return;
		}

		// Turns the object on, resets it to hidden and then plays the show tween.
		gameObject.SetActive (true);
		hideTween.RunInstantly ();
		Show (true);		
	}

	public void OnTapAnywhere()
	{
		if (isDesktop)
		{
			return;
		}

		if (disabled)
		{
			return;
		}
		StartCoroutine (TapAnywhereSequence ());
	}

	/// <summary>
	/// Runs the press tween for half its duration in unscaled time and then switches to release, so
	/// tap feedback still plays while time is paused.
	/// </summary>
	IEnumerator TapAnywhereSequence()
	{
		pressTween.Run ();
		float currTime = Time.unscaledTime;

		while(Time.unscaledTime - currTime < pressTween.duration * 0.5f)
		{
			yield return null;
		}
		pressTween.Kill ();
		releaseTween.Run ();
	}

	public float highlightTime = 0;
	public SineWaveSettings highlightSineWave;
	private float highlightStartTime;

	public Color highlightColor = Color.red;

	public void Highlight()
	{
		//just keep highlighting until it's no longer needed!
		highlightTime = 999999f;
		highlightStartTime = Time.time;
		releaseTween.Kill();
		pressTween.Kill();
		highlightTween.Run();

		Go.killAllTweensWithTarget(sprite);
		sprite.TweenColor(highlightColor, highlightTween.duration, highlightTween.easeType);

		// UpdateHighlight feeds this sound each frame, and StopHighlight fades it out.
		rumbleSound = AudioLibrary.sfx(AudioLibrary.instance.splitRumbleStart, 0);
		highlightVal = 0;
	}

	TatInstance rumbleSound;
	public AnimationCurve rumbleCurve;

	public void StopHighlight()
	{
		highlightTime = 0f;
		pressTween.Kill();
		releaseTween.Run();
		Go.killAllTweensWithTarget(sprite);
		sprite.TweenColor(Color.white, 0.5f);

		if (rumbleSound != null)
		{
			rumbleSound.Stop(Globals.instance.rtpcFadeoutDefault);
			rumbleSound = null;
		}
	}

	public float highlightVal = 0f;
	public float highlightDuration = 0.5f;
	public float rumbleEaseTime = 0.5f;

	public void SetHighlightMagnitude(float val)
	{
		// Example: a magnitude of 2 times the default 0.2 gives 0.4, which UpdateHighlight clamps
		// to 0 to 1 and passes through rumbleCurve.
		highlightVal = val * highlightValScaler;
	}

	public float highlightValScaler = 0.2f;

	public void UpdateHighlight ()
	{
		if (highlightTime > 0)
		{
			if (highlightTime > 0)
			{
				// The sine value blends the colour from white toward highlightColor.
				float val = highlightSineWave.GetValue(Time.time - highlightStartTime);
				sprite.color = Color.Lerp(Color.white, highlightColor, val);

				float rumbleVal = Mathf.Clamp01(highlightVal);
				rumbleVal = rumbleCurve.Evaluate(rumbleVal);
				GameController.instance.cameraController.shaker.Shake(rumbleVal, 0.2f);
				rumbleSound.InputParameter01 = rumbleVal;
			}
		}
	}

	void Update()
	{
		UpdateHighlight();
	}

	public void OnPressUndoButton()
	{
		// Press and release do nothing while there are no splits or while the button is hidden.
		if (splitManager.NumSplits == 0)
		{
			return;
		}
		if (!isShowing)
		{
			return;
		}

		GameController.instance.inputSystem.preventClick = true;

		releaseTween.Kill ();
		pressTween.Run ();

		AudioLibraryExtensions.SFXTrigger (this, AudioLibrary.instance.undoButtonPress);
	}

	public void OnReleaseUndoButton()
	{
		if (splitManager.NumSplits == 0)
		{
			return;
		}
		if (!isShowing)
		{
			return;
		}

		pressTween.Kill ();
		releaseTween.Run ();

		AudioLibraryExtensions.SFXTrigger (this, AudioLibrary.instance.undoButtonRelease);
	}

	private void OnClickUndoButton()
	{
		splitManager.input.TryUnsplit(true, 1);
	}
}
