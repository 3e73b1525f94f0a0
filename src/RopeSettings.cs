/*
 * Tuning asset that ropes read for spring, damping, mass, gravity, drag and wind. The random
 * fields are the upper bounds of the extra amounts Rope adds per rope or per segment.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RopeSettings", menuName = "SplitterCritters/RopeSettings", order = 2)]
public class RopeSettings : ScriptableObject
{
	public float springConstant = 10000f;

	public float springLength = 0.1f;

	public float frictionConstant = 0.2f;

	public float segmentMass = 0.05f;

	public Vector2 gravity = new Vector2(0f, -9.81f);

	/// <summary>
	/// Used instead of gravity when the rope's isCutSegment is set.
	/// </summary>
	public Vector2 cutGravity = new Vector2(0f, -9.81f);

	public float airFriction = 0.02f;

	public int warmupIterations = 50;

	public float maxForce = 10f;

	/// <summary>
	/// Zero or less disables the stretch limit in ApplySpringForce.
	/// </summary>
	public float maxDist = 0f;

	public float windForceScaler = 1f;

	public float destroyFadeTime = 3f;

	public float randomAirFriction;

	public float randomSpringConstant;

	public float randomFrictionConstant;

	public float randomSpringLength;

	public float randomSegmentMass;

	public GameObject reactionEffectPrefab;

	public TatSoundObject reactionAudio;

	public TatSoundObject tapAudio;

	public RandomSettings reactionJiggleForce = new RandomSettings(10f, 20f);
}
