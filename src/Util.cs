/*
 * Static geometry helpers on Unity types: centroids, polygon area, tangents, a plane through a
 * line, segment and line intersection tests, and an in-place sort for intersection points. The
 * collider-based methods average the collider's local points and then move the result to world
 * space through its transform. The intersection methods solve the same two-line parametric system
 * in x and y only, and differ in precision, in output type and in whether the segment range is
 * checked. Apart from the two layer fields, the class holds no state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Various utility methods for geometry and shapes
/// </summary>
public class Util
{
    /// <summary>
    /// NameToLayer runs once, when the class is first initialized, and yields -1 if no layer has
    /// that name.
    /// </summary>
    public static int DYNAMIC_LAYER = LayerMask.NameToLayer("Dynamic");
    /// <summary>
    /// Shifting 1 by the layer number gives a mask with only that layer's bit set, for example
    /// layer 8 gives 256.
    /// </summary>
    public static int DYNAMIC_LAYER_BIT = 1 << LayerMask.NameToLayer("Dynamic");

    public static Vector2 GetTangent(Vector2 start, Vector2 end)
    {
        // Turns the direction a quarter turn counterclockwise and then normalizes it: start (0,0)
        // and end (2,0) give (0,2), then (0,1).
        Vector2 result = new Vector2(-(end.y - start.y), end.x - start.x);
        return result.normalized;
    }

    public static Vector2 Perpendicular(Vector2 pt)
    {
        // Same quarter turn without normalizing, so the length is kept: (3,1) becomes (-1,3).
        return new Vector2(-pt.y, pt.x);
    }

    // Draws a cross marker at a given position
    public static void DrawDebugPoint(Vector3 pt, Color color, float duration = 1f, float size = 0.2f)
    {
        // Each of the three axis lines runs from -size to +size around pt and stays visible for
        // duration seconds.
        float l = size;
        Debug.DrawLine(pt + new Vector3(-l, 0, 0), pt + new Vector3(l, 0, 0), color, duration);
        Debug.DrawLine(pt + new Vector3(0, -l, 0), pt + new Vector3(0, l, 0), color, duration);
        Debug.DrawLine(pt + new Vector3(0, 0, -l), pt + new Vector3(0, 0, l), color, duration);
    }

    public static List<Vector2> CalculateClockwisePointList(PolygonCollider2D collider, List<Vector2> list)
    {
        // sort the points by their angle around the centroid
        Vector3 centroid = CalculateCentroid(collider.points);
        // Collider points are local, so the centroid is moved to world space and the list entries
        // are compared as world-space points.
        centroid = collider.transform.TransformPoint(centroid);
        // Sorts the caller's list in place by ascending Atan2 angle, which runs from -π to π, and
        // returns that same list instance.
        list.Sort((a, b) =>
        {
            var aPhi = Mathf.Atan2(a.y - centroid.y, a.x - centroid.x);
            var bPhi = Mathf.Atan2(b.y - centroid.y, b.x - centroid.x);
            return aPhi < bPhi ? -1 : 1;
        });
        return list;
    }

    public static Plane CreatePlaneFromLine(Vector3 lineStart, Vector3 lineEnd)
    {
        // The normal is perpendicular to both the line and Vector3.forward, so the plane holds the
        // line and extends along z; the line from (0,0,0) to (1,0,0) gives normal (0,1,0).
        Plane p = new Plane(Vector3.Cross((lineStart - lineEnd).normalized, Vector3.forward), lineStart);

        return p;
    }

    public static Vector3 CalculateCentroid(IList<Vector2> points)
    {
        Vector2 center;
        center = new Vector2();
        foreach (var p in points)
        {
            center.x += p.x;
            center.y += p.y;
        }
        // An empty list divides 0 by 0, so each component comes out as NaN.
        center.x /= points.Count;
        center.y /= points.Count;

        return new Vector3(center.x, center.y,0);
    }

    public static Vector3 CalculateCentroid(List<Vector3> points)
    {
        Vector3 center;
        center = new Vector3();
        foreach (var p in points)
        {
            center.x += p.x;
            center.y += p.y;
            center.z += p.z;
        }
        center.x /= points.Count;
        center.y /= points.Count;
        center.z /= points.Count;

        return new Vector3(center.x, center.y, center.z);
    }

    public static Vector3 CalculateCentroid(Vector3 v0, Vector3 v1, Vector3 v2)
    {
        return new Vector3((v0.x + v1.x + v2.x) / 3.0f, (v0.y + v1.y + v2.y) / 3.0f,
            (v0.z + v1.z + v2.z) / 3.0f);
    }

    public static Vector3 GetPolygonCentroid(PolygonCollider2D polygon)
    {
        // This is the plain average of the vertices, not the area-weighted centroid, so vertices
        // bunched on one side pull it toward that side.
        Vector3 centroid = CalculateCentroid(polygon.points);
        
        centroid = polygon.transform.TransformPoint(centroid);
        return centroid;
    }

    public static float GetPolygonArea(Vector2[] polyPoints)
    {
        // Wraps the array so that both overloads share one summing loop.
        return GetPolygonArea(new FastValueList<Vector2>(polyPoints));
    }

    public static float GetPolygonArea(FastValueList<Vector2> polyPoints)
    {
        // a polygon needs at least three points to have an area
        if (polyPoints.Count <= 2)
        {
            return 0.0f;
        }

        float area = 0;
        // Sums signed trapezoids under each edge, with the last vertex wrapping back to the first;
        // the unit square (0,0),(1,0),(1,1),(0,1) sums to -1, and Abs turns it into 1 whichever
        // winding is used.
        for (int i = 0; i < polyPoints.Count; i++)
        {
            Vector2 v0 = polyPoints[i];
            Vector2 v1 = polyPoints[(i + 1) % polyPoints.Count];

            float a = v1.x - v0.x;
            float h = (v0.y + v1.y) * 0.5f;

            area += h * a;
        }

        return Mathf.Abs(area);
    }

    /// <summary>
    /// Given two lines return the intersection
    /// This version only returns the first result
    /// </summary>
    /// <param name="lineOneStart"></param>
    /// <param name="lineOneEnd"></param>
    /// <param name="lineTwoStart"></param>
    /// <param name="lineTwoEnd"></param>
    /// <param name="result">Variable used to store out the initial value</param>
    /// <returns></returns>
    public static bool IntersectLineSegments(Vector3 lineOneStart, Vector3 lineOneEnd, Vector3 lineTwoStart, Vector3 lineTwoEnd, ref Vector3 result)
    {
        // Solves lineOneStart + t2 * s1 = lineTwoStart + t1 * s2 in x and y only; z is ignored,
        // and result.z keeps whatever value the caller passed in.
        var sx1 = lineOneEnd.x - lineOneStart.x;
        var sy1 = lineOneEnd.y - lineOneStart.y;

        var sx2 = lineTwoEnd.x - lineTwoStart.x;
        var sy2 = lineTwoEnd.y - lineTwoStart.y;

        var cx2cx1 = lineOneStart.x - lineTwoStart.x;
        var cy2cy1 = lineOneStart.y - lineTwoStart.y;

        // Parallel or collinear segments make the denominator 0, which gives infinity or NaN, and
        // both fail the range test below. Example: (0,0)-(2,0) against (1,-1)-(1,1) gives t1 = t2
        // = 0.5 and result (1,0).
        var t1 = (-sy1 * cx2cx1 + sx1 * cy2cy1) / (-sx2 * sy1 + sx1 * sy2);
        var t2 = (sx2 * cy2cy1 - sy2 * cx2cx1) / (-sx2 * sy1 + sx1 * sy2);

        // Both parameters within 0 to 1 means the point lies on both segments, endpoints included;
        // on false, result is left untouched.
        if (t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1)
        {
            // lines intersect
            result.x = lineOneStart.x + t2 * sx1;
            result.y = lineOneStart.y + t2 * sy1;
            return true;
        }

        return false;
    }

    public static bool IntersectLineSegmentsDouble(
        double sx1, double sy1,
        double ex1, double ey1,
        double sx2, double sy2,
        double ex2, double ey2,
        out double intersectX, out double intersectY)
    {
        // Same parametric solve in double precision; on a miss both outputs are set to 0, so
        // callers must check the return value rather than the coordinates.
        var sx = ex1 - sx1;
        var sy = ey1 - sy1;

        var sxx = ex2 - sx2;
        var syy = ey2 - sy2;

        var cx2cx1 = sx1 - sx2;
        var cy2cy1 = sy1 - sy2;

        var t1 = (-sy * cx2cx1 + sx * cy2cy1) / (-sxx * sy + sx * syy);
        var t2 = (sxx * cy2cy1 - syy * cx2cx1) / (-sxx * sy + sx * syy);

        if (t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1)
        {
            // lines intersect
            intersectX = sx1 + t2 * sx;
            intersectY = sy1 + t2 * sy;
            return true;
        }

        intersectX = 0;
        intersectY = 0;

        return false;
    }

    /// <summary>
    /// Given two lines return the intersection
    /// This version only returns the first result
    /// </summary>
    /// <param name="lineOneStart"></param>
    /// <param name="lineOneEnd"></param>
    /// <param name="lineTwoStart"></param>
    /// <param name="lineTwoEnd"></param>
    /// <param name="result">Variable used to store out the initial value</param>
    /// <returns></returns>
    public static bool IntersectLineSegmentsV2(Vector2 lineOneStart, Vector2 lineOneEnd, Vector2 lineTwoStart, Vector2 lineTwoEnd, ref Vector2 result)
    {
        // Vector2 form of IntersectLineSegments, with the same math, and result is again left
        // untouched on a miss.
        var sx1 = lineOneEnd.x - lineOneStart.x;
        var sy1 = lineOneEnd.y - lineOneStart.y;

        var sx2 = lineTwoEnd.x - lineTwoStart.x;
        var sy2 = lineTwoEnd.y - lineTwoStart.y;

        var cx2cx1 = lineOneStart.x - lineTwoStart.x;
        var cy2cy1 = lineOneStart.y - lineTwoStart.y;

        var t1 = (-sy1 * cx2cx1 + sx1 * cy2cy1) / (-sx2 * sy1 + sx1 * sy2);
        var t2 = (sx2 * cy2cy1 - sy2 * cx2cx1) / (-sx2 * sy1 + sx1 * sy2);

        if (t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1)
        {
            // lines intersect
            result.x = lineOneStart.x + t2 * sx1;
            result.y = lineOneStart.y + t2 * sy1;
            return true;
        }

        return false;
    }

    public static bool DoLinesIntersect(Vector2 lineOneStart, Vector2 lineOneEnd, Vector2 lineTwoStart, Vector2 lineTwoEnd, ref Vector2 result)
    {
        float x1 = lineOneStart.x;
        float y1 = lineOneStart.y;
        float x2 = lineOneEnd.x;
        float y2 = lineOneEnd.y;

        float x3 = lineTwoStart.x;
        float y3 = lineTwoStart.y;
        float x4 = lineTwoEnd.x;
        float y4 = lineTwoEnd.y;

        // Treats both inputs as infinite lines: only an exactly zero denominator returns false, so
        // nearly parallel lines give points far away.
        float denominator = ((y4 - y3) * (x2 - x1)) - ((x4 - x3) * (y2 - y1));
        // uA is the position along line one; lines (0,0)-(1,0) and (3,-1)-(3,1) give uA = 3 and
        // result (3,0), outside the first segment.
        float uANumerator = ((x4 - x3) * (y1 - y3)) - ((y4 - y3) * (x1 - x3));

        // Make sure the denominator is non-zero, if not the lines are parallel
        if (denominator == 0)
            return false;

        // Calculate the distance to intersection point
        float uA = (uANumerator / denominator);

        // Calculate the x,y coordinate point of interection.
        result.x = x1 + (uA * (x2 - x1));
        result.y = y1 + (uA * (y2 - y1));

        return true;
    }

    public static void InsertionSortIntersections(FastValueList<Vector2> list)
    {
        // Works directly on the backing array over the first list.length entries; lengths 0 and 1
        // skip the loops entirely.
        Vector2[] a = list.array;

        int n = list.length - 1;
        for (int j = 0; j < n; j++)
        {
            // The inner pass never stops early, so each step walks back to index 0 and the cost is
            // quadratic even for input that is already sorted.
            for (int i = j + 1; i > 0; i--)
            {
                // A positive sorter result swaps the pair, so the list ends with higher y first
                // and, for equal y, higher x first: (0,1),(0,3) becomes (0,3),(0,1).
                if (IntersectionSorter(a[i - 1], a[i]) > 0)
                {
                    Vector2 temp = a[i - 1];
                    a[i - 1] = a[i];
                    a[i] = temp;
                }
            }
        }
    }

    private static int IntersectionSorter(Vector2 a, Vector2 b)
    {
        // Returns the sign of b.y - a.y, and falls back to b.x - a.x only when the y values are
        // exactly equal.
        float y = b.y - a.y;
        if (y == 0)
        {
            y = (b.x - a.x);
        }
        return (y < 0) ? -1 : ((y > 0) ? 1 : 0);
    }
}
