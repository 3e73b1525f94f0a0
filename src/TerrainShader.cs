using UnityEngine;

/// <summary>
/// Marks the terrain shading area: width and height are half extents around this transform.
/// </summary>
public class TerrainShader : MonoBehaviour
{
	public float width = 10f;
	public float height = 10f;
}
