/*
 * Sets a polygon generator's fill rotation from a force area's force plus forceModifier, with x
 * mirrored, and sets its scroll speed from that vector's length. This runs on Awake, in edit mode
 * too, or whenever UpdateData is called.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaterCurrentHelper : MonoBehaviour
{
	public PolygonGenerator polyGenerator;
	public ForceArea forceArea;

	[Tooltip("use this to tweak the appearance of the direction the current is moving.")]
	public Vector2 forceModifier;
	public float scrollSpeedScaler = 1f;

	void Awake()
	{
		UpdateData();
	}

	public void UpdateData()
	{
		Vector2 force = forceArea.force;
		force += forceModifier;

		force.x *= -1;
		polyGenerator.fillRotation = Extensions.VectorToDeg(force);
		// For example, a force of (3, 4) gives a speed of 5 times scrollSpeedScaler.
		polyGenerator.scrollSpeed = force.magnitude * scrollSpeedScaler;
	}

	void Update()
	{
	}
}
