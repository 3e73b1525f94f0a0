using UnityEngine;

/// <summary>
/// Supplies mesh data to a SplittableMesh in place of its MeshFilter's mesh.
/// </summary>
public interface ISplittableMeshAdapter
{
	Vector3[] Vertices { get; }
	Vector2[] UVs { get; }
	Color32[] Colors { get; }
	int[] GetIndices(int submesh);
}
