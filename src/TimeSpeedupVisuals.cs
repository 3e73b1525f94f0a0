/*
 * Shows a spinning indicator while the game runs faster than normal speed, scaling it in and out
 * and hiding it during a win.
 */
using UnityEngine;

public class TimeSpeedupVisuals : MonoBehaviour 
{
	public AutoRotate autoRotater;
	bool showing = false;

	public Collider2D hitCollider;

	public float slowSpeed = 360;
	public float fastSpeed = 720;

	void Awake()
	{
		//hide by default!
		transform.localScale = Vector3.zero;
		showing = false;
	}	

	public void Show()
	{
		Go.killAllTweensWithTarget(transform);
		transform.TweenLocalScale (1, 0.5f, GoEaseType.BackOut);
		showing = true;
	}

	public void Hide()
	{
		Go.killAllTweensWithTarget(transform);
		transform.TweenLocalScale (0, 0.5f, GoEaseType.BackIn);
		showing = false;
	}

	public void Update()
	{
		if (GameController.instance != null && GameController.instance.winning)
		{
			if (showing)
			{
				Hide();
			}
			return;
		}


		//speed of rot - sync with timescale 
		float progress = Mathf.InverseLerp(1, 2, Time.timeScale);

		autoRotater.rotationSpeed = Mathf.Lerp(slowSpeed, fastSpeed, progress);

		// Show and Hide run only on a change of state, so their tweens are not restarted every
		// frame.
		if (progress > 0 && !showing)
		{
			Show();
		}
		else if (progress <= 0 && showing)
		{
			Hide();
		}
	}
}
