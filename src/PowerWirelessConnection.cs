using UnityEngine;

/// <summary>
/// A wireless power node; it is listed in ObjectRegistry while enabled.
/// </summary>
public class PowerWirelessConnection : MonoBehaviour
{
	void OnEnable()
	{
		ObjectRegistry.wirelessPowerNodes.Add(this);
	}

	void OnDisable()
	{
		ObjectRegistry.wirelessPowerNodes.Remove(this);
	}
}
