#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using System;

public class PlatformDetector : MonoBehaviour {
	public static Platform GetPlatform()
	{
        Platform currentPlatform = Platform.Mobile;
        if (DeviceUtil.IsPhone)
        {
			currentPlatform = Platform.Mobile;
		}
		else
		{
			currentPlatform = Platform.MobileTablet;
		}
		
		return currentPlatform;
	}
	
	// Should only be called at begining of game since it caches value.
	private static bool _isTVInitialized;
	static bool _isTV = false;
	public static bool IsTV()
	{
		if( !_isTVInitialized )
		{
			_isTV = false;			
			_isTVInitialized = true;
		}
		// Cached for performance just use the var!
		return _isTV;
	}
	
	private static bool _isAmazonInitialized;
	private static bool _isAmazon;
	public static bool IsAmazon()
	{
		if( !_isAmazonInitialized )
		{
			try
			{
				using(AndroidJavaClass jc = new AndroidJavaClass("android.os.Build")) 
				{
					string brand = jc.GetStatic<string>("MANUFACTURER");
					if ( brand.ToLower() == "amazon" )
					{
						_isAmazon = true;
					}
				}
			}
			catch( Exception e ) 
			{
				Debug.Log( "Error detecting if Amazon device: " + e );
			}
			_isAmazonInitialized = true;
		}
		
		return _isAmazon;
	}
	
	public static bool IsMobile()
	{		
		return true;
	}
	
	public static bool IsDesktop()
	{
		return false;	
	}
	
	
	public static string GetVersionSuffix()
	{
		return "a" + 
				( IsAmazon() ? "mz" : string.Empty) +
				( IsTV() ? "tv" : string.Empty);
	}
}
