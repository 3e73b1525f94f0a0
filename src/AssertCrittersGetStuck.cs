using UnityEngine;

/// <summary>
/// Passes the running scene's test as soon as any critter is stuck.
/// </summary>
public class AssertCrittersGetStuck : MonoBehaviour {

	private void Check() {
		// Checked from Update, LateUpdate and FixedUpdate so a short stuck state is not missed;
		// the first stuck critter passes the scene once and turns the check off.
		foreach(var critter in ObjectRegistry.allCritters) {
			if (critter.isStuck || critter.currentState == critter.stuckState) {
				AutoTestRunner.Pass();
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
