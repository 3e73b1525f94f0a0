using System;
using UnityEngine;

/// <summary>
/// Power switch for a component; its handlers fire only when the value changes, never on repeated
/// sets of the same value.
/// </summary>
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
			bool flag = this.isPowered;
			this.isPowered = value;
			if (flag != this.isPowered)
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

	/// <summary>
	/// A component without a Powered sibling counts as powered.
	/// </summary>
	public static bool HasPower(MonoBehaviour component)
	{
		Powered component2 = component.GetComponent<Powered>();
		bool result = (component2 != null) ? component2.IsPowered : true;
		return result;
	}

	/// <summary>
	/// Does nothing when no Powered sibling exists, so the handlers are never called in that case.
	/// </summary>
	public static void Initialize(MonoBehaviour component, Action onHandler, Action offHandler)
	{
		Powered component2 = component.GetComponent<Powered>();
		if (component2 != null)
		{
			component2.OnPowerOn += onHandler;
			component2.OnPowerOff += offHandler;
		}
	}
}
