/*
 * Counts down each frame; when the timer runs out it plays a one-shot blink on Spine track 1 at a
 * random speed, then draws a new random interval.
 */
using UnityEngine;

using Spine.Unity;

public class CritterBlink : MonoBehaviour {
	public SkeletonAnimation spineAnim;
	public RandomSettings blinkRandomInterval;
	public RandomSettings blinkRandomSpeed;
	/// <summary>
	/// Starts at zero, so the first Update blinks right away.
	/// </summary>
	float timeTilBlink = 0;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		timeTilBlink -= Time.deltaTime;
		if (timeTilBlink <= 0) {
			BlinkNow(blinkRandomSpeed.GetValue());
		}
	} 

	public void BlinkNow (float timeScaler) {
		if (spineAnim.state != null) {
			spineAnim.state.SetAnimation(1, "blink", false, timeScaler);
		} else {
			Debug.LogWarning("Critter wanted to blink, but spine anim state is null!");
		}
		timeTilBlink = blinkRandomInterval.GetValue();
	}
}
