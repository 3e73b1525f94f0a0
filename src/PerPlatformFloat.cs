/*
 * Float setting that serialized data can override per platform. Value resolves lazily: on the
 * first read, Init starts from defaultValue and takes the first entry in platformEntries that
 * matches the platform PlatformDetector reports, then caches the result.
 */
using UnityEngine;

[System.Serializable]
public class PerPlatformFloat
{
	public float defaultValue;
	
	[System.Serializable]
	public class Entry
	{
		public PerPlatformValues platform;
		public float value;
		
		public Entry(){}
	}

	public PerPlatformFloat( float defValue )
	{
		defaultValue = defValue;
	}

	public PerPlatformFloat() {}

	public Entry[] platformEntries;

	private float value;
	private bool initialized;
	
	public float Value
	{
		get
		{
			if ( !initialized )
			{
				Init();
			}
			return value;
		}
	}

	public static implicit operator float( PerPlatformFloat f )
	{
		return f.Value;
	}

	public void Init()
	{
		value = defaultValue;
		if ( platformEntries != null )
		{
			Platform current = PlatformDetector.GetPlatform();
			for( int i = 0; i < platformEntries.Length; i++ )
			{
				PerPlatformValues platform = platformEntries[ i ].platform;
				bool use = false;
				// MobileBoth matches both phones and tablets. Example: on a tablet, the entries
				// Mobile=2, MobileBoth=3 and MobileTablet=4 give 3, because the first match breaks
				// the loop.
				use = use || ( current == Platform.Desktop && platform == PerPlatformValues.Desktop );
				use = use || ( platform == PerPlatformValues.MobileBoth && current == Platform.Mobile );
				use = use || ( platform == PerPlatformValues.MobileBoth && current == Platform.MobileTablet );
				use = use || ( platform == PerPlatformValues.Mobile && current == Platform.Mobile );
				use = use || ( platform == PerPlatformValues.MobileTablet && current == Platform.MobileTablet );
				if ( use )
				{
					value = platformEntries[ i ].value;
					break;
				}
			}
		}
		// Calling Init directly runs the lookup again, and later reads of Value return its result.
		initialized = true;
	}
}
