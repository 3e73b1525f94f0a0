using System;
using UnityEngine;

/// <summary>
/// On/off switch for a component, set by switch areas; like Powered, its handlers fire only when
/// the value changes.
/// </summary>
public class Switchable : MonoBehaviour
{
	public bool isActive = false;

	public Action OnSwitchOn;

	public Action OnSwitchOff;

	public void SwitchOn()
	{
		this.SetSwitch(true);
	}

	public void SwitchOff()
	{
		this.SetSwitch(false);
	}

	public void SwitchToggle()
	{
		this.SetSwitch(!this.isActive);
	}

	void SetSwitch(bool val)
	{
		if (this.isActive == val)
		{
			return;
		}
		this.isActive = val;
		this.OnSwitchChanged();
		if (this.isActive && this.OnSwitchOn != null)
		{
			this.OnSwitchOn();
		}
		if (!this.isActive && this.OnSwitchOff != null)
		{
			this.OnSwitchOff();
		}
	}

	public virtual void OnSwitchChanged()
	{
	}

	/// <summary>
	/// A component without a Switchable sibling counts as switched on.
	/// </summary>
	public static bool IsSwitchedOn(MonoBehaviour component)
	{
		Switchable switchable = component.GetComponent<Switchable>();
		return (switchable != null) ? switchable.isActive : true;
	}

	/// <summary>
	/// Does nothing when no Switchable sibling exists.
	/// </summary>
	public static void Initialize(MonoBehaviour component, Action onHandler, Action offHandler)
	{
		Switchable switchable = component.GetComponent<Switchable>();
		if (switchable != null)
		{
			switchable.OnSwitchOn += onHandler;
			switchable.OnSwitchOff += offHandler;
		}
	}
}
