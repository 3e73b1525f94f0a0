/*
 * Bool per-platform setting whose implicit conversion lets it stand in for a bool, resolving Value
 * on first use.
 */
using UnityEngine;

[System.Serializable]
public class PerPlatformBool : PerPlatformValue<bool, PerPlatformBool.Entry>
{
	public PerPlatformBool( bool defValue ) : base( defValue ) { }

	public static implicit operator bool( PerPlatformBool val )
	{
		return val.Value;
	}
	
	[System.Serializable]
	public class Entry : PerPlatformValueEntry<bool> { }
}
