using System.Linq;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using System.Collections.Generic;
using System;
using LibTessDotNet;

[Il2CppSetOption(Option.NullChecks, false)]
public class PhysicsCutter {

    public static bool ENABLE_VALIDATION = true;
    public static bool ENABLE_SLIVERS = true;
    public static bool ENABLE_SNAP_POINTS = true;
    private static PolygonOutput _polygonCutOutput       = new PolygonOutput();
    private static ConcavePolygonOutput _concavePolygonCutOutput = new ConcavePolygonOutput();

    public class OutputPoly
    {
        public bool side;
        public FastValueList<Vector2> points = new FastValueList<Vector2>(32);
        public FastValueList<int> intersectionIndices = new FastValueList<int>(16);

        public void Clear()
        {
            points.Clear();
            intersectionIndices.Clear();
            side = false;
        }

        public static OutputPoly Get()
        {
            return GlobalPools.outputPolys.GetObject();
        }

        public void ReturnToPool()
        {
            Clear();
            GlobalPools.outputPolys.PutObject(this);
        }
    }

    public class PolygonOutput {
        public FastValueList<Vector2> left  = new FastValueList<Vector2>(128);
        public FastValueList<Vector2> right = new FastValueList<Vector2>(128);
        public void Clear() {
            left.Clear();
            right.Clear();
        }
    }

    public class ConcavePolygonOutput {
        // output polys are sorted into left and right by which side of the cut line they lie on.

        public FastList<OutputPoly> left = new FastList<OutputPoly>(8);
        public FastList<OutputPoly> right = new FastList<OutputPoly>(8);
        public FastValueList<Vector2> intersectionPoints = new FastValueList<Vector2>(16);
        public FastList<OutputPoly> rejectedAreas = new FastList<OutputPoly>(4);
        public void Clear()
        {
            foreach (var o in left)
            {
                o.ReturnToPool();
            }
            
            foreach (var o in right)
            {
                o.ReturnToPool();
            }
            
            left.Clear();
            right.Clear();
            intersectionPoints.Clear();
            rejectedAreas.Clear();
        }
    }

    public static ConcavePolygonOutput CutPhysics(SplittableMesh parent, Vector2 cutPointOne, Vector2 cutPointTwo, Cutter.Output output) {
        bool solidPhysics = parent.solidPhysics;
        _concavePolygonCutOutput.Clear();
        bool generateSnapPoints = parent.rootSplittableMesh.canPhysicsSnap && ENABLE_SNAP_POINTS;

        for (int physicsIndex = 0; physicsIndex < parent.NumActivePhysics; physicsIndex++)
        {
            if (solidPhysics)
            {
                CutConcavePolygon(parent.GetPhysics(physicsIndex), cutPointOne, cutPointTwo, solidPhysics, _concavePolygonCutOutput, output, parent.transform, generateSnapPoints);
            }
            else
            {
                CutNONSOLIDConcavePolygon(parent.GetPhysics(physicsIndex), cutPointOne, cutPointTwo, solidPhysics, _concavePolygonCutOutput, output, parent.transform);
            }
        }

        if (ENABLE_VALIDATION)
        {
            ValidatePolygons(_concavePolygonCutOutput.left, parent);
            ValidatePolygons(_concavePolygonCutOutput.right, parent);
        }

        return _concavePolygonCutOutput;
    }
    
    public static void ValidatePolygons(FastList<OutputPoly> polygonList, SplittableMesh parentMesh)
    {
        for (int i = 0; i < polygonList.Count; i++)
        {
            OutputPoly poly = polygonList[i];

            if (!ValidatePoly(poly, parentMesh))
            {
                polygonList.RemoveAt(i);
                i--;
            }
        }
    }
    
