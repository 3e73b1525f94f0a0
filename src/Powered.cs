/*
 * Holds an object's powered flag and raises OnPowerOn or OnPowerOff only when the value actually
 * changes. Static helpers let other components query the flag or subscribe to it without requiring
 * the component.
 */
using System;
using UnityEngine;

public class Powered : MonoBehaviour, IPowerReceiver
{
	[InspectorReadOnly]
	public bool isPowered = false;

	public Action OnPowerOn;

	public Action OnPowerOff;

	public bool IsPowered
	{
		get
		{
			return this.isPowered;
		}
		set
		{
			bool wasPowered = this.isPowered;
			this.isPowered = value;
			if (wasPowered != this.isPowered)
			{
				if (this.isPowered && this.OnPowerOn != null)
				{
					this.OnPowerOn();
				}
				if (!this.isPowered && this.OnPowerOff != null)
				{
					this.OnPowerOff();
				}
			}
		}
	}

	public void SetPower(bool val)
	{
		this.IsPowered = val;
	}

	public static bool HasPower(MonoBehaviour component)
	{
		Powered powered = component.GetComponent<Powered>();
		// Objects without a Powered component count as powered.
		return (powered != null) ? powered.IsPowered : true;
	}

	public static void Initialize(MonoBehaviour component, Action onHandler, Action offHandler)
	{
		Powered powered = component.GetComponent<Powered>();
		// Without a Powered component the handlers are never attached, so they never fire.
		if (powered != null)
		{
			powered.OnPowerOn += onHandler;
			powered.OnPowerOff += offHandler;
		}
	}
}
