/*
 * Holds per-scene test settings. It speeds up time, passes the scene when the level is won or a
 * pass timer runs out, and fails it when a fail timer runs out, reporting each result to the test
 * runner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class TestConfig : MonoBehaviour {
	public bool skipGameIntro;
	public bool disableDeathSequence = true;

	public float timeSpeedup = 1f;
	public float passAfterSeconds = 0f;
	public float failAfterSeconds = 0f;

	public bool passIfCrittersReachShip = true;

	/** Time in seconds to wait before passing the unit test after the player has won. */
	public float winWaitTime = 1f;

	private float testStartTime;

	private void Awake() {
		if (skipGameIntro) {
			GameController.levelConfig = new GameController.LevelConfig() {
				isRetry = true,
			};
		}
		// Multiplies by the runner's loop speed, so timeSpeedup 2 with a later-loop TimeScaler of
		// 1.5 gives a time scale of 3.
		Time.timeScale = timeSpeedup * AutoTestRunner.TimeScaler;
	}


	IEnumerator Start() {
		testStartTime = Time.time;

		GameController.instance.disableDeathSequence = true;

		while(true) {
			if (passIfCrittersReachShip && GameController.instance.winning) {
				yield return new WaitForSeconds(winWaitTime);
				AutoTestRunner.Pass();
				yield break;
			}

			yield return null;
		}
	}

	private void Update() {
		// A value of zero or less turns a timer off; both timers count from Start.
		if( passAfterSeconds > 0 && (Time.time - testStartTime) > passAfterSeconds) {
			AutoTestRunner.Pass();
		}
		
		if( failAfterSeconds > 0 && (Time.time - testStartTime) > failAfterSeconds) {
			AutoTestRunner.Fail();
		}
	}
}
