/*
 * Generic per-platform setting: a serialized default plus an array of platform entries, with Value
 * resolved by Init on the first read and then cached. EntryT is a concrete serializable subclass
 * of PerPlatformValueEntry<T>, as PerPlatformBool.Entry is.
 */
using UnityEngine;

[System.Serializable]
public class PerPlatformValue< T, EntryT > where EntryT : PerPlatformValueEntry<T>
{
	public T defaultValue;

	public PerPlatformValue( T defValue )
	{
		defaultValue = defValue;
	}

	public PerPlatformValue() {}
	
	public EntryT[] platformEntries;
	
	private T value;
	private bool initialized;
	
	public T Value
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
				// The first matching entry wins, and MobileBoth covers both Mobile and
				// MobileTablet. With no match, or with platformEntries null, the result stays
				// defaultValue.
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
		// Later reads of Value reuse this result until Init is called again.
		initialized = true;
	}
}

[System.Serializable]
public class PerPlatformValueEntry< T >
{
	public PerPlatformValues platform;
	public T value;
}
