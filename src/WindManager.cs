/*
 * Pushes wind onto every registered rope and wobbler each frame. It also adds a one-off push along
 * the split normal whenever the terrain is split.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindManager : MonoBehaviour {

	public SineWaveSettings sineWaveOne;
	public SineWaveSettings sineWaveTwo;
	public SineWaveSettings sineWaveThree;

	public SineWaveSettings windForceWave;
	public SineWaveSettings directionYWave;

	public float rawValue;
	public float value;
	public SmoothDampSettings valueSmoothing;


	 public float windForce = 2;
     public Vector2 direction = new Vector2(1,0);
     public float xScaler = 1;

     public RandomSettings randScaler;


     public SineWaveSettings screenXWave;

	// Use this for initialization
	void Start () {
		GameController.instance.splitManager.OnPerformSplit += HandleAction;
	}

    void HandleAction (SplitData obj) {
		Vector2 normal = obj.UnflippedNormal;

		// The split push is 50 times the normal for ropes and 5 times for wobblers.
		float ropeScaler = 50;
		float wobblerScaler = 5;

		var ropes = ObjectRegistry.ropes;
		for (int i = 0; i < ropes.Count; i++) {
			var rope = ropes[i];
			rope.ApplyWind(normal * ropeScaler);
		}

		var wobblers = ObjectRegistry.wobblers;
		for (int i = 0; i < wobblers.Count; i++) {
			var wobbler = wobblers[i];
			wobbler.ApplyWind(normal * wobblerScaler);
		}
	}
	
	// Update is called once per frame
	void Update () {
		rawValue = sineWaveOne.GetValue () + sineWaveTwo.GetValue() + sineWaveThree.GetValue();
		// rawValue sums three waves, and value eases toward it using the smoothing settings,
		// carrying over from the previous frame.
		value = valueSmoothing.GetValue(value, rawValue);

		var timeOffset = Time.time;

		var force = windForce * windForceWave.GetValue();
		// Only y of direction is replaced each frame; x keeps its inspector value before the
		// vector is normalised.
		direction.y = directionYWave.GetValue();
		var wind = direction.normalized * value * force * randScaler.GetValue();

		List<Rope> ropes = ObjectRegistry.ropes;
		for (int i = 0; i < ropes.Count; i++) {
			Rope rope = ropes[i];
			// Sampling sineWaveOne at each object's x position plus time staggers the wind between
			// objects at different positions.
			var wave = sineWaveOne.GetValue(rope.xform.position.x * xScaler + timeOffset);
			rope.ApplyWind(wind*wave);
		}

		List<Wobbler> wobblers = ObjectRegistry.wobblers;
		for (int i = 0; i < wobblers.Count; i++) {
			Wobbler wobbler = wobblers[i];
			var wave = sineWaveOne.GetValue(wobbler.xform.position.x * xScaler + timeOffset);
			wobbler.ApplyWind(wind*wave);
		}
	}
}