    public static bool ValidatePoly(OutputPoly poly, SplittableMesh parentMesh)
    {
        int numPoints = poly.points.Count;

        if (parentMesh.solidPhysics)
        {
            if (numPoints < 3)
            {
                Debug.LogError("Rejecting poly because it only has " + numPoints + " points");
                poly.ReturnToPool();
                return false;
            }

            if (parentMesh.validateChildPhysics)
            {
                float minArea = Globals.instance.minimumPhysicsPolyArea;

                if (minArea > 0)
                {
                    if (Util.GetPolygonArea(poly.points) < minArea)
                    {
                        TransformPolyToUnsplitSpace(poly, parentMesh.xform);
                        _concavePolygonCutOutput.rejectedAreas.Add(poly);
                        return false;
                    }
                }
            }
        }
        else
        {
            if (numPoints < 2)
            {
                Debug.LogError("Rejecting poly because it only has " + numPoints + " points");
                poly.ReturnToPool();
                return false;
            }
        }

        return true;
    }
    
    private static void TransformPolyToUnsplitSpace(OutputPoly poly, Transform xform)
    {
        for (int i = 0; i < poly.points.length; i++)
        {
            poly.points[i] = xform.TransformPoint(poly.points[i]);
        }

        Vector3 centroid = Util.CalculateCentroid(poly.points);
        Vector3 unsplittableCentroid = GameController.instance.splitManager.GetUnsplitPosition(centroid);

        Vector2 shift = unsplittableCentroid - centroid;

        for (int i = 0; i < poly.points.length; i++)
        {
            poly.points[i] += shift;
        }
    }

    public static void CutPolygon(IList<Vector2> points, Vector2 cutPointOne, Vector2 cutPointTwo, bool solidObject, PolygonOutput output) {
        FastValueList<Vector2> leftPoly  = output.left;
        FastValueList<Vector2> rightPoly = output.right;

        Vector2 cutVector   = new Vector2();
        Vector2 prevPoint   = points[points.Count - 1];
        bool previousSide   = Cutter.GetSide(cutPointOne, cutPointTwo, prevPoint);
        
        for (int i = 0; i < points.Count; i++) {
            var currentPoint = points[i];
            var currentSide  = Cutter.GetSide(cutPointOne, cutPointTwo, currentPoint);

            if (currentSide != previousSide) {       
                if (Util.IntersectLineSegmentsV2(prevPoint, currentPoint, cutPointOne, cutPointTwo, ref cutVector)) {
                    leftPoly.Add(cutVector); rightPoly.Add(cutVector);
                }
                else {
                    Debug.LogError("Did not intersect for some reason!");
                }
            }

            if (currentSide) rightPoly.Add(currentPoint);
            else             leftPoly .Add(currentPoint);
            
            prevPoint    = currentPoint;
            previousSide = currentSide;
        }

        if (solidObject) {
            if (leftPoly.Count  > 0 && leftPoly [0] != leftPoly [leftPoly.Count  - 1]) leftPoly.Add(leftPoly[0]);
            if (rightPoly.Count > 0 && rightPoly[0] != rightPoly[rightPoly.Count - 1]) rightPoly.Add(rightPoly[0]);
        }
    }
    
    private static FastList<OutputPoly> outputPolygons =
        new FastList<OutputPoly>(16);
    private static FastValueList<Vector2> intersections =
        new FastValueList<Vector2>(16);
    private static FastList<OutputPoly> pendingCrossbacks =
        new FastList<OutputPoly>(16);

