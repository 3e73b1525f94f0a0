using UnityEngine;

/// <summary>
/// Sways its object about z on a damped spring; wind leans it and a tap kicks it. Listed in
/// ObjectRegistry.wobblers while enabled, so wind and taps can reach it.
/// </summary>
public class Wobbler : MonoBehaviour
{
	[HideInInspector]
	public Transform xform;

	public SplittableMesh splittableMesh;

	[Tooltip("Pull back to rest, in degrees per second squared per degree of lean.")]
	public float stiffness = 60f;
	public float damping = 4f;
	[Tooltip("Degrees per second squared of lean per unit of sideways wind.")]
	public float windScaler = 30f;
	[Tooltip("Degrees per second given by a tap, in a random direction.")]
	public float tapKick = 120f;
	public float maxAngle = 20f;

	float restAngle;
	float angle;
	float velocity;
	Vector2 wind;

	void Awake()
	{
		xform = transform;
		restAngle = xform.localEulerAngles.z;
	}

	protected virtual void OnEnable()
	{
		ObjectRegistry.wobblers.Add(this);
	}

	protected virtual void OnDisable()
	{
		ObjectRegistry.wobblers.Remove(this);
		Settle();
	}

	/// <summary>
	/// Holds for the next frame only, so wind must be applied again every frame.
	/// </summary>
	public void ApplyWind(Vector2 windForce)
	{
		wind = windForce;
	}

	public void GetTapped()
	{
		if (enabled)
			velocity += tapKick * MathUtil.RandomSign();
	}

	protected void Settle()
	{
		angle = velocity = 0f;
		transform.localRotation = Quaternion.Euler(0f, 0f, restAngle);
	}

	void Update()
	{
		float dt = Time.deltaTime;
		// Wind toward +x leans the top that way, which is a clockwise (negative) turn.
		velocity += (-stiffness * angle - damping * velocity - wind.x * windScaler) * dt;
		wind = Vector2.zero;
		angle = Mathf.Clamp(angle + velocity * dt, -maxAngle, maxAngle);
		xform.localRotation = Quaternion.Euler(0f, 0f, restAngle + angle);
	}
}
