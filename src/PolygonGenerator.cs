/*
 * Turns a PolygonCollider2D outline into a mesh. The outline is inset by fillInset and the inset
 * polygon is filled by ShapeGenerator. A ring of quads then joins each outer point to its inset
 * twin, with alpha fading to zero at the outer edge. UVs come from fillMatrix, which wraps a TRS
 * of fillOffset, fillRotation and fillScale in a translation taken from the collider's bounds
 * centre. Update scrolls the material's texture offset along x over time, and Generate runs from
 * the context menu and on every selected gizmo draw.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class PolygonGenerator : MonoBehaviour
{
    public PolygonCollider2D shape;
    public Vector2 fillScale;
    public float fillRotation;
    public Vector2 fillOffset;
    Matrix4x4 fillMatrix;
    public float fillInset;
    public Color defaultColor = Color.white;

    public float edgeSize = 1;

    public float scrollSpeed = 1;

    Material mat;

    void Start()
    {
        MeshRenderer rend = GetComponent<MeshRenderer>();
        // Copies the shared material so that the offset written in Update changes only this
        // renderer.
        mat = new Material(rend.sharedMaterial);
        rend.sharedMaterial = mat;

        UpdateScrollOffset();
    }

    Vector2 scrollOffset;

    void UpdateScrollOffset()
    {
        this.scrollOffset = new Vector2(this.scrollSpeed, 0);
    }

    float startupTime;
    void OnEnable()
    {
        startupTime = Time.time;
    }
    void Update()
    {
        // The offset grows with time since OnEnable and is wrapped with %, e.g. scrollSpeed 0.3
        // after 5 seconds gives x 1.5, wrapped to 0.5.
        Vector2 offset = scrollOffset * (Time.time - startupTime);
        offset.x %= 1;
        offset.y %= 1;
        mat.mainTextureOffset = offset;
    }

    [ContextMenu("Generate")]
    public void Generate()
    {
        if (shape == null)
        {
            return;
        }

        Vector2[] points = shape.points;

        // center is the negated local position of the bounds centre, and fillMatrix is
        // centerMatrix × uvMatrix × centerMatrix.inverse.
        Vector2 center = -transform.InverseTransformPoint(shape.bounds.center);

        Matrix4x4 uvMatrix = Matrix4x4.TRS(fillOffset, Quaternion.AngleAxis(fillRotation, Vector3.forward), fillScale);
        Matrix4x4 centerMatrix = Matrix4x4.TRS(center, Quaternion.identity, Vector3.one);
        fillMatrix = Matrix4x4.identity;
        fillMatrix *= centerMatrix;
        fillMatrix *= uvMatrix;
        fillMatrix *= centerMatrix.inverse;

        // innerPoints holds one entry per outline point, which the ring loop relies on when it
        // pairs points[i] with innerPoints[i].
        Vector2[] innerPoints = GetInsetPoints(points, fillInset);

        DebugUtil.DebugDrawLineList(points, transform, Color.green);
        DebugUtil.DebugDrawLineList(innerPoints, transform, Color.cyan);

        ShapeGenerator.ShapeSettings ss = new ShapeGenerator.ShapeSettings();
        ss.colorMode = ShapeGenerator.ColorMode.Solid;
        ss.defaultColor = defaultColor;
        ss.UVFunction = GetUV;

        Mesh mesh = ShapeGenerator.BuildMesh(innerPoints, ss);

        MeshBuilder builder = new MeshBuilder();

        // Each edge from i to i+1 (wrapping back to 0) becomes a quad: the outer points a and b
        // get alpha 0 through GetEdgeColor's top flag, while the inner a2 and b2 keep
        // defaultColor, so the ring fades outward.
        for (int i = 0; i < points.Length; i++)
        {
            Vector2 a = points[i];
            Vector2 a2 = innerPoints[i];
            Vector2 b = points[(i + 1) % points.Length];
            Vector2 b2 = innerPoints[(i + 1) % points.Length];

            builder.AddTriangleOffset(0, 1, 2);
            builder.AddTriangleOffset(1, 3, 2);
            builder.AddVertex(a, GetUV(a), GetEdgeColor(true, true, Util.GetTangent(a, b), a));
            builder.AddVertex(a2, GetUV(a2), GetEdgeColor(false, true, Util.GetTangent(a2, b2), a2));
            builder.AddVertex(b, GetUV(b), GetEdgeColor(true, false, Util.GetTangent(a, b), b));
            builder.AddVertex(b2, GetUV(b2), GetEdgeColor(false, false, Util.GetTangent(a2, b2), b2));
        }

        // The filled inset polygon is appended after the ring, and the builder's mesh replaces the
        // MeshFilter's shared mesh.
        builder.AddMesh(mesh);
        builder.UpdateMesh();

        MeshFilter mf = GetComponent<MeshFilter>();
        mf.sharedMesh = builder.mesh;

        UpdateScrollOffset();
    }

    /// <summary>
    /// Moves each point along the normalized sum of Util.GetTangent for its incoming and outgoing
    /// edges, scaled by insetAmount; the first point's incoming edge starts at the last point.
    /// </summary>
    Vector2[] GetInsetPoints(Vector2[] points, float insetAmount)
    {
        Vector2[] ret = points.ToArray();

        Vector2 last = ret[ret.Length - 1];
        for (int i = 0; i < points.Length; i++)
        {
            Vector2 prev = last;
            Vector2 current = points[i];
            Vector2 next = points[(i + 1) % points.Length];

            float dotTest = Vector2.Dot(current - prev, next - current);
            Vector2 tangent = (Util.GetTangent(prev, current) + Util.GetTangent(current, next)).normalized;
            ret[i] = points[i] + tangent * insetAmount;

            last = current;
        }

        return ret;
    }

    Vector2 GetUV(Vector2 position)
    {
        return fillMatrix.MultiplyPoint(position);
    }

    Color32 GetEdgeColor(bool top, bool left, Vector2 tangent, Vector2 position)
    {
        Color32 ret = defaultColor;
        if (top)
            ret.a = 0;
        return ret;
    }

    /// <summary>
    /// Regenerates on every gizmo draw while selected, so edits show in the editor.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Generate();
    }
}