    public static void CutConcavePolygon(IList<Vector2> points, Vector2 cutPointOne, Vector2 cutPointTwo, bool solidObject, ConcavePolygonOutput output, Cutter.Output cutterOutput, Transform xform, bool generateSnapPoints = false) {
        outputPolygons.Clear();
        intersections.Clear();
        pendingCrossbacks.Clear();
        
        Vector2 cutVector = new Vector2();
        var prevPoint      = points[points.Count - 1];
        
        for (int i = 0; i < points.Count; i++) {
            var currentPoint = points[i];

            if (Util.IntersectLineSegmentsV2(prevPoint, currentPoint, cutPointOne, cutPointTwo, ref cutVector)) {
                intersections.Add(cutVector);
                pendingCrossbacks.Add(null);
            }
            
            prevPoint = currentPoint;
        }
        
        // An odd number of intersections can't be paired up, so fall back on the NONSOLID cut.
        if (intersections.Count % 2 == 1) { 
            Debug.Log("Uneven number of intersections !! SOLID cutter falling back on NONSOLID.");
            CutNONSOLIDConcavePolygon(points, cutPointOne, cutPointTwo, false, output, cutterOutput, xform);  
            return;
        }

        Util.InsertionSortIntersections(intersections);

        var currentPoly = OutputPoly.Get();
        outputPolygons.Add(currentPoly);

        bool previousSide = currentPoly.side = Cutter.GetSide(cutPointOne, cutPointTwo, points[0]);

        

        for (int i = 0; i < points.Count; i += 1) {
            var currentPoint        = points[i];
            Vector2 nextPoint       = points[(i + 1) % points.Count];

            currentPoly.points.Add(currentPoint);
            
            if (Util.IntersectLineSegmentsV2(currentPoint, nextPoint, cutPointOne, cutPointTwo, ref cutVector)) {
                currentPoly.points.Add(cutVector);

                int intIndex = -1;
                var pairPoint = GetPairPoint(cutVector, intersections, out intIndex);
                currentPoly.points.Add(pairPoint);
                
                currentPoly.intersectionIndices.Add(currentPoly.points.Count - 2);
                
                    if (pendingCrossbacks[intIndex] != null)
                    {
                        currentPoly  = pendingCrossbacks[intIndex];
                        previousSide = currentPoly.side;
                    }
                    else
                    {
                        pendingCrossbacks[intIndex] = currentPoly;
                        
                        currentPoly = OutputPoly.Get();
                        currentPoly.side = !previousSide;
                        outputPolygons.Add(currentPoly);
                    
                        currentPoly.points.Add(cutVector);
                        
                        previousSide = !previousSide;
                    }

                if (generateSnapPoints)
                {
                    var dirToNext = (nextPoint - currentPoint).normalized;
                    if (dirToNext.x > 0 && Mathf.Abs(dirToNext.y) < 0.5f)
                    {
                        Vector2 snapPoint = xform.TransformPoint(cutVector);
                        cutterOutput.snapPoints.Add(snapPoint);
                    }
                }
            }
        }

        for (int j = 0; j < outputPolygons.Count; j++)
        {
            var poly = outputPolygons[j];
            var listToAddTo = poly.side ? output.right : output.left;
            listToAddTo.Add(poly);
            if (Globals.instance.enableSliverElimination && ENABLE_SLIVERS)
            {
                for (int k = 0; k < poly.intersectionIndices.Count; k++)
                {
                    int fixPtIndex = poly.intersectionIndices[k];
                    Vector2 fixPt = poly.points[fixPtIndex];
                    Vector2 prevFixPt = poly.points[fixPtIndex+1];

                    var prevIndex = fixPtIndex > 0 ? fixPtIndex - 1 : poly.points.Count - 1;
                    var nextIndex = (fixPtIndex + 2 == poly.points.Count) ? 1 : (fixPtIndex + 2) % poly.points.Count;

                    var fixPt2 = poly.points[prevIndex];
                    var prevForFixPt2 = poly.points[nextIndex];
                    TryEliminateSliver(fixPt2, fixPt, prevFixPt, poly, fixPtIndex, xform);
                    TryEliminateSliver(prevForFixPt2, prevFixPt, fixPt, poly, fixPtIndex + 1, xform);
                    
                    if (ENABLE_SLIVER_DEBUG)
                        Debug.DrawLine(xform.TransformPoint(fixPt), xform.TransformPoint(fixPt2), Color.blue, 2f);
                    if (ENABLE_SLIVER_DEBUG)
                        Debug.DrawLine(xform.TransformPoint(prevFixPt), xform.TransformPoint(prevForFixPt2), Color.green, 2f);
                }
            }
        }
    }

    #if UNITY_EDITOR
    public static bool ENABLE_SLIVER_DEBUG = false;
    #else
    public static bool ENABLE_SLIVER_DEBUG = false;
    #endif
    
