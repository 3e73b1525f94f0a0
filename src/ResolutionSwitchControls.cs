using UnityEngine;

/// <summary>
/// The settings screen's resolution option; the option is not offered on this platform.
/// </summary>
public class ResolutionSwitchControls : MonoBehaviour
{
}
