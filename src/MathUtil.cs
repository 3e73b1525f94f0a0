using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
#if ENABLE_IL2CPP
using Unity.IL2CPP.CompilerServices;
#endif

public class MathUtil
{
    public static Vector2 LerpV2Double(Vector2 start, Vector2 end, double percent)
    {
        double xd = (double)start.x + ((end.x - (double)start.x) * percent);
        double yd = (double)start.y + ((end.y - (double)start.y) * percent);
        return new Vector2((float)xd, (float)yd);
    }

    public static float RandomSign()
    {
        return UnityEngine.Random.value < 0.5f ? -1 : 1;
    }

    public static float FixVelo(float velocity)
    {
        if(float.IsNaN(velocity))
        {
            return 0.0f;
        }
        return velocity;
    }
    public static Vector3 FixVelo(Vector3 velocity)
    {
        velocity.x = FixVelo(velocity.x);
        velocity.y = FixVelo(velocity.y);
        velocity.z = FixVelo(velocity.z);
        return velocity;   
    }

    // via http://forum.unity3d.com/threads/detect-if-a-set-of-points-make-a-convex-or-a-concave.26513/
    public static bool IsConvex(IList<Vector2> points)
    {
        bool sign = false;
        int numPoints = points.Count;
        for (int i=0; i<numPoints; i++)
        {
            int dx1Index = (i == 0) ? (numPoints - 1) : i-1;
            int dx2Index = (i);
            int dy1Index = (i == numPoints - 1) ? (0) : i+1;
            float dx1 = points[dx2Index].x - points[dx1Index].x;
            float dy1 = points[dx2Index].y - points[dx1Index].y;
            float dx2 = points[dy1Index].x - points[dx2Index].x;
            float dy2 = points[dy1Index].y - points[dx2Index].y;
            float zcrossproduct = dx1 * dy2 - dx2 * dy1;

            bool currentSign = false;
            if (zcrossproduct >= 0)
            {
                currentSign = true;
            }
            else
            {
                currentSign = false;
            }

            if (i == 0)
            {
                sign = currentSign;
            }
            else
            {
                if (sign != currentSign)
                {
                    return false;
                }
            }            
        }
        return true;
    }

    public static Vector3 GetViewportIntersectionPoint(Vector3 start, Vector3 direction, Camera camera)
    {
        float furthestDistance = float.MaxValue;
        foreach (Plane cameraPlane in GeometryUtility.CalculateFrustumPlanes(camera))
        {
            float distance = 0.0f;
            if(cameraPlane.Raycast(new Ray(start, direction), out distance) &&
                distance < furthestDistance)
            {
                furthestDistance = distance;
            }
        }
        if (furthestDistance != float.MaxValue)
        {
            return start + (direction * furthestDistance);
        }
        Debug.Log("couldn't find a viewport intersection what the heck");
        return Vector3.zero;
    }

    /// <summary>
    /// Returns the closest point to some polygon formed by the given list of points in 2d space.
    /// via http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
    /// </summary>
    /// <param name="polygon"></param>
    /// <param name="p"></param>
    /// <returns></returns>
    public static Vector2 ClosestPointToPolygon2D(IList<Vector2> polygon, Vector2 p)
    {
        Vector2 result = p;
        float closestSquaredDistance = float.MaxValue;

        int count = polygon.Count;
        for (int m = 1; m <= count; ++m)
        {
            Vector2 p1 = polygon[m - 1];
            Vector2 p2 = polygon[m % count];

            Vector2 closest = LineSegment.ClosestPointOnLineSegment(p1, p2, p);

            float distance = (closest - p).SqrMagnitude();
            if (distance < closestSquaredDistance)
            {
                result = closest;
                closestSquaredDistance = distance;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the index of the polygon segment closest to the given point, or -1 for an empty polygon.
    /// </summary>
    public static int GetClosestSegmentInPolygon2D(IList<Vector2> polygon, Vector2 p)
    {
        float closestSquaredDistance = float.MaxValue;
        int closestSegment = -1;

        int count = polygon.Count;
        for (int m = 1; m <= count; ++m)
        {
            Vector2 closest = LineSegment.ClosestPointOnLineSegment(polygon[m - 1], polygon[m % count], p);

            float distance = (closest - p).SqrMagnitude();
            if (distance < closestSquaredDistance)
            {
                closestSquaredDistance = distance;
                closestSegment = m - 1;
            }
        }

        return closestSegment;
    }

    //http://stackoverflow.com/questions/11716268/point-in-polygon-algorithm
    public static bool PointInPolygon2D(Vector2[] polygon, Vector2 p)
    {
        if (polygon == null || polygon.Length < 3)
        {
            return false;
        }

        int j = polygon.Length;
        Vector2 prev = polygon[polygon.Length - 1];
        bool currentSign = prev.y >= p.y;  // true means "positive side of the ray"
        Vector2 current;
        bool inside = false;

        for (int i = 0; i < j; ++i)
        {
            current = polygon[i];

            bool newSign = current.y >= p.y;
            if(currentSign != newSign)
            {
                if ((current.y - p.y) * (prev.x - current.x) >= (current.x - p.x) * (prev.y - current.y) == newSign)
                {
                    inside = !inside;
                }
            }
            

            currentSign = newSign;
            prev = current;
        }
        return inside;
    }

    //http://docs.unity3d.com/ScriptReference/Vector3.Project.html
    public static Vector2 GetClosestPointOnLine(Vector2 aStart, Vector2 aEnd, Vector2 aPoint, bool aClamp)
    {
        Vector2 aToPoint = aPoint - aStart;
        Vector2 aToB = aEnd - aStart;
        float aToBMagSq = (aToB.x * aToB.x) +(aToB.y * aToB.y);
        float magnitude = (aToPoint.x * aToB.x) + (aToPoint.y * aToB.y);
        float val = magnitude / aToBMagSq;
        if (aClamp)
        {
            if (val < 0.0f)
            {
                val = 0.0f;
            }
            else if (val > 1.0f)
            {
                val = 1.0f;
            }
        }
        Vector2 result = aStart + (aToB * val);
        return result;
    }   
}
