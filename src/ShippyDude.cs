/*
 * Moves a Spine character back and forth along its local x, within plus or minus xConstraint. A
 * countdown drives its idle behavior. When the countdown ends, a running walk is stopped;
 * otherwise the character randomly flips, plays walk in place briefly, or starts a timed walk.
 * MoveToSlot walks it to slotPosition at 1.5 times speed and holds the countdown at 5 meanwhile.
 * GetPumped plays walk at a random time scale for 20 seconds.
 */
using UnityEngine;
using Spine.Unity;

public class ShippyDude : MonoBehaviour {
	public SkeletonAnimation spineAnim;
	public bool useScaleCurve;
	public AnimationCurve scaleCurve;
	public float xConstraint = 0.8f;
	public float speed = 1;
	private float xPos;
	private Transform xform;
	float countdown = 2;
	public float slotPosition;

	public RandomSettings flipWait;
	public RandomSettings walkWait;
	public RandomSettings getPumpedSpeed;

	public bool walking = false;
	public bool movingToSlot = false;
	// Use this for initialization
	void OnEnable () {
		xform = transform;
		xPos = xform.localPosition.x;
	}

	// Update is called once per frame
	public void Update  () {

		countdown -= Time.deltaTime;

		if (movingToSlot)
			DoMoveToSlot();

		if (walking)
			Walk();

		if (useScaleCurve) {
			// The curve is sampled by distance from center as a fraction of xConstraint: 0 at the
			// center, 1 at either limit.
			var normalizedX = Mathf.Abs(xPos) / xConstraint;
			float scaler = scaleCurve.Evaluate(normalizedX);
			xform.localScale = new Vector3(1, scaler, 1);
		}

		if (countdown <= 0) {
			DoARandomThing();
		}
	}

	public void MoveToSlot () {
		movingToSlot = true;
		walking = false;
		SetAnim(true);
	}

	void DoMoveToSlot () {

		if (spineAnim.AnimationName != "walk")
			SetAnim(true);

		var dist = slotPosition - xPos;
		var slotIsRight = dist > 0;
		if (slotIsRight) {
			// Move Right
			spineAnim.skeleton.FlipX = false;
			if (speed < 0)
				speed *= -1;
		} else {
			// Move Left
			spineAnim.skeleton.FlipX = true;
			if (speed > 0)
				speed *= -1;
		}

		// Snaps once the remaining gap is under two frames' worth of travel. Each step moves 1.5
		// frames' worth, so the last step never overshoots the slot and bounces back and forth.
		if (Mathf.Abs(dist) < Mathf.Abs(speed * Time.deltaTime * 2)) {

			xPos = slotPosition;
			xform.SetLocalX(xPos);
			movingToSlot = false;
			SetAnim(false);
			countdown = 5;

		} else {
			countdown = 5;
			Walk(1.5f);
		}
	}
	
	void SetAnim (bool walking) {
		spineAnim.AnimationName = walking ? "walk" : "idle";
	}

	void DoARandomThing() {


		SetAnim(false);


		// A walk still running when the countdown ends is only stopped here. The countdown stays
		// at or below zero, so a random action is picked on the next frame.
		if (walking || movingToSlot) {
			walking = false;
			movingToSlot = false;
			return;
		} 

		if (UnityEngine.Random.value < 0.5f) {
			// Flip
			spineAnim.skeleton.FlipX = !spineAnim.skeleton.FlipX;
			countdown = flipWait.GetValue();
		} else {
			if (UnityEngine.Random.value < 0.2f) {
				SetAnim(true);
				countdown = flipWait.GetValue() * 0.3f;
			} else {
				SetAnim(true);
				spineAnim.skeleton.FlipX = speed < 0;
				walking = true;
				countdown = walkWait.GetValue();
			}
		}
	}

	void Walk (float speedScaler = 1) {
		xPos += speed * Time.deltaTime * speedScaler;
		// Reaching either limit clamps the position, reverses speed for the next walk and ends the
		// current walk.
		if (xPos > xConstraint) {
			xPos = xConstraint;
			speed *= -1;
			walking = false;
			SetAnim(false);
		} else if (xPos < -xConstraint) {
			xPos = -xConstraint;
			speed *= -1;
			walking = false;
			SetAnim(false);
		}
	
		xform.SetLocalX(xPos);
	}

	public void GetPumped() {
		SetAnim(true);
		spineAnim.timeScale = getPumpedSpeed.GetValue();
		walking = false;
		countdown = 20;
	}
}
