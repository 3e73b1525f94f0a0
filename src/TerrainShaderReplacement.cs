/*
 * In play mode only, swaps the materials on objects tagged ShadedTerrain or ShadedTerrainDecal for
 * copies that carry the shading texture. It also gives those meshes a second UV set that maps
 * world position into a shading area taken from terrainShader. Copies are cached per source
 * material, so objects that share a material also share one copy. Start waits one frame before
 * setting up the area and the objects, and then hides the overlay's renderer and disables its
 * SplittableMesh.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[ExecuteInEditMode]
public class TerrainShaderReplacement : MonoBehaviour
{
	public TerrainShaderOverlay overlay;
	private Dictionary<Material, Material> _materialReplacementCache = new Dictionary<Material, Material>();

	public TerrainShader terrainShader;
	public Texture2D texture;
	public Vector4 shadingArea;

	IEnumerator Start()
	{
		if (!Application.isPlaying)
			yield break;

		_materialReplacementCache.Clear();

		yield return null;

		CalculateShadingArea();

		GameObject[] shadedObjects = GameObject.FindGameObjectsWithTag("ShadedTerrain");
		foreach (GameObject obj in shadedObjects)
			SetupObject(obj);

		GameObject[] shadedDecals = GameObject.FindGameObjectsWithTag("ShadedTerrainDecal");
		foreach (GameObject obj in shadedDecals)
			SetupObject(obj);

		overlay.meshRenderer.enabled = false;
		overlay.GetComponent<SplittableMesh>().enabled = false;
	}

	/// <summary>
	/// This static flag is reset for each object, and CheckMaterial sets it whenever any slot gets
	/// a copy; only then are the shading UVs generated.
	/// </summary>
	static bool changedMaterial = false;
	public void SetupObject(GameObject obj)
	{
		SplittableMesh smesh = obj.GetComponent<SplittableMesh>();

		changedMaterial = false;
		Material[] materials = smesh.sharedMaterials;
		// When the mesh reports no material array, only the renderer's single shared material is
		// checked.
		if (materials == null)
		{
			Material mat = CheckMaterial(smesh.meshRenderer.sharedMaterial);
			smesh.meshRenderer.sharedMaterial = mat;
		}
		else
		{
			for (int index = 0; index < materials.Length; index++)
			{
				Material mat = materials[index];
				materials[index] = CheckMaterial(mat);
			}
			smesh.meshRenderer.sharedMaterials = materials;
		}

		if (changedMaterial)
		{
			FastValueList<Vector2> uvs = GenerateShadingUVs(smesh);
			smesh.SetUV2(uvs);
		}
	}

	private FastValueList<Vector2> GenerateShadingUVs(SplittableMesh smesh)
	{
		FastValueList<Vector3> verts = smesh.GetCachedVertices();
		Vector3[] vertsArr = verts.array;
		Transform xform = smesh.transform;

		// Each call replaces the static list with a new one sized to the vertex count.
		uvCacheList = new List<Vector2>(verts.length);

		for (int index = 0; index < verts.length; index++)
		{
			Vector3 ptWorld = xform.TransformPoint(vertsArr[index]);
			// Maps world x and y to 0..1 across the area; for an area starting at x -50 with width
			// 100, world x 0 gives 0.5.
			uvCacheList.Add(new Vector2((ptWorld.x - shadingArea.x) / shadingArea.z, (ptWorld.y - shadingArea.y) / shadingArea.w));
		}

		// Pads with zeros up to the vertex array's capacity, so the UV count matches the array
		// length rather than the used length.
		for (int index = verts.length; index < vertsArr.Length; index++)
			uvCacheList.Add(Vector2.zero);

		return new FastValueList<Vector2>(uvCacheList);
	}

	private static List<Vector2> uvCacheList = new List<Vector2>(1024);

	private Material CheckMaterial(Material mat)
	{
		if (mat == null)
			return mat;

		if (_materialReplacementCache.ContainsKey(mat))
		{
			changedMaterial = true;
			return _materialReplacementCache[mat];
		}

		// Materials without a _ShadingTex property, or with no texture assigned, pass through
		// unchanged and are not cached.
		if (mat.HasProperty("_ShadingTex") && texture != null)
		{
			Material oldMat = mat;
			mat = Instantiate(mat);
			mat.SetTexture("_ShadingTex", texture);

			_materialReplacementCache[oldMat] = mat;
			changedMaterial = true;
		}

		return mat;
	}

	[ContextMenu("Calculate Shading Area")]
	public void CalculateShadingArea()
	{
		Transform xform = terrainShader.transform;

		// cache world-space bounds info
		shadingArea = new Vector4(xform.TransformPoint(new Vector3(-terrainShader.width, 0, 0)).x,
									  xform.TransformPoint(new Vector3(0, -terrainShader.height, 0)).y,
									  terrainShader.width * 2f, terrainShader.height * 2f);
	}
}
