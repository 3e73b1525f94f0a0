/*
 * Builds a flat 4x4-vertex grid mesh made of an inner rectangle with a border around it, and gives
 * it a copy of baseMaterial carrying the texture. Regenerate writes the mesh onto this object. It
 * reapplies the texture only when the renderer has no material or shows a different one.
 * ManualRegenerate calls Regenerate with the inspector sizes.
 */
using UnityEngine;

public class TerrainShaderOverlay : MonoBehaviour
{
	public MeshRenderer meshRenderer;
	public MeshFilter meshFilter;
	public Texture2D texture;

	public Color color;
	public bool useColor;
	public Material baseMaterial;
	private Material material;

	public bool applyOnAwake;

	[Header("Manual regeneration properties")]
	public float genWidth;
	public float genHeight;
	public float outerPadding;

	void Awake()
	{
		if (applyOnAwake)
			ApplyTexture();
	}

	[ContextMenu("Regenerate")]
	public void ManualRegenerate()
	{
		// Widths are half-extents, so genWidth 10 with padding 2 gives an inner edge at ±10 and an
		// outer edge at ±12.
		Regenerate(genWidth, genHeight, genWidth + outerPadding, genHeight + outerPadding, texture);
	}

	public void Regenerate(float innerWidth, float innerHeight, float outerWidth, float outerHeight, Texture2D texture)
	{
		Color vertexColor = this.useColor ? color : Color.white;
		MeshBuilder builder = new MeshBuilder(16, 18);
		float[] xCoords = new float[4] { -outerWidth, -innerWidth, innerWidth, outerWidth };
		float[] yCoords = new float[4] { -outerHeight, -innerHeight, innerHeight, outerHeight };

		for (int y = 0; y < 4; y++)
		{
			for (int x = 0; x < 4; x++)
			{
				// UV is 0 on the two low columns and rows and 1 on the two high ones, so the
				// texture spans only the middle cell, and each border strip keeps its edge UV.
				builder.AddVertex(new Vector3(xCoords[x], yCoords[y], 0), new Vector2(x < 2 ? 0 : 1f, y < 2 ? 0 : 1), vertexColor);
			}
		}

		for (int y = 0; y < 3; y++)
		{
			for (int x = 0; x < 3; x++)
			{
				// Vertex index is y*4+x, so +1 is the right neighbour and +4 the one above; nine
				// quads of two triangles each make 18 triangles.
				builder.AddTriangle((y * 4) + x,
									(y * 4) + x + 1,
									(y * 4) + x + 4);
				builder.AddTriangle((y * 4) + x + 1,
									(y * 4) + x + 5,
									(y * 4) + x + 4);
			}
		}

		builder.ApplyToObject(gameObject, true);

		MeshRenderer mr = GetComponent<MeshRenderer>();
		if (mr.sharedMaterial == null || mr.sharedMaterial.mainTexture != texture)
		{
			this.texture = texture;
			ApplyTexture();
		}
	}

	private void ApplyTexture()
	{
		// Creates a new material instance on every call and assigns it as the renderer's shared
		// material.
		material = new Material(baseMaterial);
		material.mainTexture = texture;
		meshRenderer.sharedMaterial = material;
	}
}
