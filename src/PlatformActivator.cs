/*
 * Activates or deactivates its GameObject once in Awake, choosing one of the showOn flags
 * according to the device kind PlatformDetector reports.
 */
using UnityEngine;

public class PlatformActivator : MonoBehaviour {
	public bool showOnIOS 				= true;
	public bool showOnAndroid 			= true;
	public bool showOnAndroidTV  		= true;
	public bool showOnAmazon  			= true;
	public bool showOnAmazonTV  		= true;
	public bool showOnDesktop			= true;
	public bool showOnWebPlayer    		= true;
	public bool showOnWindowsPhone		= true;
	public bool showOnWindowsRT    		= true;	
		
	void Awake()
	{
		bool targetActive = true;
		
		bool isAmazon = PlatformDetector.IsAmazon();
		bool isTV = PlatformDetector.IsTV();
		
		// TV is checked before Amazon, so an Amazon TV device uses showOnAmazonTV alone; a device
		// that is neither falls through to showOnAndroid.
		if( isTV && isAmazon )
			targetActive = showOnAmazonTV;
		else if( isTV )
			targetActive = showOnAndroidTV;
		else if( isAmazon )
			targetActive = showOnAmazon;
		else
			targetActive = showOnAndroid;	
		
		gameObject.SetActive( targetActive );
	}	
}
