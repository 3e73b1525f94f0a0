using UnityEngine;

/// <summary>
/// Holds settings shared by level select planets: cover materials, show and hide tweens for the
/// planet and camera Z, and a per-platform pull Z.
/// </summary>
public class LevelSelectPlanetConfig : MonoBehaviour 
{
	public Material planetCoverMaterial;
	public Material planetCoverSolidMaterial;
	public SuperSimpleTweenSettings showTween;
	public SuperSimpleTweenSettings showCamZTween;
	public SuperSimpleTweenSettings hideTween;
	public SuperSimpleTweenSettings hideCamZTween;
	
	public PerPlatformFloat planetPullZ = new PerPlatformFloat(4f);
}
