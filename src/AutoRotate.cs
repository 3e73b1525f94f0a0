using UnityEngine;

/// <summary>
/// Spins its transform about Z at rotationSpeed degrees per second.
/// </summary>
public class AutoRotate : MonoBehaviour
{
	public float rotationSpeed = 90f;

	void Update()
	{
		transform.Rotate(Vector3.forward, rotationSpeed * Time.deltaTime);
	}
}
