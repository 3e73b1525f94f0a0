using UnityEngine;

public class DestroyAfterTime : MonoBehaviour {
	float startTime;
	public float time = 1;

	// Use this for initialization
	void Start () {
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		// The timer uses scaled Time.time, so a time scale of 0 pauses destruction.
		if (Time.time - startTime >= time)
			Destroy(gameObject);
	}
}
