/*
 * Builds a mesh for thick lines. Each AddPoint appends a four-vertex quad from the previous point
 * to the new one, spread to both sides along the segment normal. AddCornerCap appends a separate
 * textured square. Callers reset with Begin, call StartNewLine to seed the per-line state
 * (previous point, color, width, texture v), add points, then call Finish to upload the mesh and
 * its bounds. Width and alpha scalers are applied as each point is added, so every segment blends
 * width and color from the previous point to the new one.
 */
using UnityEngine;

public class LineDrawer
{
    private MeshBuilder meshBuilder;

    public float width = 0.5f;
    public Color32 color = new Color32(255, 255, 255, 255);
    public float uvScaler = 1;
    public float widthScaler = 1;

    public float AlphaScaler
    {
        get
        {
            return alphaScaler;
        }
        set
        {
            alphaScaler = value;
        }
    }

    public float WidthScaler
    {
        get
        {
            return widthScaler;
        }
        set
        {
            widthScaler = value;
        }
    }

    public float alphaScaler = 1.0f;


    public UVRect fillUVrect = new UVRect(0.0f, 0.0f, 0.3984375f, 1);
	public UVRect cornerCapUVRect = new UVRect(406.0f/1024.0f, 776.0f/1024.0f, 496.0f/1024.0f, 248.0f/1024.0f);

    private float _maxAlpha = 1.0f;

    //-------------------------------------------------------------------------
    // Constructor
    //-------------------------------------------------------------------------
    public LineDrawer(Transform debugTransform)
    {
        _debugTransform = debugTransform;
        meshBuilder = new MeshBuilder(40, 10);
    }

    public Mesh Mesh
    {
        get { return meshBuilder.mesh; }
    }

    /// <summary>
    /// Resets the builder and uploads straight away, leaving an empty mesh; Begin resets without
    /// uploading.
    /// </summary>
    public void Clear()
    {
        meshBuilder.Reset();
        Finish();
    }

    public void Begin()
    {
        meshBuilder.Reset();
    }

    private Transform _debugTransform;

	/// <summary>
	/// Must run before the first AddPoint of each line: it restarts v at uvStart and makes
	/// startingPoint the start of the first segment.
	/// </summary>
	public void StartNewLine(Vector3 startingPoint) {
		uvAccumulator = uvStart;
        pointIndex = 0;
        previousAngle = 0;
        previousPoint = startingPoint;
        prevColor = color;
        // The starting alpha is scaled and floored, e.g. alphaScaler 0.5 on alpha 255 gives 127.
        prevColor.a = (byte)Mathf.FloorToInt(alphaScaler * prevColor.a);
        prevWidth = width * widthScaler;
	}
	
	/// <summary>
	/// Writes color and width into the public fields, so later calls to the other overload keep
	/// using them.
	/// </summary>
	public void AddPoint(Vector3 position, Color32 color, float width) {
		this.color = color;
		this.width = width;
		AddPoint (position, false);
	}

