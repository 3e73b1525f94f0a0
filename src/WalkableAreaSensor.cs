/*
 * Decides whether a spot on splittable terrain is walkable. A ray finds the surface, the hit is
 * matched to the outline owned by the collider it struck, and that outline is followed both ways
 * for a set distance, failing on any edge whose normal does not face down in critter space.
 */
using UnityEngine;
using System.Collections.Generic;

public class WalkableAreaSensor {
	private static bool DRAW_SENSORS = false;

	public static bool TestRayAreaWalkable(Vector2 start, Vector2 direction, float sensorLength, int layerMask, float areaSize, bool drawSensors) {
		DRAW_SENSORS = drawSensors;
		RaycastHit2D hit;
		if (CheckRay(start, direction, sensorLength, layerMask, out hit)) {
			var mesh = hit.collider.GetComponent<SplittableMesh>();
			// Outline points are in the mesh's local space, so the hit is moved into that space
			// before the closest segment is searched.
			var hitPointLocal = mesh.xform.InverseTransformPoint(hit.point);

			List<Vector2> our_mesh_points = null;
			for (int i = 0; i < mesh.NumActivePhysics; i++) {
				EdgeCollider2D child = mesh.GetCollider(i);
				if (child == hit.collider) {
					our_mesh_points = mesh.GetPhysics(i);
					break;
				}
			}
			if (our_mesh_points == null) {
				Debug.LogError("uh oh, somehow we hit a collider that the SplittableMesh doesn't own? should be impossible");
				return false;
			}			

			int seg_index = MathUtil.GetClosestSegmentInPolygon2D(our_mesh_points, hitPointLocal);
			if (seg_index == -1) {
				Debug.LogError("oh no");
				return false;
			}

			// walk each direction from found segment, looking for unwalkability (non-down-facing normals).
			var good_left = WalkPoly(our_mesh_points, seg_index, hitPointLocal, -1, areaSize, mesh.xform);
			// The left walk heads toward point seg_index and the right walk toward point
			// seg_index+1; both must succeed.
			var good_right = WalkPoly(our_mesh_points, seg_index+1, hitPointLocal, 1, areaSize, mesh.xform);
			if (DRAW_SENSORS) {
				DebugUtil.DebugDrawCircle(hit.point, .1f, good_left && good_right ? Color.green : Color.red);
			}
			return good_left && good_right;
		}

		return false;
	}

	static bool CheckNormal(Vector2 normal) {
		// Critter Relative Coordinate System: -Y is facing towards the floor.
		return normal.y < -.5f;
	}


	static bool WalkPoly(List<Vector2> points, int currentSegmentIndex, Vector2 startPoint, int direction, float travelDistance, Transform debugXForm) {
		// Wraps the index onto the closed outline: with 10 points, -1 % 10 is -1 in C#, so 10 is
		// added to give 9.
		int normalizedIndex = currentSegmentIndex % points.Count;
		if (normalizedIndex < 0) {
			normalizedIndex += points.Count;
		} 
		var pointB = points[normalizedIndex];

		var segDir = pointB - startPoint;
		var segLength = segDir.magnitude;
		// The segment is reversed on the leftward walk so both directions test the normal of the
		// same side.
		if (!CheckNormal(Extensions.GetNormal(direction > 0 ? segDir : -segDir))) {
			return false;
		}

		if (segLength > travelDistance) {
			pointB = startPoint + segDir.normalized * travelDistance;
		}

		// With travelDistance 1, a 0.4 segment leaves 0.6 for the next segment. A 1.5 segment is
		// cut short and leaves -0.5, which ends the walk with success.
		travelDistance -= segLength;
		if (DRAW_SENSORS) {
			Debug.DrawLine(debugXForm.TransformPoint(startPoint), debugXForm.TransformPoint(pointB), direction > 0 ? Color.blue : Color.red);
		}
		if (travelDistance > 0) {
			return WalkPoly(points, normalizedIndex+direction, pointB, direction, travelDistance, debugXForm);
		}
		return true;
	}

	static bool CheckRay(Vector3 start, Vector3 dir, float length, int layerMask, out RaycastHit2D hit) {
		hit = Physics2D.Raycast(start, dir, length, layerMask);
		if (hit.collider != null) {
			if (DRAW_SENSORS) {
				Debug.DrawLine(start, new Vector3(hit.point.x, hit.point.y, start.z), Color.green);
			}
			return true;
		}
		if (DRAW_SENSORS) {
			Debug.DrawLine(start, start + new Vector3(dir.x * length, dir.y * length, start.z), Color.red);
		}
		return false;
	}
}
