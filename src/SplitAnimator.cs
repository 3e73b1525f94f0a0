/*
 * Plays the split and unsplit animations through the shift tween of ShiftInputManager.
 * AnimateUnsplit sets isBusy, may stop time and tweens both sides back to zero. When that tween
 * ends, it clears isBusy, restores the time scale and raises OnCompleteAnim, while IsBusy gates
 * the unsplits queued by the input manager.
 */
using UnityEngine;
using System;

public class SplitAnimator : MonoBehaviour
{
	private bool isBusy;

	public SplitManager splitManager;

	public RandomSettings splitJitter;
	public SuperSimpleTweenSettings splitJitterTween;

	public float unsplitDuration = 0.5f;
	public GoEaseType unsplitEase = GoEaseType.ExpoInOut;

	public GoEaseType unsplitEaseOverride;
	public bool overrideUnsplitEase;

	/// <summary>
	/// The default time-scale-independent update keeps the unsplit tween moving while the time
	/// scale is zero.
	/// </summary>
	public GoUpdateType easeUpdateType = GoUpdateType.TimeScaleIndependentUpdate;

	public float splitJitterTangentOffset = 0.2f;
	public float splitShakeMagnitude = 0.5f;
	public float splitShakeDuration = 0.2f;

	/// <summary>
	/// Minimum unsplit duration, a scaler is calculated from (0, 1) that is the ratio of (move dist)/(max split dist).
	/// </summary>
	public float minimumDistanceScaler = 0.1f;

	/// <summary>
	/// Unsplit duration won't be less than this.
	/// </summary>
	public float minimumUnsplitDuration = 0.2f;

	public void AnimateSplit(SplitData data)
	{
		GameController.instance.cameraController.shaker.Shake(splitShakeMagnitude, splitShakeDuration);
		PerformSplitJitter(data);
	}

	/// <summary>
	/// Shifts the new split by a random magnitude, or by forceValue when that is nonzero, in a
	/// random direction; a zero magnitude skips the tween.
	/// </summary>
	public void PerformSplitJitter(SplitData data, float forceValue = 0f)
	{
		float shiftVal = (forceValue != 0f ? forceValue : splitJitter.GetValue()) * (UnityEngine.Random.value < 0.5f ? 1f : -1f);

		if (Mathf.Abs(shiftVal) > 0f)
			splitManager.input.ShiftTween(data, true, splitJitterTween.duration, splitJitterTween.easeType, shiftVal, splitJitterTangentOffset, true);
	}

	private GoTween currentShiftTween = null;

	[Tooltip("Time will be stopped on unsplit if the split is shifted at least this far.")]
	public float shiftDistTimeStopMinimum = 0.05f;

	/// <summary>
	/// Shifts the split back to zero.
	/// </summary>
	/// <param name="timeScaler">Time scaler.</param>
	/// <param name="stopTime">If set to <c>true</c> stop time.</param>
	public void AnimateUnsplit(SplitData data, float timeScaler = 1.0f, bool stopTime = true)
	{
		// Time stops only when asked and when the split is shifted more than
		// shiftDistTimeStopMinimum.
		bool stopTheTime = data.ShiftDistance > shiftDistTimeStopMinimum && stopTime;

		BeginAnimation(stopTheTime);

		float timeScaleFactor = 1.0f;

		// Duration scales with shift distance: unsplitDuration 0.5, timeScaler 1 and a shift of a
		// quarter of maxSplitDist give 0.125, which is raised to the minimumUnsplitDuration of
		// 0.2. Equal offsets use a fixed 0.1 factor.
		if (data.leftOffset == data.rightOffset)
		{
			timeScaleFactor = 0.1f;
		}
		else
		{
			timeScaleFactor = Mathf.Clamp01(data.ShiftDistance / splitManager.maxSplitDist);
			timeScaleFactor = Mathf.Max(minimumDistanceScaler, timeScaleFactor);
		}

		float dur = unsplitDuration * timeScaler * timeScaleFactor;
		dur = Mathf.Max(dur, minimumUnsplitDuration);

		data.lineVisuals.AnimateDestroy(dur);

		if (dur > 0)
		{
			var goEase = unsplitEase;
			
			if (overrideUnsplitEase)
			{
				goEase = unsplitEaseOverride;
				// The override ease also doubles the duration.
				dur *= 2.0f;
			}

			currentShiftTween = splitManager.input.ShiftTween(data, true, dur, goEase, 0, 0, true, easeUpdateType);
			currentShiftTween.setOnCompleteHandler(x => FinishAnimateUnfold(data));
		}
		else
		{
			FinishAnimateUnfold(data);
		}
	}

	private void FinishAnimateUnfold(SplitData foldData)
	{
		EndAnimation(foldData);
		currentShiftTween = null;
	}
	
	public void SpeedupTweens(float scaler = 2.0f)
	{
		if (currentShiftTween != null)
			currentShiftTween.timeScale = scaler;
	}

	private void BeginAnimation( bool stopTime = true)
	{
		isBusy = true;

		if (Globals.instance.stopTimeOnUnsplit && stopTime)
			SlowdownUtil.TweenTimeScale(0.0f, 0.0f, GoEaseType.ExpoOut);
		
		splitManager.input.CancelTweens();

		if (OnBeginAnim != null)
			OnBeginAnim();
	}

	/// <summary>
	/// The time scale is restored only when the game is not paused.
	/// </summary>
	private void EndAnimation(SplitData foldData)
	{
		isBusy = false;

		if (Globals.instance.stopTimeOnUnsplit && !GameController.instance.isPaused)
			SlowdownUtil.TweenTimeScale(1.0f, 0.0f, GoEaseType.ExpoOut);

		if (OnCompleteAnim != null)
			OnCompleteAnim(foldData);
	}

	public event Action OnBeginAnim;
	public event Action<SplitData> OnCompleteAnim;
	public bool IsBusy { get { return isBusy; } }
}
