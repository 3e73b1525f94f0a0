/*
 * Pans a camera through optional extra nodes and then to a target at a constant speed, timing each
 * leg from its flat distance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanStart : MonoBehaviour
{
	// Assign in Editor
	public Transform[] extraNodes;

	public GoEaseType easeType = GoEaseType.SineInOut;
	public float distancePerSecond = 20;

	void Awake()
	{
		GameController.instance.panStart = this;
	}

	public float GetDuration(Vector3 fromPos, Vector3 toPos)
	{
		// Only x and y count, so 40 units at the default 20 per second takes 2 seconds.
		return ((Vector2)(toPos - fromPos)).magnitude / distancePerSecond;
	}

	public IEnumerator PanTween(Vector3 targetPos, Camera cam)
	{
		for (int i = 0; i < extraNodes.Length; i++)
		{
			Transform node = extraNodes[i];

			// Durations are measured from the camera's current position.
			Vector3 targPos = node.position;
			float duration = GetDuration(cam.transform.position, targPos);

			cam.transform.TweenPosition(targPos, duration, easeType);
			// Waiting the full duration keeps the legs in sequence, since each next duration is
			// measured from where this leg leaves the camera.
			yield return new WaitForSeconds(duration);
		}

		float panDuration = GetDuration(cam.transform.position, targetPos);
		cam.transform.TweenPosition(targetPos, panDuration, easeType);

		yield return new WaitForSeconds(panDuration);
	}
}
