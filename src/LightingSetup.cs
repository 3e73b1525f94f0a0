/*
 * Sets flat ambient lighting, the main camera's background colour, and the type, colour, intensity
 * and range of a scene light from inspector values, in edit mode as well as play mode. It applies
 * them on Start only when applySettingsAutomatically is set, and otherwise through the Force
 * Update context menu.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightingSetup : MonoBehaviour
{
	public bool applySettingsAutomatically = false;
	public Color backgroundColor = Color.white;
	public Color ambientColor = Color.white;
	public float ambientIntensity = 1f;

	public LightType lightType = LightType.Directional;
	public Color lightColor = Color.white;
	public float lightIntensity = 1f;
	public float lightRange = 1f;

	void Start()
	{
		if (applySettingsAutomatically)
			UpdateSettings();
	}

	public Light MainLight
	{
		// Searches the scene on every access and returns whichever Light FindObjectOfType finds.
		get { return FindObjectOfType<Light>(); }
	}

	[ContextMenu("Force Update")]
	private void UpdateSettings()
	{
		RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
		RenderSettings.ambientLight = ambientColor;
		RenderSettings.ambientIntensity = ambientIntensity;

		if (Camera.main != null)
			Camera.main.backgroundColor = backgroundColor;

		Light mainLight = MainLight;
		if (mainLight != null)
		{
			mainLight.color = lightColor;
			mainLight.intensity = lightIntensity;
			mainLight.range = lightRange;
			mainLight.type = lightType;
		}
	}
}
