/*
 * Stores power: charge rises while its input or switch is on, drains while both are off, and
 * HasPower reports true only when full. After filling, a minimumFillTime hold starts. Losing input
 * starts a cooldown of at least dischargeDelay. Update changes nothing during either wait.
 */
using UnityEngine;
using Spine.Unity;

public class PowerCapacitor : MonoBehaviour, IPowerSource, IPowerReceiver
{
	public float chargeSpeed;
	public float dischargeSpeed;

	[Tooltip("When capacitor loses power it will only discharge after this many seconds.")]
	public float dischargeDelay;

	public float charge;

	bool hasPower;

	float cooldown;

	[Tooltip("After becoming filled, the capacitor will stay filled for at least this many seconds.")]
	public float minimumFillTime = 2;

	void Start()
	{
		Switchable.Initialize(this, OnSwitchUpdated, OnSwitchUpdated);
	}

	public void OnSwitchUpdated()
	{
		hasPower = Switchable.IsSwitchedOn(this);
	}

	public void SetPower(bool powered)
	{
		if (hasPower && !powered)
		{
			// Max keeps a longer remaining fill hold from being shortened by the discharge delay.
			cooldown = Mathf.Max(dischargeDelay, cooldown);
		}

		hasPower = powered;
	}

	public bool IsReceivingPower
	{
		get
		{
			return hasPower;
		}
	}

	public bool HasPower()
	{
		return charge >= 1f; 
	}

	void Update()
	{
		// Handle discharge cooldown
		if (cooldown > 0)
		{
			cooldown -= Time.deltaTime;
			if (cooldown < 0)
			{
				cooldown = 0;
			}
			// Returning here freezes charge in both directions until the cooldown ends.
			return;
		}

		if (hasPower)
		{
			if (charge < 1)
			{
				charge += chargeSpeed * Time.deltaTime;
				if (charge >= 1f)
				{
					charge = 1f;
					cooldown = minimumFillTime;
				}
			}
		}
		else
		{
			charge -= dischargeSpeed * Time.deltaTime;
			if (charge <= 0)
			{
				charge = 0;
			}
		}
	}
}
