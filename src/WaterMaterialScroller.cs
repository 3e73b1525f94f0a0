/*
 * Scrolls the water edge and fill textures over time and pulses the fill's tiling with sine waves.
 * Only the first instance to start keeps running, and later ones disable themselves. OnDestroy
 * resets the offsets and scales on the shared materials and clears the static slot.
 */
using UnityEngine;

public class WaterMaterialScroller : MonoBehaviour
{
	private static WaterMaterialScroller instance;
	public Material edgeMaterial, fillMaterial;
	public bool reverseFlowDirection;
	public Vector2 edgeOffsetScaler, fillOffsetScaler;
	public SineWaveSettings fillScaleSineWaveX, fillScaleSineWaveY;

	void Start()
	{
		if (instance != null)
		{
			enabled = false;
			return;
		}

		instance = this;

		if (reverseFlowDirection)
		{
			// Negating only x reverses the horizontal flow of both textures.
			edgeOffsetScaler.x *= -1f;
			fillOffsetScaler.x *= -1f;
		}
	}

	private Vector2 WrapV2(Vector2 vec)
	{
		// The C# remainder keeps the sign, so -2.3 becomes -0.3 and offsets stay between -1 and 1.
		vec.x %= 1f;
		vec.y %= 1f;
		return vec;
	}

	void Update()
	{
		fillMaterial.mainTextureOffset = WrapV2(Time.time * fillOffsetScaler);
		fillMaterial.mainTextureScale = new Vector2(fillScaleSineWaveX.GetValue(), fillScaleSineWaveY.GetValue());
		edgeMaterial.mainTextureOffset = WrapV2(Time.time * edgeOffsetScaler);
	}

	void OnDestroy()
	{
		edgeMaterial.mainTextureOffset = Vector2.zero;
		edgeMaterial.mainTextureScale = Vector2.one;

		fillMaterial.mainTextureOffset = Vector2.zero;
		fillMaterial.mainTextureScale = Vector2.one;

		instance = null;
	}
}
