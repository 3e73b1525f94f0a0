using UnityEngine;

/// <summary>
/// Fails the running scene's test as soon as any critter is stuck.
/// </summary>
public class AssertCrittersNotGetStuck : MonoBehaviour {

	private void Check() {
		foreach(var critter in ObjectRegistry.allCritters) {
			if (critter.isStuck || critter.currentState == critter.stuckState) {
				AutoTestRunner.Fail("Critter got stuck (" + critter.name + ")");
				// Stops at the first stuck critter and turns the check off, so the scene reports a
				// single failure.
				enabled = false;
				return;
			}
		}
	}

	void Update() {
		Check();
	}

	void LateUpdate() {
		Check();
	}

	void FixedUpdate() {
		Check();
	}
}
