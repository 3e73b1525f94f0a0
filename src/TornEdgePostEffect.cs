/*
 * Holds a torn-edge geometry reference and renders exactly as the base PostEffect does.
 */
using UnityEngine;

public class TornEdgePostEffect : PostEffect 
{
	public TornEdgeGeometry geometry;

	public override void Render(RenderTexture screenTexture)
	{
		base.Render(screenTexture);
	}
}
