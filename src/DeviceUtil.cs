using UnityEngine;

// Device class from the screen's physical size.
public static class DeviceUtil
{
	// Screens with a smaller diagonal, in inches, count as phones. An unknown dpi (0) gives no phone.
	const float PhoneDiagonalInches = 6.5f;

	public static bool IsPhone
	{
		get
		{
			float width = Screen.width / Screen.dpi;
			float height = Screen.height / Screen.dpi;
			return Mathf.Sqrt(width * width + height * height) < PhoneDiagonalInches;
		}
	}
}
