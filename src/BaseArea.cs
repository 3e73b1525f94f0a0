/*
 * Models a game region as a list of polygon sub-areas in the object's local space, each with its
 * own offset that splits move. While enabled, the area is registered with AreaManager. It counts
 * splits through OnSplit and OnUnsplit and calls SetEnabled when the count leaves or returns to
 * zero. Point, circle and closest-point queries move world positions into local space, subtract
 * each enabled sub-area's offset and test against its points. Subclasses change behaviour by
 * overriding SetEnabled and GetDefaultColor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AreaHelper))]
[SelectionBase]
public class BaseArea : MonoBehaviour
{
    [HideInInspector]
    public Transform xform;

    /// <summary>
    /// World position the area returns to when DynamicSplitArea rebuilds it; set in Awake and again
    /// by DynamicResplit.
    /// </summary>
    [System.NonSerialized]
    public Vector3 unsplitPosition;

    public PolygonCollider2D shape;

    /// <summary>
    /// Number of OnSplit calls not yet matched by OnUnsplit.
    /// </summary>
    protected int numSplits;

    [HideInInspector]
    public List<SubArea> subAreas = new List<SubArea>();

    protected bool _isEnabled = true;

    #region Classes and Structures
    /// <summary>
    /// One polygon piece of an area; points are in the parent's local space, and offset is a
    /// local-space shift that splits push and pop through offsetHistory.
    /// </summary>
    [System.Serializable]
    public class SubArea
    {
        public Transform xform;
        public BaseArea parent;
        
        public Vector2 boundingCircleCenter;
        public float boundingCircleRadius;
        
        public List<Vector2> points = new List<Vector2>();

        public Vector3 offset = Vector3.zero;
        public bool enabled = true;
        public List<Vector2> offsetHistory = new List<Vector2>();

        /// <summary>
        /// Top of the offset history, or zero when nothing has been pushed.
        /// </summary>
        public Vector2 PreviousOffset
        {
            get
            {
                if (offsetHistory.Count > 0)
                {
                    return offsetHistory[offsetHistory.Count - 1];
                }
                else
                {
                    return Vector2.zero;
                }
            }
        }

        public Vector3 Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        /// <summary>
        /// Turns a world-space delta into a local direction, so scale affects it but position does
        /// not; with scale 2, a delta of (4,0,0) adds (2,0,0).
        /// </summary>
        public void ApplyOffset(Vector3 offset)
        {
            this.offset += xform.InverseTransformVector(offset);
        }
    }
    #endregion

    #region Init
    /// <summary>
    /// Caches the transform, records the start position and finds or adds the collider; an empty
    /// subAreas list only produces a warning.
    /// </summary>
    protected virtual void Awake()
    {
        xform = transform;
        unsplitPosition = transform.position;

        if (shape == null)
        {
            shape = GetComponent<PolygonCollider2D>();
            if (shape == null)
            {
                shape = gameObject.AddComponent<PolygonCollider2D>();
            }
        }

        if (subAreas.Count == 0)
        {
            Debug.LogWarning("BaseArea has no data. Needs to be rebuilt.", this);
        }
    }
    #endregion

    /// <summary>
    /// Together with OnDisable, this keeps AreaManager's lists matching the set of enabled areas.
    /// </summary>
    void OnEnable()
    {
        AreaManager.Instance.Register(this);
    }

    void OnDisable()
    {
        AreaManager.Instance.Unregister(this);
    }

    [ContextMenu("Dynamic Resplit")]
    public void DynamicResplit()
    {
        unsplitPosition = xform.position;
        AreaManager.Instance.DynamicSplitArea(this);
    }

    /// <summary>
    /// Only the first split, taking the count from 0 to 1, disables the area; later splits only add
    /// to the count.
    /// </summary>
    public virtual void OnSplit(SplitData data)
    {
        numSplits++;
        if (numSplits == 1)
        {
            SetEnabled(false);
        }
    }

    /// <summary>
    /// The area is re-enabled only when the count gets back to zero.
    /// </summary>
    public virtual void OnUnsplit(SplitData data)
    {
        numSplits--;
        if (numSplits == 0)
        {
            SetEnabled(true);
        }
    }

    protected virtual void SetEnabled(bool val)
    {
        _isEnabled = val;
    }

    public void ResetSplitCount()
    {
        numSplits = 0;
        SetEnabled(true);
    }

    /// <summary>
    /// Disabled sub-areas, such as originals that were cut, are skipped; each remaining sub-area is
    /// tested at the local point minus its offset.
    /// </summary>
    public bool IsPointInside(Vector3 testPos)
    {
        testPos = xform.InverseTransformPoint(testPos);

        for (int i = 0; i < subAreas.Count; i++)
        {
            SubArea subArea = subAreas[i];
            if (!subArea.enabled)
                continue;
            if (IsPointInsideSubArea(testPos - subArea.offset, subArea))
                return true;
        }
        return false;
    }

    /// <summary>
    /// The point test comes first because the edge test alone misses a circle lying wholly inside a
    /// sub-area.
    /// </summary>
    public bool IsCircleTouching(Vector3 testPos, float radius)
    {
        testPos = xform.InverseTransformPoint(testPos);

        for (int i = 0; i < subAreas.Count; i++)
        {
            SubArea subArea = subAreas[i];
            Vector3 pos = testPos - subArea.offset;
            if (!subArea.enabled)
                continue;
            if (IsPointInsideSubArea(pos, subArea))
                return true;
            if (IsCircleTouchingSubArea(pos, radius, subArea))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Walks every edge, starting with the closing edge from the last point to the first, and is
    /// true when any edge lies closer than radius; a radius of zero or less is never touching.
    /// </summary>
    public bool IsCircleTouchingSubArea(Vector2 testPos, float radius, SubArea area)
    {
        float leastDist = float.MaxValue;
        Vector2 p1 = area.points[area.points.Count-1];
        for (int i = 0; i < area.points.Count; i++)
        {
            Vector2 p2 = area.points[i];
            leastDist = LineSegment.MinimumDistanceToLineSegment(p1, p2, testPos);
            if (leastDist < radius)
            {
                return true;
            }
            p1 = p2;
        }
        return false;
    }

    /// <summary>
    /// Inside means the cross product is negative for every edge, meaning the point is right of
    /// each edge of a convex, clockwise polygon; for the square (0,0),(0,1),(1,1),(1,0), the point
    /// (0.5,0.5) gives -0.5 on each edge, and a point on an edge gives 0, which counts as outside.
    /// </summary>
    public bool IsPointInsideSubArea(Vector3 testPos, SubArea area)
    {
        Vector2 oldPoint = area.points[area.points.Count - 1];

        for (int i = 0; i < area.points.Count; i++)
        {
            Vector2 newPoint = area.points[i];

            // Repeated points form a zero-length edge whose cross product is 0, which would
            // wrongly reject every point.
            if (oldPoint == newPoint) continue;

            float x1 = newPoint.x - oldPoint.x;
            float y1 = newPoint.y - oldPoint.y;

            bool val = (x1 * (testPos.y - oldPoint.y) - y1 * (testPos.x - oldPoint.x)) < 0;

            if (!val)
                return false;

            oldPoint = newPoint;
        }
        return true;
    }

    /// <summary>
    /// Keeps the enabled sub-area point with the smallest squared distance, adds that sub-area's
    /// offset back and returns it in world space; with no enabled sub-area, the input point comes
    /// back through the local-space round trip.
    /// </summary>
    public Vector2 GetClosestPointToArea(Vector2 point)
    {
        Vector2 localPoint = xform.InverseTransformPoint(point);
        Vector2 closestPoint = localPoint;
        float leastDist = float.MaxValue;

        for (int i = 0; i < subAreas.Count; i++)
        {
            SubArea subArea = subAreas[i];
            if (!subArea.enabled)
                continue;
            Vector2 localPoint2 = localPoint - (Vector2)subArea.offset;
            Vector2 closestPoint2 = MathUtil.ClosestPointToPolygon2D(subArea.points, localPoint2);
            float dist = Vector2.SqrMagnitude(closestPoint2 - localPoint2);
            if (dist < leastDist)
            {
                closestPoint = closestPoint2 + (Vector2)subArea.offset;
                leastDist = dist;
            }
        }

        return xform.TransformPoint(closestPoint);
    }

    #region Gizmos
    public virtual void OnDrawGizmosSelected()
    {

    }

    protected virtual Color GetDefaultColor()
    {
        return Color.white;
    }
    #endregion

    #region Helper Functions
    SubArea CreateSubArea(IList<Vector2> points)
    {
        SubArea subArea = new SubArea();

        subArea.xform = transform;
        subArea.parent = this;
        subArea.points.AddRange(points);
        subArea.enabled = true;
        CalculateBounds(subArea);
        subAreas.Add(subArea);

        return subArea;
    }

    /// <summary>
    /// Takes the axis-aligned box around the points and uses half its diagonal as the radius, so
    /// the circle holds every point; points spanning (0,0) to (4,3) give center (2,1.5) and radius
    /// 2.5. There must be at least one point.
    /// </summary>
    public static void CalculateBounds(SubArea area)
    {
        Bounds bounds = new Bounds(area.points[0], Vector3.zero);
        for (int i = 0; i < area.points.Count; i++)
        {
            bounds.Encapsulate(area.points[i]);
        }
        area.boundingCircleCenter = bounds.center;
        area.boundingCircleRadius = (bounds.max - bounds.min).magnitude * 0.5f;
    }
    #endregion

    /// <summary>
    /// Draws only enabled sub-areas, each shifted by its own offset.
    /// </summary>
    public void DebugDraw(Color color)
    {
        for (int i = 0; i < subAreas.Count; i++)
        {
            if (subAreas[i].enabled)
            {
                DebugUtil.DebugDrawLineList(subAreas[i].points, transform, color, 0.0f, (Vector2)subAreas[i].offset);
            }
        }
    }

    #region Context Menu
    [ContextMenu("Debug Draw")]
    protected void _DebugDraw()
    {
        DebugDraw(Color.white);

        foreach (SubArea subArea in subAreas)
        {
            DebugUtil.DebugDrawCircle(subArea.xform.TransformPoint(subArea.boundingCircleCenter), subArea.boundingCircleRadius, Color.red, 5f, false);
        }
    }

    [ContextMenu("Debug Info")]
    protected void _DebugInfo()
    {
        Debug.Log("SubArea Count: " + subAreas.Count + "   Num Splits: " + numSplits);
        int i = 1;
        foreach (SubArea subArea in subAreas)
        {
            Debug.Log("SubArea " + i + " offset: " + subArea.offset.x + " " + subArea.offset.y + " " + subArea.offset.z + "   numOffsetHistories: " + subArea.offsetHistory.Count);
            i++;
        }
    }
    #endregion
}