    private static void TryEliminateSliver(Vector2 currPt, Vector2 intersection, Vector2 pairPoint, OutputPoly currentPoly, int fixPtIndex, Transform xform)
    {
        if (currentPoly.points.Count < 5)
            return;
        
        var angleThreshold = Globals.instance.colliderSliverEliminationAngle;
        var maxDistFromIntersection = Globals.instance.colliderSliverMaxDistFromIntersection;

        var angleOfSlice = Vector2.Dot((currPt - intersection).normalized, (pairPoint - intersection).normalized);
        
        if (ENABLE_SLIVER_DEBUG)
            Debug.Log("angleOfSlice " + angleOfSlice, xform);

        if (angleOfSlice >= angleThreshold)
        {
            float distToSeg = LineSegment.MinimumDistanceToLineSegment(intersection, pairPoint, currPt);
            Vector2 segIntersection = currPt - (LineSegment.DirectionToLineSegment(intersection, pairPoint, currPt) * distToSeg);

            if (distToSeg < maxDistFromIntersection)
            {

                if (ENABLE_SLIVER_DEBUG)
                    Debug.LogWarning("PASSED seg dist check. eliminating collider sliver.", xform);
                
                if (Mathf.Abs((intersection - currPt).normalized.y) < 0.5f)
                    return;

                if (ENABLE_SLIVER_DEBUG)
                    DebugUtil.DebugDrawCircle(xform.TransformPoint(currentPoly.points[fixPtIndex]), 0.1f, Color.magenta, 2f);

                if (ENABLE_SLIVER_DEBUG)
                    DebugUtil.DebugDrawCircle(xform.TransformPoint(segIntersection), 0.04f, Color.magenta, 2f);
                
                if (ENABLE_SLIVER_DEBUG)
                    Debug.DrawLine(xform.TransformPoint(currentPoly.points[fixPtIndex]), xform.TransformPoint(segIntersection), Color.magenta, 2f, false);
                
                var rejectPoly = OutputPoly.Get();
                rejectPoly.points.Add(segIntersection);
                rejectPoly.points.Add(currPt);
                rejectPoly.points.Add(currentPoly.points[fixPtIndex]);
                TransformPolyToUnsplitSpace(rejectPoly, xform);
                _concavePolygonCutOutput.rejectedAreas.Add(rejectPoly);
                currentPoly.points[fixPtIndex] = segIntersection;
            }
            else
            {
                if (ENABLE_SLIVER_DEBUG)
                    Debug.Log("failed seg dist check", xform);
            }
        }
    }
    
    public static void CutNONSOLIDConcavePolygon(IList<Vector2> points, Vector2 cutPointOne, Vector2 cutPointTwo, bool solidObject, ConcavePolygonOutput output, Cutter.Output cutterOutput, Transform xform)
    {
        List<OutputPoly> outputPolygons = new List<OutputPoly>();
        
        Vector2 cutVector = new Vector2();

        var currentPoly = OutputPoly.Get();
        outputPolygons.Add(currentPoly);

        bool previousSide = Cutter.GetSide(cutPointOne, cutPointTwo, points[0]);
        currentPoly.side = previousSide;
        
        for (int i = 0; i < points.Count - 1; i += 1) {
            var currentPoint        = points[i];
            Vector2 nextPoint       = points[i+1];

            currentPoly.points.Add(currentPoint);
            
            if (Util.IntersectLineSegmentsV2(currentPoint, nextPoint, cutPointOne, cutPointTwo, ref cutVector)) {
                currentPoly.points.Add(cutVector);
                
                output.intersectionPoints.Add(cutVector);
                currentPoly = OutputPoly.Get();
                currentPoly.side = !previousSide;
                outputPolygons.Add(currentPoly);
                
                currentPoly.points.Add(cutVector);

                previousSide = !previousSide;
            }
            
        }
        
        currentPoly.points.Add(points[points.Count - 1]);
        
        foreach (var op in outputPolygons)
        {
            var listToAddTo = op.side ? output.right : output.left;
            listToAddTo.Add(op);
        }
    }

    static Vector2 GetPairPoint(Vector2 point, FastValueList<Vector2> intersections, out int intersectionIndex) 
    {
        for (int i = 0; i < intersections.length; i++) {
            if (point == intersections[i]) 
            {
                intersectionIndex = i / 2;
                return i % 2 == 0 ? intersections[i + 1] : intersections[i - 1];
            }
        }

        intersectionIndex = -1;
        return point;
    }

    public static int IntersectionSorter(Vector2 a, Vector2 b)
    {
        float delta = b.y - a.y;
        if (delta == 0)
            delta = b.x - a.x;

        if (delta < 0)
            return -1;
        if (delta > 0)
            return 1;
        return 0;
    }
}
