// Stand-in for Ferr2D's path component and its rebuild interface: a list of local-space path points.
using System.Collections.Generic;
using UnityEngine;

public interface Ferr2D_IPath {
	void Build(bool aFullRebuild);
}

public class Ferr2D_Path : MonoBehaviour {
	public List<Vector2> pathVerts = new List<Vector2>();

	public Rect GetBounds() {
		Rect r = new Rect(pathVerts[0], Vector2.zero);
		foreach (Vector2 v in pathVerts)
			r = Rect.MinMaxRect(Mathf.Min(r.xMin, v.x), Mathf.Min(r.yMin, v.y), Mathf.Max(r.xMax, v.x), Mathf.Max(r.yMax, v.y));
		return r;
	}
}
