/*
 * Each frame tints the tk2d sprite between fromColor and toColor by the sine wave value, clamped
 * to 0–1 by Color.Lerp.
 */
using UnityEngine;

public class SineFlasher : MonoBehaviour
{
	public Color fromColor;
	public Color toColor;

	public tk2dBaseSprite sprite;
	public SineWaveSettings sineWave = new SineWaveSettings();
	
	// Update is called once per frame
	void Update()
	{
		sprite.color = Color.Lerp(fromColor, toColor, sineWave.GetValue());
	}
}
