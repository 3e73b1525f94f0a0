/*
 * Watches for a hidden reset gesture and, when it completes, wipes saved data and reloads the
 * Title scene; the O key also toggles the static useFollowHand flag.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class DemoUtil : MonoBehaviour {
	public static bool useFollowHand = false;

	bool isTouchingNone = false;
	bool isTouchingAll = false;
	/// <summary>
	/// Sliding windows of the last three event times; the -100 seeds keep RunCheck from passing
	/// before three real events are recorded.
	/// </summary>
	List<float> touchAllTimes = new List<float>() {-100, -100, -100};
	List<float> touchNoneTimes = new List<float>() {-100, -100, -100};

	KeyCode debugKeyOne = KeyCode.BackQuote;
	KeyCode debugKeyTwo = KeyCode.Alpha1;

	// Use this for initialization
	void Start () {
		// Disabled at start, so Update and the gesture check run only after something enables the
		// component again.
		this.enabled = false;
	}
	
	public bool StepOneEngaged {
		get {
			return Input.GetKeyDown(debugKeyOne) || Input.touchCount == 4;
		}
	}

	public bool StepTwoEngaged {
		get {
			// True whenever no finger is down, so the isTouchingNone edge flag is what limits
			// recording to once per release.
			return Input.touchCount == 0 || Input.GetKeyDown(debugKeyTwo);
		}
	}

	// Update is called once per frame
	void Update () {
		if (StepOneEngaged) {
			if (!isTouchingAll) {
				isTouchingAll = true;
				touchAllTimes.Add(Time.time);
				touchAllTimes.RemoveAt(0);
				RunCheck();
			}
		} else {
			isTouchingAll = false;
		}

		if (StepTwoEngaged) {
			if (!isTouchingNone) {
				isTouchingNone = true;
				touchNoneTimes.Add(Time.time);
				touchNoneTimes.RemoveAt(0);
				RunCheck();
			}
		} else {
			isTouchingNone = false;
		}

		if (Input.GetKeyDown(KeyCode.O)) {
			useFollowHand = !useFollowHand;
		}
	}

	/// <summary>
	/// Passes only if all six recorded times lie within 2 seconds of now; presses at 10.0, 10.5,
	/// 11.0 and releases at 10.2, 10.7, 11.2 pass a check at 11.2.
	/// </summary>
	private void RunCheck() {
		float testTime = Time.time;
		foreach(float time in touchAllTimes) {
			if (testTime - time > 2)
				return;
		}
		foreach(float time in touchNoneTimes) {
			if (testTime - time > 2)
				return;
		}
		GameModel.instance.ResetData();
		SceneManager.LoadScene("Title");
	}
}
