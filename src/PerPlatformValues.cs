// Platforms a per-platform value can target; MobileBoth covers phones and tablets.
public enum PerPlatformValues
{
	Desktop,
	Mobile,
	MobileTablet,
	MobileBoth
}
