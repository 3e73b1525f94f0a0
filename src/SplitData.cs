/*
 * Holds one split line, its derived geometry and the record of what it changed. Init derives the
 * line, plane and vectors from two points and a camera origin and clears the outputs and flags, so
 * an instance can be reused. AreaManager.Split fills areaOutput, and Unsplit and DynamicSplitArea
 * read it back; cutOutput holds the mesh results and is exposed through forwarding properties.
 * GetLineAtZ projects the line to other depths from the camera origin, so side and distance tests
 * work away from z 0.
 */
using UnityEngine;

public class SplitData
{
	public Vector2 start;
	public Vector2 end;

    public bool wasFlipped;

    public Vector3 cameraOrigin;
	
	public Vector2 normal;
    public Vector2 tangent;
    public Vector2 center;
	public LineSegment splitLine;
	public Plane splitPlane;
    public Vector2 leftOffset;
    public Vector2 rightOffset;
    public Vector2 leftShift;
    public Vector2 rightShift;
    public Vector2 leftTangentShift;
    public Vector2 rightTangentShift;

	private Vector2 scaledDelta;

    public SplitAreaOutput areaOutput = new SplitAreaOutput();
    public SplitCutOutput cutOutput = new SplitCutOutput();

    public FastList<SplittableMesh> leftList
    {
        get
        {
            return cutOutput.leftList;
        }
    }

    public FastList<SplittableMesh> rightList
    {
        get
        {
            return cutOutput.rightList;
        }
    }

    public FastList<SplittableMesh> deactivatedMeshes
    {
        get
        {
            return cutOutput.deactivatedMeshes;
        }
    }

    public FastList<SplitMesh> createdMeshes
    {
        get
        {
            return cutOutput.createdMeshes;
        }
    }

    public SplitLineVisuals lineVisuals;
	
	public Vector3 lineVisualsCenter;

    /// <summary>
    /// normal is set to the unit direction from start to end, and splitLine runs 1500 units past
    /// each end; start (0,0) and end (2,0) give a line from (-1500,0) to (1502,0).
    /// </summary>
    public void Init(Vector2 start, Vector2 end, Vector3 cameraOrigin)
    {
        this.start = start;
        this.end = end;
        this.cameraOrigin = cameraOrigin;

        Vector2 delta = end - start;

        scaledDelta = delta.normalized * 1500f;

        splitLine = new LineSegment(start - scaledDelta, end + scaledDelta);
        // Plane through both endpoints at z 0 and the camera origin.
        splitPlane = new Plane(start, end, cameraOrigin);
        tangent = Util.GetTangent(start, end);
        normal = delta.normalized;
        center = (start + end) * 0.5f;

        cutOutput.Clear();
		areaOutput.Clear();
	    isUsed = false;
		locked = false;

        leftOffset = Vector2.zero;
        rightOffset = Vector2.zero;
        leftShift = Vector2.zero;
        rightShift = Vector2.zero;
        leftTangentShift = Vector2.zero;
        rightTangentShift = Vector2.zero;
    }

    /// <summary>
    /// Clears only the output lists; geometry, shifts and flags are reset by Init.
    /// </summary>
    public void PoolReset()
    {
        cutOutput.Clear();

        areaOutput.Clear();
    }

    public bool locked;

    public float time;

    public float ShiftDistance
    {
        get
        {
            return (leftShift - rightShift).magnitude;
        }
    }

    public Vector2 LeftShift
    {
        get
        {
            return leftShift;
        }
        set
        {
            leftShift = value;
        }
    }

    public Vector2 RightShift
    {
        get
        {
            return rightShift;
        }
        set
        {
            rightShift = value;
        }
    }

    public float TangentWidth
    {
        get
        {
            return (leftTangentShift - rightTangentShift).magnitude;
        }
    }

    public float TangentWidthSqr
    {
        get
        {
            return (leftTangentShift - rightTangentShift).sqrMagnitude;
        }
    }

    /// <summary>
    /// Signed length of the shift, with the sign taken from its dot product with normal; normal
    /// (1,0) and rightShift (-3,0) give -3, and Mathf.Sign counts 0 as positive.
    /// </summary>
    public float RightShiftFloat
    {
        get
        {
            return Mathf.Sign(Vector2.Dot(rightShift, normal)) * rightShift.magnitude;
        }
    }

