/*
 * Builds a flat quad in the local XY plane, centred on the origin, sized by scale, tinted by color
 * and mapped by uvRect, and assigns it to the MeshFilter. Rebuild runs in Awake when buildOnAwake
 * is set, and again whenever Color, Alpha or Scale is assigned. The MeshBuilder is created once
 * and reused across rebuilds.
 */
using UnityEngine;

public class SimpleQuad : MonoBehaviour
{
    public Vector2 scale;
    public Color color;
    public UVRect uvRect;
    public bool buildOnAwake = false;
    public bool dontDestroyOnLoad = false;

    [System.NonSerialized]
    public MeshRenderer meshRenderer;

    [System.NonSerialized]
    public MeshFilter meshFilter;

    // Use this for initialization
    void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        meshFilter = GetComponent<MeshFilter>();

        if(buildOnAwake)
            Rebuild();
    }

    /// <summary>
    /// Each set triggers a full rebuild, so setting Color and then Scale builds the mesh twice.
    /// </summary>
    public Color Color { set { color = value; Rebuild(); } get { return color; } }
    public float Alpha { set { color.a = value; Rebuild(); } get { return color.a; } }

    public Vector2 Scale { set { scale = value; Rebuild(); } get { return scale; } }

    private MeshBuilder meshBuilder;

    
    [ContextMenu("Rebuild")]
    void Rebuild()
    {
        if(meshBuilder == null)
            meshBuilder = new MeshBuilder(4, 2);

        meshBuilder.FastReset();

        // Vertices go bottom-left, bottom-right, top-left, top-right; e.g. scale (2,1) gives
        // corners at x = ±1, y = ±0.5.
        meshBuilder.AddVertexFast(new Vector3(-scale.x * 0.5f, -scale.y * 0.5f, 0f), uvRect.bottomLeft, color, uvRect.bottomLeft);
        meshBuilder.AddVertexFast(new Vector3(scale.x * 0.5f, -scale.y * 0.5f, 0f), uvRect.bottomRight, color, uvRect.bottomRight);
        meshBuilder.AddVertexFast(new Vector3(-scale.x * 0.5f, scale.y * 0.5f, 0f), uvRect.topLeft, color, uvRect.topLeft);
        meshBuilder.AddVertexFast(new Vector3(scale.x * 0.5f, scale.y * 0.5f, 0f), uvRect.topRight, color, uvRect.topRight);
        
        // Triangles 0-2-1 and 2-3-1 wind clockwise seen from -Z, which is Unity's front-face
        // order.
        meshBuilder.AddTriangleFast(0, 2, 1);
        meshBuilder.AddTriangleFast(2, 3, 1);

        meshBuilder.UpdateMesh();

        if(dontDestroyOnLoad)
            meshBuilder.mesh.hideFlags = HideFlags.DontUnloadUnusedAsset;


        // Bounds must follow the new extents, which change with scale.
        meshBuilder.mesh.RecalculateBounds();

        GetComponent<MeshFilter>().sharedMesh = meshBuilder.mesh;
    }
}
