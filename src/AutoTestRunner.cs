/*
 * Runs a list of test scenes in order, loading each by name and advancing when a scene reports a
 * result through the static Pass or Fail. One runner instance is kept across scene loads and
 * reached through a static field, so test components in loaded scenes need no reference to it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class AutoTestRunner : MonoBehaviour {
	private static AutoTestRunner instance;

	public List<string> scenes;
	[InspectorReadOnly]
	public List<string> failedTests;
	public bool enableLogging;

	public int testsPassed;
	public int testsFailed;
	public int numLoops;
	public bool loopTests = true;
	public float speedupPerLoop = .5f;
	public float defaultSpeed = 1;
	public float maxSpeed = 3f;
	public float speedMultiplier = 1f;

	/// <summary>
	/// Speed for the current loop, capped at maxSpeed: the first pass uses defaultSpeed and every
	/// later loop adds speedupPerLoop once, so with the defaults loop one gives 1 and any later
	/// loop gives 1.5. Without a runner the value is 1.
	/// </summary>
	public static float TimeScaler => instance!= null ? Mathf.Min(instance.maxSpeed, (instance.numLoops>0?instance.defaultSpeed+instance.speedupPerLoop:instance.defaultSpeed) * instance.speedMultiplier) : 1;

	int currentTest = -1;

	private void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
		StartTests();
	}

	public void StartTests() {
		currentTest = -1;
		NextTest();
	}

	public void NextTest() {
		currentTest++;
		if (currentTest >= scenes.Count) {
			if (enableLogging) {
				UnityEngine.Debug.Log("ALL TESTS COMPLETE");
			}
			if (loopTests) {
				numLoops++;
				currentTest = 0;
			} else {
				return;
			}
		}
		if (enableLogging) {
			Debug.Log("Testing " + scenes[currentTest]);
		}
		SceneManager.LoadScene(scenes[currentTest]);
	}

	public void FailTest(string reason) {
		UnityEngine.Debug.LogError("Test Failed: " + scenes[currentTest] + ". Reason: " + reason);
		failedTests.Add(scenes[currentTest]);
		testsFailed++;
		NextTest();
	}

	public void PassTest() {
		instance.testsPassed++;
		instance.NextTest();
	}

	public static void Fail(string reason="") {
		if (instance == null) {
			Debug.LogError("Test Failed: " + reason);
			return;
		}
		instance.FailTest(reason);
	}

	public static void Pass() {
		if (instance == null || instance.enableLogging) {
			Debug.Log("Test Passed.");
		}
		if (instance == null) {
			return;
		}
		instance.PassTest();
	}
}
