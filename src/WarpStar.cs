using UnityEngine;

/// <summary>
/// Scrolls a background star left and wraps it to the right edge at a new random height.
/// </summary>
public class WarpStar : MonoBehaviour {
	public float wrapLength;
	public float ySize;
	public RandomSettings speed;

	private Transform xform;

	float animSpeed;

	// Use this for initialization
	void Start () {
	
		xform = transform;
		// Each star keeps one speed for its lifetime, drawn once here.
		animSpeed = speed.GetValue();
	}
	
	// Update is called once per frame
	void Update () {
		var vec = xform.localPosition;
		vec.x -= animSpeed * Time.deltaTime;

		// On wrap, x jumps from -wrapLength to +wrapLength, so the star travels 2 * wrapLength per
		// pass.
		if (vec.x < -wrapLength) {
			vec.x = wrapLength;
			vec.y = Random.Range(-ySize, ySize);
		}

		xform.localPosition = vec;
	}
}
