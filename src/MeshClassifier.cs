/*
 * Sorts meshes or sub-areas into left, crossing and right lists relative to a cutting line. A
 * signed bounding-circle distance settles most cases. Points are tested only when the circle
 * reaches the line's plane. The test uses a convex hull when one exists, and otherwise the mesh's
 * cached vertices and physics polygons. Results are appended and never cleared here, so callers
 * clear the outputs between uses. The IL2CPP option turns off generated null checks for this
 * class.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.IL2CPP.CompilerServices;

[Il2CppSetOption(Option.NullChecks, false)]
public class MeshClassifier {
	public class Output {
		public List<SplittableMesh> leftList = new List<SplittableMesh>();
		public List<SplittableMesh> intersectionList = new List<SplittableMesh>();
		public List<SplittableMesh> rightList = new List<SplittableMesh>();

		public void Clear() {
			leftList.Clear();
			intersectionList.Clear();
			rightList.Clear();
		}
		public void DebugDump() {
			Debug.Log("LeftList("+leftList.Count+"):");
			foreach (SplittableMesh obj in leftList) {
				Debug.Log("\t" + obj.name, obj);
			}
			Debug.Log("IntersectionList("+intersectionList.Count+"):");
			foreach (SplittableMesh obj in intersectionList) {
				Debug.Log("\t" + obj.name, obj);
			}
			Debug.Log("RightList("+rightList.Count+"):");
			foreach (SplittableMesh obj in rightList) {
				Debug.Log("\t" + obj.name, obj);
			}
		}
		public void DebugDraw() {
			foreach (SplittableMesh splitMesh in leftList) {
				DebugUtil.DebugDrawMesh(splitMesh.meshFilter.sharedMesh, splitMesh.transform, Color.blue);
			}
			foreach (SplittableMesh splitMesh in intersectionList) {
				DebugUtil.DebugDrawMesh(splitMesh.meshFilter.sharedMesh, splitMesh.transform, Color.red);
			}
			foreach (SplittableMesh splitMesh in rightList) {
				DebugUtil.DebugDrawMesh(splitMesh.meshFilter.sharedMesh, splitMesh.transform, Color.green);
			}
		}
	}
	/// <summary>
	/// Generic form of Output, used here for sub-areas.
	/// </summary>
	public class BaseOutput<T> {
		public List<T> leftList = new List<T>();
		public List<T> intersectionList = new List<T>();
		public List<T> rightList = new List<T>();
	
		public void Clear() {
			leftList.Clear();
			intersectionList.Clear();
			rightList.Clear();
		}
	}

	public static int numMeshTests = 0;
	public static int numClassifications = 0;
	public static float timeSpentClassifying = 0;

	/// <summary>
	/// The distance is signed from the line's plane to the circle centre in world space. For
	/// example, with radius 1, a distance of -3 goes straight to left. A distance of 0.5 triggers a
	/// point test, and if nothing crosses, the mesh goes right because the distance is not
	/// negative. A distance exactly equal to the radius takes the trivial path.
	/// </summary>
	public static void ClassifyMesh(SplittableMesh mesh, LineSegment line, Output output) {
		Plane plane = line.CreatePlane();
		float dist = plane.GetDistanceToPoint(mesh.xform.TransformPoint(mesh.boundingCircleCenter));
		float rad = mesh.boundingCircleRadius;

		if (Mathf.Abs(dist) < rad) {
			// The endpoints are moved into mesh space and cut down to x and y, since the tests
			// compare only those.
			Vector2 localStart = mesh.xform.InverseTransformPoint(line.start);
			Vector2 localEnd = mesh.xform.InverseTransformPoint(line.end);

			bool hit = false;
			if (mesh.convexHull != null) {
				hit = ConvexHullTest(mesh.convexHull, localStart, localEnd);
			} else {
				hit = FullMeshTest(mesh, localStart, localEnd);
			}
			if (hit) {
				output.intersectionList.Add(mesh);
			} else if (dist < 0) {
				output.leftList.Add(mesh);
			} else {
				output.rightList.Add(mesh);
			}
		} else {
			//trivially assign to list
			if (dist < 0) {
				output.leftList.Add(mesh);
			} else {
				output.rightList.Add(mesh);
			}
		}
	}
	/// <summary>
	/// Same flow as ClassifyMesh, but the circle centre and line endpoints are shifted by
	/// area.offset. The test always uses the area's points as a hull.
	/// </summary>
	public static void ClassifyArea(BaseArea.SubArea area, LineSegment line, BaseOutput<BaseArea.SubArea> output) {
		Plane plane = line.CreatePlane();
		float dist = plane.GetDistanceToPoint(area.xform.TransformPoint((Vector3)area.boundingCircleCenter + area.offset));
		float rad = area.boundingCircleRadius;

		if (Mathf.Abs(dist) < rad) {
			Vector2 localStart = area.xform.InverseTransformPoint(line.start) - area.offset;
			Vector2 localEnd = area.xform.InverseTransformPoint(line.end) - area.offset;
			
			if (ConvexHullTest(area.points, localStart, localEnd)) {
				output.intersectionList.Add(area);
			} else if (dist < 0) {
				output.leftList.Add(area);
			} else {
				output.rightList.Add(area);
			}
		} else {
			//trivially assign to list
			if (dist < 0) {
				output.leftList.Add(area);
			} else {
				output.rightList.Add(area);
			}
		}
	}
	public static int numHullTests = 0;
	/// <summary>
	/// Uses the sign of the 2D cross product of (end - start) and (point - start), and returns true
	/// once points fall on both sides. It tests the infinite line, not just the segment. For
	/// example, with start (0,0) and end (1,0), point (0,1) gives 1 and point (0,-1) gives -1,
	/// which is a hit. Zero counts with the negative side, and an empty list returns false.
	/// </summary>
	public static bool ConvexHullTest(List<Vector2> points, Vector2 localStart, Vector2 localEnd) {
		numHullTests++;
		float shiftX = localEnd.x - localStart.x;
		float shiftY = localEnd.y - localStart.y;
		float startX = localStart.x;
		float startY = localStart.y;
		bool hitZero = false;
		bool hitNonZero = false;
		for (int i = 0; i < points.Count; i++) {
			Vector2 point = points[i];
			float result = (shiftX) * (point.y - startY) - (shiftY) * (point.x - startX);
			if (result > 0) {
				hitNonZero = true;
				if (hitZero) {
					return true;
				}
			} else {
				hitZero = true;
				if (hitNonZero) {
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// The side flags persist from the vertices into every active physics polygon. A vertex on one
	/// side and a physics point on the other therefore also count as a hit. The vertices' z values
	/// are ignored.
	/// </summary>
	public static bool FullMeshTest(SplittableMesh mesh, Vector2 localStart, Vector2 localEnd) {
		numMeshTests++;
		float shiftX = localEnd.x - localStart.x;
		float shiftY = localEnd.y - localStart.y;
		float startX = localStart.x;
		float startY = localStart.y;
		bool hitZero = false;
		bool hitNonZero = false;
		var cache = mesh.GetCachedVertices();
		var array = cache.array;
		for (int i = 0; i < cache.length; i++) {
			Vector3 point = array[i];
			float result = (shiftX) * (point.y - startY) - (shiftY) * (point.x - startX);
			if (result > 0) {
				hitNonZero = true;
				if (hitZero) {
					return true;
				}
			} else {
				hitZero = true;
				if (hitNonZero) {
					return true;
				}
			}
		}
		if (mesh.NumActivePhysics > 0) {
			for (int physixIndex = 0; physixIndex < mesh.NumActivePhysics; physixIndex++) {
				List<Vector2> foldablePoly = mesh.GetPhysics(physixIndex);
				for (int i = 0; i < foldablePoly.Count; i++) {
					Vector2 point = foldablePoly[i];
					float result = (shiftX) * (point.y - startY) - (shiftY) * (point.x - startX);
					if (result > 0) {
						hitNonZero = true;
						if (hitZero) {
							return true;
						}
					} else {
						hitZero = true;
						if (hitNonZero) {
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	public static void DebugDrawAreaOutput(BaseOutput<BaseArea.SubArea> foldOutput, bool drawLeft = true, bool drawRight = true, bool drawCenter = true, bool drawIntersections = true) {
	}

	public static void ClearPerfCounters() {
		numHullTests = 0;
		numMeshTests = 0;
		numClassifications = 0;
		timeSpentClassifying = 0;
	}
	public static void PrintPerfCounters() {
		// timeSpentClassifying is multiplied by 1000 for the ms label.
		Debug.Log(string.Format("[Classifier] Total: {0}   HullTests: {1}   MeshTests: {2}   TimeSpent: {3}ms", numClassifications, numHullTests, numMeshTests, timeSpentClassifying*1000));
	}
}