    public float LeftShiftFloat
    {
        get
        {
            return Mathf.Sign(Vector2.Dot(leftShift, normal)) * leftShift.magnitude;
        }
    }

    /// <summary>
    /// With wasFlipped, start and end are swapped back.
    /// </summary>
    public Vector2 UnflippedStart
    {
        get
        {
            return wasFlipped ? end : start;
        }
    }

    public Vector2 UnflippedEnd
    {
        get
        {
            return wasFlipped ? start : end;
        }
    }

    public Vector2 UnflippedNormal
    {
        get
        {
            return (UnflippedEnd - UnflippedStart).normalized;
        }
    }

    private bool isUsed;
    public bool IsUsed
    {
        get
        {
            return isUsed;
        }
        set
        {
            isUsed = value;
        }
    }

    /// <summary>
    /// Moves each endpoint away from the camera in proportion to depth; with the camera at
    /// (0,0,-10) and z 5, dist is 0.5, so start (2,0) becomes (3,0), where the ray from the camera
    /// through (2,0,0) meets z 5.
    /// </summary>
    public LineSegment GetLineAtZ(float z)
    {
        if (z == 0)
        {
            return splitLine;
        }

        float dist = z / (0f - cameraOrigin.z);

        Vector2 newStart = new Vector2(start.x + (start.x - cameraOrigin.x) * dist,
                                       start.y + (start.y - cameraOrigin.y) * dist);

        Vector2 newEnd = new Vector2(end.x + (end.x - cameraOrigin.x) * dist,
                                     end.y + (end.y - cameraOrigin.y) * dist);

        return new LineSegment(newStart - scaledDelta, newEnd + scaledDelta);
    }

    /// <summary>
    /// Points at z 0 use the cached line; others are tested against the line projected to their
    /// depth.
    /// </summary>
    public bool GetSide(Vector3 pos)
    {
        if (pos.z == 0)
        {
            return splitLine.GetSide(pos);
        }

        return GetLineAtZ(pos.z).GetSide(pos);
    }

    public float DistanceToPoint(Vector3 pos)
    {
        if (pos.z == 0)
        {
            return splitLine.DistanceToPoint(pos);
        }

        return GetLineAtZ(pos.z).DistanceToPoint(pos);
    }
}

public class SplitCutOutput
{
	public FastList<SplittableMesh> deactivatedMeshes = new FastList<SplittableMesh>(128);
	public FastList<SplitMesh> createdMeshes = new FastList<SplitMesh>(128);
	public FastList<SplittableMesh> leftList = new FastList<SplittableMesh>(128);
	public FastList<SplittableMesh> rightList = new FastList<SplittableMesh>(128);
	public FastList<PhysicsCutter.OutputPoly> rejectedPhysicsAreas = new FastList<PhysicsCutter.OutputPoly>(8);
	public FastValueList<Vector2> snapPoints = new FastValueList<Vector2>(8);

	/// <summary>
	/// Rejected polygons go back to their pool before the list is cleared.
	/// </summary>
	public void Clear()
	{
		deactivatedMeshes.Clear();
		createdMeshes.Clear();
		leftList.Clear();
		rightList.Clear();
		foreach(PhysicsCutter.OutputPoly poly in rejectedPhysicsAreas)
		{
			poly.ReturnToPool();
		}
		rejectedPhysicsAreas.Clear();
		snapPoints.Clear();
	}
}

/// <summary>
/// Record of one split's effect on areas: originals disabled by cuts, pieces created and sub-areas
/// displaced to each side.
/// </summary>
public class SplitAreaOutput
{
	public FastList<BaseArea.SubArea> deactivatedAreas = new FastList<BaseArea.SubArea>(32);
	public FastList<BaseArea.SubArea> createdAreas = new FastList<BaseArea.SubArea>(32);
	public FastList<BaseArea.SubArea> leftList = new FastList<BaseArea.SubArea>(32);
	public FastList<BaseArea.SubArea> rightList = new FastList<BaseArea.SubArea>(32);
	
	public void Clear()
	{
		deactivatedAreas.Clear();
		createdAreas.Clear();
		leftList.Clear();
		rightList.Clear();
	}
}
