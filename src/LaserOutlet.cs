/*
 * Charges from beam power while receiving it and passes power on once full. SetPower only sets the
 * input flag. Each Update moves powerLevel toward 1 at chargeSpeed or toward 0 at dischargeSpeed
 * and switches the glow track when the input flips. On a state change it turns powerTarget on when
 * reaching Powered and off when reaching Unpowered. While not full, the charge track is scrubbed
 * by hand and the charging sound follows powerLevel.
 */
using UnityEngine;
using Spine.Unity;

public class LaserOutlet : MonoBehaviour, IPowerSource, IPowerReceiver
{
	public bool hasPower;
	public SkeletonAnimation spineAnim;
	SplittableMesh spittableMesh;

	public float powerLevel;

	public float chargeSpeed = 1f;
	public float dischargeSpeed = 1f;

	[Tooltip("How many degrees off can the beam angle be, relative to where the outlet is facing. if 90 then only beams from the front are allowed.")]
	public float inputAngleRange = 70;

	public Powered powerTarget;

	State currentState;
	bool prevHadPower;

	const string CHARGE_ANIM = "charge";
	const string CHARGE_LOOP_ANIM = "charge_loop";
	const string GLOW_LOOP_ANIM = "glow_loop";
	const string GLOW_END_ANIM = "glow_end";

	SweetChargingSound chargingSound = new SweetChargingSound();

	public enum State
	{
		Unpowered = 0,
		Charging = 1,
		Powered = 2
	}

	public bool HasPower()
	{
		// Output needs both a live input and a full charge.
		return hasPower && powerLevel >= 1f;
	}

	public void SetPower(bool val)
	{
		hasPower = val;
	}

	void Awake()
	{
		spittableMesh = spineAnim.GetComponent<SplittableMesh>();
		currentState = State.Unpowered;

		chargingSound.Init(powerLevel, spittableMesh.transform);
	}

	void Update()
	{
		var prevState = currentState;

		if (hasPower)
		{
			if (powerLevel >= 1f)
			{
				currentState = State.Powered;
			}
			else
			{
				currentState = State.Charging;
				powerLevel += chargeSpeed * Time.deltaTime;
				if (powerLevel > 1f)
				{
					powerLevel = 1f;
				}
			}
			
		}
		else
		{
			currentState = State.Unpowered;
			if (powerLevel > 0)
			{
				powerLevel -= dischargeSpeed * Time.deltaTime;
				if (powerLevel < 0)
				{
					powerLevel = 0;
				}
			}
		}

		if (hasPower != prevHadPower)
		{
			if (hasPower)
			{
				spineAnim.state.SetAnimation(0, GLOW_LOOP_ANIM, true, 2);
			}
			else
			{
				spineAnim.state.SetAnimation(0, GLOW_END_ANIM, false, 1f);
			}
		}

		// Entering Charging leaves powerTarget as it was; only Powered and Unpowered change it.
		if (prevState != currentState)
		{
			if (currentState == State.Powered)
			{
				if (powerTarget != null)
				{
					powerTarget.SetPower(true);
				}

				spineAnim.state.SetAnimation(1, CHARGE_LOOP_ANIM, true, 1f);
			}
			else 
			{
				if (currentState == State.Unpowered)
				{
					if (powerTarget != null)
					{
						powerTarget.SetPower(false);
					}
				}
			}
		}
		

		// Update charge level animation
		if (currentState != State.Powered)
		{
			var trackData = spineAnim.state.GetCurrent(1);
			// The charge clip is frozen with TimeScale 0 and its time is set from powerLevel, so
			// powerLevel 0.5 on a 2 s clip shows the 1 s frame.
			if (trackData == null || trackData.Animation.Name != CHARGE_ANIM)
			{
				trackData = spineAnim.state.SetAnimation(1, CHARGE_ANIM, false, 1f);
				trackData.TimeScale = 0f;
			}
			
			trackData.Time = powerLevel * trackData.Animation.Duration;
		}

		chargingSound.Update(powerLevel);

		prevHadPower = hasPower;
	}

	public bool IsBeamValid(BeamTurret turret, BeamTurret.BeamInstance beam)
	{
		// Adding 90 lines the beam direction up with the outlet's z rotation; with inputAngleRange
		// 70, a difference of 69 degrees passes and 71 fails.
		float beamAngle = ((Vector2)(beam.endPos - beam.startPos)).VectorToDeg() + 90f;
		float outletAngle = transform.eulerAngles.z;
		float delta = Mathf.DeltaAngle(outletAngle, beamAngle);

		return Mathf.Abs(delta) < inputAngleRange;
	}
}
