// The platform the game runs on, as PlatformDetector reports it.
public enum Platform
{
	Desktop,
	Mobile,
	MobileTablet
}
