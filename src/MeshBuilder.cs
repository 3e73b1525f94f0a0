/*
 * Builds geometry in parallel FastValueList buffers for positions, colours and two UV sets plus a
 * flat triangle index list, then hands the backing arrays to one dynamic Unity Mesh through
 * UpdateMesh or ApplyToObject. currentVertex and currentTriangle count what was added and serve as
 * base offsets for the Offset triangle methods, AddMesh and AddMeshBuilder. The Fast adds never
 * grow storage, so callers reserve room first with EnsureVertexCapacity or EnsureTriangleCapacity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Unity.IL2CPP.CompilerServices;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public class MeshBuilder
{
	public Mesh mesh;
	public FastValueList<Vector3> vertices;
	public FastValueList<Color32> colors;
	public FastValueList<Vector2> uvs;
	public FastValueList<Vector2> uv2;
	public FastValueList<int> indices;

	/// <summary>
	/// Triangle offsets are read from currentVertex at call time, so with currentVertex 8,
	/// AddTriangleOffset(0, 1, 2) stores 8, 9, 10, and the next three vertex adds fill those slots.
	/// </summary>
	public int currentVertex;
	public int currentTriangle;

	public MeshBuilder() : this(128, 64)
    {}

    /// <summary>
    /// Starting at -1 makes the first UpdateMesh clear the mesh, since no capacity equals it.
    /// </summary>
    private int lastUpdateVertexCount = -1;

    public MeshBuilder(int numVertices, int numTriangles)
    {
        mesh = CreateMesh();
        vertices = new FastValueList<Vector3>(numVertices);
        uvs = new FastValueList<Vector2>(numVertices);
        uv2 = new FastValueList<Vector2>(numVertices);
        colors = new FastValueList<Color32>(numVertices);
        // Three ints are reserved per triangle.
        indices = new FastValueList<int>(numTriangles * 3);
    }

    /// <summary>
    /// Filler for uv2 when no second UV is given, keeping uv2 as long as vertices.
    /// </summary>
    private static Vector2 V2zero = new Vector2(0, 0);

    public int CurrentVertex
    {
        get
        {
            return currentVertex;
        }
    }

    public int CurrentTriangle
    {
        get
        {
            return currentTriangle;
        }
    }

    public int VertexCapacity
    {
        get
        {
            return vertices.Capacity;
        }
        set
        {
            ResizeMeshVertices(value);
        }
    }

    /// <summary>
    /// Three ints per triangle, so 192 reserved ints report 64 triangles.
    /// </summary>
    public int TriangleCapacity
    {
        get
        {
            return indices.Capacity / 3;
        }
        set
        {
            ResizeMeshTriangles(value);
        }
    }

    public void EnsureVertexCapacity(int capacity)
    {
        if (capacity > VertexCapacity)
        {
            VertexCapacity = capacity;
        }
    }

    public void EnsureTriangleCapacity(int capacity)
    {
        if (capacity > TriangleCapacity)
        {
            TriangleCapacity = capacity;
        }
    }

    /// <summary>
    /// The four per-vertex lists are resized together so their arrays stay equal in length for
    /// UpdateMesh; shrinking also clamps each list's length.
    /// </summary>
    public void ResizeMeshVertices(int numVertices)
    {
        vertices.Capacity = numVertices;
        colors.Capacity = numVertices;
        uvs.Capacity = numVertices;
        uv2.Capacity = numVertices;
    }

    public void ResizeMeshTriangles(int numTriangles)
    {
        indices.Capacity = numTriangles * 3;
    }

    public Mesh CreateMesh()
    {
        Mesh newMesh = new Mesh();
        newMesh.MarkDynamic();
        return newMesh;
    }

    /// <summary>
    /// Only rewinds counts; old values stay in the arrays and are still uploaded by UpdateMesh.
    /// </summary>
    public void FastReset()
    {
        currentVertex = 0;
        currentTriangle = 0;
        indices.length = 0;
        vertices.length = 0;
        colors.length = 0;
        uvs.length = 0;
        uv2.length = 0;
    }

    public void Reset()
    {
        // Zeroing the used indices turns old triangles into 0, 0, 0, which cover no area, so
        // leftover slots draw nothing once the whole array is uploaded.
        Array.Clear(indices.array, 0, indices.length);
        indices.Clear();
        vertices.Clear();
        colors.Clear();
        uvs.Clear();
        uv2.Clear();
        currentVertex = 0;
        currentTriangle = 0;
    }

    public void UpdateMesh()
    {
        // Whole backing arrays, spare slots included, are uploaded; when their size changed,
        // clearing first drops the old triangles so new vertices aren't checked against stale
        // indices.
        if(vertices.Capacity != lastUpdateVertexCount)
        {
            mesh.Clear(false);
            lastUpdateVertexCount = vertices.Capacity;
        }
        
        mesh.vertices = vertices.array;
        mesh.colors32 = colors.array;
        mesh.uv = uvs.array;
        // uv2 is assigned only when its array matches the vertex array's length, as Unity requires
        // per-vertex arrays to match.
        if (uv2.Capacity == vertices.Capacity)
        {
            mesh.uv2 = uv2.array;
        }
        mesh.triangles = indices.array;
    }

    public void UpdateColors()
    {
        mesh.colors32 = colors.array;
    }

    /// <summary>
    /// Writes at each list's length without growing, so room for the vertex must already be
    /// reserved.
    /// </summary>
    public void AddVertexFast(Vector3 position, Vector2 uv, Color32 color)
    {
        vertices.AddFast(position);
        uvs.AddFast(uv);
        uv2.AddFast(V2zero);
        colors.AddFast(color);
        currentVertex++;
    }

    public void AddVertexFast(Vector3 position, Vector2 uv, Color32 color, Vector2 _uv2)
    {
        vertices.AddFast(position);
        uvs.AddFast(uv);
        uv2.AddFast(_uv2);
        colors.AddFast(color);
        currentVertex++;
    }

    public void AddVertex(Vector3 position, Vector2 uv, Color32 color)
    {
        vertices.Add(position);
        uvs.Add(uv);
        uv2.Add(V2zero);
        colors.Add(color);
        currentVertex++;
    }

    public void AddVertex(Vector3 position, Vector2 uv, Color32 color, bool duplicateUV2)
    {
        vertices.Add(position);
        uvs.Add(uv);
        uv2.Add(duplicateUV2 ? uv:V2zero);
        colors.Add(color);
        currentVertex++;
    }

    public void AddVertex(Vector3 position, Vector2 uv, Color32 color, Vector2 _uv2)
    {
        vertices.Add(position);
        uvs.Add(uv);
        uv2.Add(_uv2);
        colors.Add(color);
        currentVertex++;
    }

    public void AddTriangle(int indexOne, int indexTwo, int indexThree)
    {
        indices.Add(indexOne);
        indices.Add(indexTwo);
        indices.Add(indexThree);
        currentTriangle++;
    }

    public void AddTriangleOffset(int indexOne, int indexTwo, int indexThree)
    {
        indices.Add(currentVertex + indexOne);
        indices.Add(currentVertex + indexTwo);
        indices.Add(currentVertex + indexThree);
        currentTriangle++;
    }

    /// <summary>
    /// Writes at currentTriangle * 3, not indices.length, and never grows, so both must agree and
    /// room must be reserved; with currentTriangle 5 it fills slots 15 to 17.
    /// </summary>
    public void AddTriangleFast(int indexOne, int indexTwo, int indexThree)
    {
        indices.array[currentTriangle * 3] = indexOne;
        indices.array[currentTriangle * 3 + 1] = indexTwo;
        indices.array[currentTriangle * 3 + 2] = indexThree;
        indices.length += 3;
        currentTriangle++;
    }

    public void AddTriangleOffsetFast(int indexOne, int indexTwo, int indexThree)
    {
        indices.array[currentTriangle * 3] = currentVertex + indexOne;
        indices.array[currentTriangle * 3 + 1] = currentVertex + indexTwo;
        indices.array[currentTriangle * 3 + 2] = currentVertex + indexThree;
        indices.length += 3;
        currentTriangle++;
    }

    /// <summary>
    /// Indexes the next three vertices to be added, so call it before adding them.
    /// </summary>
    public void AddTriangle()
    {
        indices.Add(currentVertex + 0);
        indices.Add(currentVertex + 1);
        indices.Add(currentVertex + 2);
        currentTriangle++;
    }

    public void AddTriangleFast()
    {
        indices[currentTriangle * 3] = currentVertex + 0;
        indices[currentTriangle * 3 + 1] = currentVertex + 1;
        indices[currentTriangle * 3 + 2] = currentVertex + 2;
        indices.length += 3;
        currentTriangle++;
    }
    /// <summary>
    /// Incoming indices are shifted by currentVertex before it advances, so with 10 vertices
    /// present a source triangle 0, 1, 2 becomes 10, 11, 12; the local vertices shadows the field.
    /// </summary>
    public void AddMesh(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;
        Vector2[] uvs = mesh.uv;
        Vector2[] uv2s = mesh.uv2;
        Color32[] cols = mesh.colors32;
        int[] tris = mesh.triangles;
        EnsureVertexCapacity(currentVertex + vertices.Length);
        EnsureTriangleCapacity(currentTriangle + tris.Length / 3);
        this.vertices.AddRange(vertices);
        this.uvs.AddRange(uvs);
        this.colors.AddRange(cols);
        this.uv2.AddRange(uv2s);

        int len = tris.Length;
        for (int i = 0; i < len; i+=3)
        {
            AddTriangleFast(tris[i] + currentVertex, tris[i+1] + currentVertex, tris[i + 2] + currentVertex);
        }
        currentVertex += vertices.Length;
    }

    /// <summary>
    /// Copies the other builder's vertex data and only its first currentTriangle * 3 indices,
    /// offset as in AddMesh.
    /// </summary>
    public void AddMeshBuilder(MeshBuilder meshBuilder)
    {
        EnsureVertexCapacity(currentVertex + meshBuilder.currentVertex);
        EnsureTriangleCapacity(currentTriangle + meshBuilder.currentTriangle);
        vertices.AddRange(meshBuilder.vertices);
        uvs.AddRange(meshBuilder.uvs);
        colors.AddRange(meshBuilder.colors);
        uv2.AddRange(meshBuilder.uv2);

        int len = meshBuilder.currentTriangle * 3;
        var indices = meshBuilder.indices.array;
        for (int i = 0; i < len; i += 3)
        {
            AddTriangleFast(indices[i] + currentVertex, indices[i + 1] + currentVertex, indices[i + 2] + currentVertex);
        }
        currentVertex += meshBuilder.currentVertex;
    }

    /// <summary>
    /// Needs a MeshFilter on obj; sharedMesh makes it use this builder's mesh, so later UpdateMesh
    /// calls show on it.
    /// </summary>
    public void ApplyToObject(GameObject obj, bool calculateBounds = true)
    {
        UpdateMesh();
        if (calculateBounds)
        {
            RecalculateBounds();
        }
        obj.GetComponent<MeshFilter>().sharedMesh = mesh;
    }

    /// <summary>
    /// Bounds cover only used vertices, not the spare slots also uploaded; with no vertices the
    /// mesh keeps its previous bounds.
    /// </summary>
    public void RecalculateBounds()
    {
        if (vertices.length == 0)
        { 
            return;
        }
        Vector3 min = vertices[0];
        Vector3 max = vertices[0];
        var verts = vertices.array;
        for (int i = vertices.length - 1; i >= 0; --i)
        {
            Vector3 v = verts[i];
            if (min.x > v.x) { min.x = v.x; }
            if (min.y > v.y) { min.y = v.y; }
            if (min.z > v.z) { min.z = v.z; }
            if (max.x < v.x) { max.x = v.x; }
            if (max.y < v.y) { max.y = v.y; }
            if (max.z < v.z) { max.z = v.z; }
        }

        Bounds bounds = new Bounds();
        bounds.SetMinMax(min, max);
        mesh.bounds = bounds;
    }

    /// <summary>
    /// Shrinks every buffer to exactly what is used so UpdateMesh uploads no spare slots; the next
    /// Add doubles capacity again.
    /// </summary>
    public void TrimToFit()
    {
        colors.Capacity = currentVertex;
        uvs.Capacity = currentVertex;
        if (uv2 != null)
        {
            uv2.Capacity = currentVertex;
        }
        vertices.Capacity = currentVertex;
        indices.Capacity = currentTriangle * 3;
    }
}
