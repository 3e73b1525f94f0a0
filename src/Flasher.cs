/*
 * Blinks a Spine skeleton or tk2d sprite between a flash color and normalColor. SetData starts the
 * cycle at once; Update then holds the flash for flashHold seconds and the normal color for
 * interval seconds, repeating.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class Flasher : MonoBehaviour {

	public Color color;
	public float interval = 0.2f;
	public float flashHold = 0.1f;

	public Color normalColor = Color.white;

	public SkeletonAnimation target;
	public tk2dBaseSprite targetSprite;

	private float timeTilFlash = 0;
	private float flashLifetime = 0;

	/// <summary>
	/// Sets only the skeleton target; a sprite assigned earlier stays and is tinted as well.
	/// </summary>
	public void SetData(Color c, SkeletonAnimation target, float interval, float flashHold) {
		this.target = target;
		color = c;
		this.interval = interval;
		this.flashHold = flashHold;
		timeTilFlash = 0;
		Flash();
	}

	public void SetData(Color c, tk2dBaseSprite target, float interval, float flashHold) {
		targetSprite = target;
		color = c;
		this.interval = interval;
		this.flashHold = flashHold;
		timeTilFlash = 0;
		Flash();
	}

	// Update is called once per frame
	void Update () {
		// Waiting phase, counting down the normal-color gap; with interval 0.2 and flashHold 0.1
		// one full cycle lasts about 0.3 seconds.
		if (timeTilFlash > 0) {
			timeTilFlash -= Time.deltaTime;
			if (timeTilFlash <= 0) {
				timeTilFlash = 0;
				Flash();
			}
		} else if (flashLifetime > 0) {
			flashLifetime -= Time.deltaTime;
			if (flashLifetime < 0) {
				flashLifetime = 0;
				ResetFlash();
			}
		}
	}

	private void Flash() {
		if (target != null)
			target.Skeleton.SetColor(color);
		if (targetSprite != null)
			targetSprite.color = color;
		flashLifetime = flashHold;
	}

	private void ResetFlash() {
		if (target != null)
			target.Skeleton.SetColor(normalColor);
		if (targetSprite != null)
			targetSprite.color = normalColor;
		timeTilFlash = interval;
	}
}
