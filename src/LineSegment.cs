using UnityEngine;

/// <summary>
/// A 2D segment from start to end; the static helpers take their endpoints as arguments.
/// </summary>
public struct LineSegment
{
    public Vector2 start;
    public Vector2 end;

    public LineSegment(Vector2 start, Vector2 end)
    {
        this.start = start;
        this.end = end;
    }

    public Plane CreatePlane()
    {
        return Util.CreatePlaneFromLine(start, end);
    }

    public float DistanceToPoint(Vector2 pt)
    {
        return DistanceToPoint(pt, start, end);
    }

    public Vector2 GetClosestPoint(Vector2 pt)
    {
        return ClosestPointOnLineSegment(start, end, pt);
    }

    public Vector2 GetClosestPointOnLine(Vector2 pt)
    {
        return ClosestPointOnLine(pt, start, end);
    }

    public bool Intersects(LineSegment line)
    {
        Vector2 trash = new Vector2();
        // Only the yes/no result is used; the intersection point goes to a throwaway value.
        return Util.IntersectLineSegmentsV2(line.start, line.end, start, end, ref trash);
    }

    public float AngleDegrees
    {
        get
        {
            return AngleRadians * Mathf.Rad2Deg;
        }
    }

    public float AngleRadians
    {
        get
        {
            // Angle measured from the +x axis, in the range -pi to pi; a zero-length segment gives
            // 0.
            return Mathf.Atan2(end.y - start.y, end.x - start.x);
        }
    }

    /// <summary>
    /// Distance to the infinite line through the points, not the segment; equal endpoints divide by
    /// zero and give NaN.
    /// </summary>
    public static float DistanceToPoint(Vector2 pt, Vector2 start, Vector2 end)
    {       
        Vector2 endStart = start - end;
        Vector2 startPoint = pt - start;
        float magnitude = ((startPoint.x * endStart.x) + (startPoint.y * endStart.y));
        float lineMagnitudeSqr = (endStart.x * endStart.x) + (endStart.y * endStart.y);
        // Projection parameter along start-to-end, left unclamped so points past either end still
        // measure to the line.
        float val = magnitude / lineMagnitudeSqr;
        Vector2 linePoint = start + val * endStart;

        return (pt - linePoint).magnitude;
    }

    //https://www.varsitytutors.com/hotmath/hotmath_help/topics/line-segment-intersection
    public static float MinimumDistanceToLineSegment(Vector2 v0, Vector2 v1, Vector2 p)
    {
        float segmentLength = Vector2.SqrMagnitude(v1 - v0); // i.e. |w-v|^2 ... avoid a sqrt
        // Exact zero test; a nearly degenerate segment still divides by a tiny length.
        if (segmentLength == 0.0f)
        {
            return Vector2.Distance(p, v0);   // v == w case
        }
        // Consider the line extending the segment, parameterized as v + t (w - v).
        // We find projection of point p onto the line. 
        // It falls where t = [(p-v) . (w-v)] / |w-v|^2
        // We clamp t from [0,1] to handle points outside the segment.
        float t = Vector2.Dot(p - v0, v1 - v0) / segmentLength;
        if (t < 0.0f)
        {
            return Vector2.Distance(p, v0); // Beyond the 'v' end of the segment
        }
        else if (t > 1.0f)
        {
            return Vector2.Distance(p, v1);  // Beyond the 'w' end of the segment
        }
        Vector2 projection = v0 + t * (v1 - v0);  // Projection falls on the segment
        return Vector2.Distance(p, projection);
    }

    //https://www.varsitytutors.com/hotmath/hotmath_help/topics/line-segment-intersection
    public static Vector2 ClosestPointOnLineSegment(Vector2 v0, Vector2 v1, Vector2 p)
    {
        float segmentLength = Vector2.SqrMagnitude(v1 - v0); // i.e. |w-v|^2 ... avoid a sqrt
        // A degenerate segment returns v0, so polygons with repeated vertices still yield a point.
        if (segmentLength == 0.0f) // segment is a point
        {
            return v0;   // v == w case
        }
        // Consider the line extending the segment, parameterized as v + t (w - v).
        // We find projection of point p onto the line. 
        // It falls where t = [(p-v) . (w-v)] / |w-v|^2
        // We clamp t from [0,1] to handle points outside the segment.
        float t = Vector2.Dot(p - v0, v1 - v0) / segmentLength;
        if (t < 0.0f)
        {
            return v0; // Beyond the 'v' end of the segment
        }
        else if (t > 1.0f)
        {
            return v1;  // Beyond the 'w' end of the segment
        }
        Vector2 projection = v0 + t * (v1 - v0);  // Projection falls on the segment
        return projection;
    }

    //https://www.varsitytutors.com/hotmath/hotmath_help/topics/line-segment-intersection
    public static Vector2 DirectionToLineSegment(Vector2 v0, Vector2 v1, Vector2 p)
    {
        float segmentLength = Vector2.SqrMagnitude(v1 - v0); // i.e. |w-v|^2 ... avoid a sqrt
        if (segmentLength == 0.0f) // segment is a point
        {
            // This branch alone returns an unnormalized vector whose length is the distance.
            return p - v0;   // v == w case
        }
        // Consider the line extending the segment, parameterized as v + t (w - v).
        // We find projection of point p onto the line. 
        // It falls where t = [(p-v) . (w-v)] / |w-v|^2
        // We clamp t from [0,1] to handle points outside the segment.
        float t = Vector2.Dot(p - v0, v1 - v0) / segmentLength;
        if (t < 0.0f)
        {
            // Normalizing a zero vector gives zero, so a point lying on the segment returns (0,0).
            return (p - v0).normalized; // Beyond the 'v' end of the segment
        }
        else if (t > 1.0f)
        {
            return (p - v1).normalized;  // Beyond the 'w' end of the segment
        }
        Vector2 projection = v0 + t * (v1 - v0);  // Projection falls on the segment

        return (p - projection).normalized;
    }

    /// <summary>
    /// taken from http://forum.unity3d.com/threads/how-do-i-check-if-i-m-in-front-behind-a-plane-partitioning-with-vector3-dot.31420/
    /// Determine which side of this line segment a point is on, works with points above or below a line
    /// </summary>
    /// <param name="testPos">Position to test</param>
    /// <returns>true if the point is on the ABOVE side, false otherwise</returns>
    public bool GetSide(Vector2 testPos)
    {
        // Sign of the 2D cross product; a point exactly on the line counts as false.
        return ((end.x - start.x) * (testPos.y - start.y) - (end.y - start.y) * (testPos.x - start.x)) > 0;
    }

    /// <summary>
    /// Only x and y are read; z is ignored.
    /// </summary>
    public bool GetSide(Vector3 testPos)
    {
        return ((end.x - start.x) * (testPos.y - start.y) - (end.y - start.y) * (testPos.x - start.x)) > 0;
    }

    public static Vector2 ClosestPointOnLine(Vector2 p, Vector2 p1, Vector2 p2)
    {
        float lineMag = (p2 - p1).sqrMagnitude;
        // p1 and p2 are probably the same point
        if (lineMag < float.Epsilon)
            return p1;
        // Consider the line extending the segment, parameterized as p1 + u * (p2 - p1).
        // We find projection of point p onto the line. 
        // It falls where u = [(p - p1) . (p2 - p1)] / |p2 - p1|²
        float u = (((p.x - p1.x) * (p2.x - p1.x)) + ((p.y - p1.y) * (p2.y - p1.y))) / lineMag;
        // u is not clamped, so the result can fall beyond either endpoint.
        return (Vector2)(p1 + ((p2 - p1) * u));
    }
}