	/// <summary>
	/// The new quad's start edge reuses prevWidth and prevColor from the last point and its end
	/// edge uses the current width and color; those end values then become the next point's start
	/// values.
	/// </summary>
	public void AddPoint(Vector3 position, bool fixCorner = false)
	{
        // With a debug transform set, each segment is also drawn in red in world space.
        if (_debugTransform != null)
            Debug.DrawLine(_debugTransform.TransformPoint(previousPoint), _debugTransform.TransformPoint(position), Color.red);
        Vector3 delta = position - previousPoint;

		Color32 colorTo = color;
		colorTo.a = (byte)Mathf.FloorToInt(alphaScaler * colorTo.a);

        // Search for the angle between the previous line and the next, negate it and rotate from the corner through that angle by 90 degrees
		var normalAngle = -Mathf.Atan2(-delta.y, delta.x) + HALFPI;
        // normalAngle is the segment direction plus 90 degrees, so (cos, sin) is a unit normal;
        // for delta (1, 0) it is (0, 1) and the quad spreads along y.
        float cos = Mathf.Cos(normalAngle);
        float sin = Mathf.Sin(normalAngle);

		// Building corner
		if(fixCorner) {
			// sign is -1 when the turn from the previous segment's normal is positive and 1
			// otherwise; it chooses the side on which the corner wedge is filled.
			float sign = Mathf.DeltaAngle(previousAngle*Mathf.Rad2Deg, normalAngle*Mathf.Rad2Deg) > 0 ? -1 : 1;
			// A corner vertex at previousPoint takes the u midway between x and xMax; fillUVrect.x
			// is overwritten only for this call and then restored.
			var temp = fillUVrect.x;
			fillUVrect.x = (fillUVrect.x + fillUVrect.xMax) * 0.5f;
			meshBuilder.AddVertex(previousPoint, new Vector2(fillUVrect.x, uvAccumulator), prevColor);
			fillUVrect.x = temp;
			// As relative offsets, -1 is the corner vertex, -3 and -2 are the previous quad's end
			// vertices, and 0 and 1 are the new quad's start vertices; lrMod 1 joins the
			// plus-normal pair and lrMod 0 the minus-normal pair. The first point of a line has no
			// earlier quad to join.
			if (pointIndex > 0) {
				int lrMod = sign > 0 ? 1 : 0;
				int offset1 = -3 + lrMod;
				int offset2 = 0 + lrMod;
				meshBuilder.AddTriangleOffset(-1, offset1, offset2);
			}
		}

        // Draw the triangles
        meshBuilder.AddTriangleOffset(0, 1, 2);
        // These two triangles index the four vertices added below: start pair 0 and 1, end pair 2
        // and 3.
        meshBuilder.AddTriangleOffset(1, 3, 2);

		// header
		float offset = width * widthScaler;
		// v grows with segment length: with length 2, uvScaler 1 and uvDeltaPerSegment 0.1, v runs
		// from uvAccumulator to uvAccumulator + 2.1, and the next segment starts there.
		float uvDelta = delta.magnitude * uvScaler + uvDeltaPerSegment;
		float startingUVCoordinate = uvAccumulator;
		float finalUVCoordinate = uvAccumulator + uvDelta;
		uvAccumulator += uvDelta;


        // header segment
        int startVertex = meshBuilder.CurrentVertex;
        // Vertices 0 and 2 sit on the minus-normal side with u = fillUVrect.x; vertices 1 and 3
        // sit on the plus side with u = fillUVrect.xMax.
        meshBuilder.AddVertex(new Vector3(previousPoint.x - cos * prevWidth , previousPoint.y - sin * prevWidth, previousPoint.z), new Vector2(fillUVrect.x, startingUVCoordinate), prevColor);
        meshBuilder.AddVertex(new Vector3(previousPoint.x + cos * prevWidth, previousPoint.y + sin * prevWidth, previousPoint.z), new Vector2(fillUVrect.xMax, startingUVCoordinate), prevColor);

		// content segment
		meshBuilder.AddVertex(new Vector3(position.x - cos * offset, position.y - sin * offset, position.z), new Vector2(fillUVrect.x, finalUVCoordinate), colorTo);
        meshBuilder.AddVertex(new Vector3(position.x + cos * offset, position.y + sin * offset, position.z), new Vector2(fillUVrect.xMax, finalUVCoordinate), colorTo);

        // Carries this point's angle, position, color and width into the next AddPoint.
        previousAngle = normalAngle;
        previousPoint = position;
        prevColor = colorTo;
        prevWidth = offset;

        pointIndex++;
	}
    
    /// <summary>
    /// Appends an axis-aligned square of side size centred on pos, e.g. size 2 puts the corners at
    /// pos ± 1. It uses the color field without alphaScaler and leaves the line state untouched.
    /// </summary>
    public void AddCornerCap(Vector3 pos, float size) {
        // Draw the triangles
        meshBuilder.AddTriangleOffset(0, 1, 2);
        meshBuilder.AddTriangleOffset(1, 3, 2);
        size *= 0.5f;
        meshBuilder.AddVertex(new Vector3(pos.x - size, pos.y + size, pos.z), new Vector2(cornerCapUVRect.x, cornerCapUVRect.y), color);
        meshBuilder.AddVertex(new Vector3(pos.x + size, pos.y + size, pos.z), new Vector2(cornerCapUVRect.xMax, cornerCapUVRect.y), color);
        meshBuilder.AddVertex(new Vector3(pos.x - size, pos.y - size, pos.z), new Vector2(cornerCapUVRect.x, cornerCapUVRect.yMax), color);
        meshBuilder.AddVertex(new Vector3(pos.x + size, pos.y - size, pos.z), new Vector2(cornerCapUVRect.xMax, cornerCapUVRect.yMax), color);
    }

    public float MaxAlpha
	{
		get
		{
			return _maxAlpha;
		}
		set
		{
			// Clamps the alpha of every vertex written so far to round(value × 255), e.g. 0.5
			// gives 128; because of Mathf.Min it can only lower alpha.
			_maxAlpha = value;
			var colors = meshBuilder.colors;
			var count = meshBuilder.CurrentVertex;
			for(var i = 0; i < count; i++)
			{
				var color = colors[i];
				color.a = (byte)Mathf.Min(color.a, Mathf.RoundToInt(value * byte.MaxValue));
				colors[i] = color;
			}
			meshBuilder.UpdateColors ();
		}
	}

    /// <summary>
    /// Pushes the built vertex data into the mesh and refreshes its bounds.
    /// </summary>
    public void Finish()
    {
        meshBuilder.UpdateMesh();
        meshBuilder.RecalculateBounds();
    }

    const float HALFPI = 0.5f*Mathf.PI;
    Vector3 previousPoint;
    float previousAngle;
    Color32 prevColor;
	float prevWidth;
	/// <summary>
	/// Counts the points added since StartNewLine; a corner wedge needs at least one earlier
	/// segment.
	/// </summary>
	int pointIndex;
	float uvAccumulator;
	public float uvDeltaPerSegment;
	public float uvStart;
}
