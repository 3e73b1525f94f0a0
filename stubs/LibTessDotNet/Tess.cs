// Stand-in for LibTessDotNet: triangulates simple polygon contours by ear clipping.
using System.Collections.Generic;

namespace LibTessDotNet {
	public struct Vec3 {
		public float X, Y, Z;
	}

	public struct ContourVertex {
		public Vec3 Position;
		public object Data;
	}

	public enum WindingRule { EvenOdd, NonZero, Positive, Negative, AbsGeqTwo }
	public enum ElementType { Polygons, ConnectedPolygons, BoundaryContours }
	public enum ContourOrientation { Original, Clockwise, CounterClockwise }

	public class Tess {
		readonly List<ContourVertex[]> contours = new List<ContourVertex[]>();
		public ContourVertex[] Vertices { get; private set; }
		public int[] Elements { get; private set; }
		public int VertexCount { get { return Vertices.Length; } }
		public int ElementCount { get; private set; }

		public void AddContour(ContourVertex[] vertices, ContourOrientation forceOrientation) {
			var c = (ContourVertex[])vertices.Clone();
			double a = Area(c, 0, c.Length);
			if (forceOrientation == ContourOrientation.Clockwise && a > 0 || forceOrientation == ContourOrientation.CounterClockwise && a < 0)
				System.Array.Reverse(c);
			contours.Add(c);
		}

		static double Area(ContourVertex[] v, int from, int count) {
			double a = 0;
			for (int i = 0, j = count - 1; i < count; j = i++)
				a += (double)v[from + j].Position.X * v[from + i].Position.Y - (double)v[from + i].Position.X * v[from + j].Position.Y;
			return a * 0.5;
		}

		// Each contour is a simple polygon whose inside has winding +1 or -1 (the orientation is normalised
		// as for a computed normal), so every rule but AbsGeqTwo fills it. Output: triangles (polySize 3).
		public void Tessellate(WindingRule windingRule, ElementType elementType, int polySize) {
			// LibTessDotNet sweeps all contours together, so overlapping ones meet the winding
			// rule and holes are cut; here each contour is ear-clipped on its own, elementType and
			// polySize are ignored, and Vertices keeps every input vertex.
			var verts = new List<ContourVertex>();
			var tris = new List<int>();
			foreach (ContourVertex[] c in contours) {
				int start = verts.Count;
				verts.AddRange(c);
				if (windingRule != WindingRule.AbsGeqTwo)
					Clip(verts, start, c.Length, tris);
			}
			Vertices = verts.ToArray();
			Elements = tris.ToArray();
			ElementCount = tris.Count / 3;
		}

		static double Cross(ContourVertex a, ContourVertex b, ContourVertex c) {
			return ((double)b.Position.X - a.Position.X) * ((double)c.Position.Y - a.Position.Y) - ((double)b.Position.Y - a.Position.Y) * ((double)c.Position.X - a.Position.X);
		}

		static void Clip(List<ContourVertex> v, int start, int count, List<int> tris) {
			var vs = v.ToArray();
			double sign = Area(vs, start, count) < 0 ? -1 : 1;
			var idx = new List<int>();
			for (int i = 0; i < count; i++)
				idx.Add(start + i);
			while (idx.Count >= 3) {
				int n = idx.Count, ear = -1;
				for (int i = 0; i < n && ear < 0; i++) {
					int a = idx[(i + n - 1) % n], b = idx[i], c = idx[(i + 1) % n];
					double cr = Cross(vs[a], vs[b], vs[c]) * sign;
					if (cr == 0) {
						ear = i;
						a = -1;
					} else if (cr > 0 && !AnyInside(vs, idx, a, b, c, sign)) {
						ear = i;
					}
					if (ear >= 0 && a >= 0) {
						tris.Add(a);
						tris.Add(b);
						tris.Add(c);
					}
				}
				// A contour with no ear left, such as a self-intersecting one, stays partly
				// unfilled here, while LibTessDotNet splits it at its crossings.
				if (ear < 0)
					return;
				idx.RemoveAt(ear);
			}
		}

		static bool AnyInside(ContourVertex[] vs, List<int> idx, int a, int b, int c, double sign) {
			foreach (int p in idx) {
				if (p == a || p == b || p == c || Same(vs[p], vs[a]) || Same(vs[p], vs[b]) || Same(vs[p], vs[c]))
					continue;
				if (Cross(vs[a], vs[b], vs[p]) * sign >= 0 && Cross(vs[b], vs[c], vs[p]) * sign >= 0 && Cross(vs[c], vs[a], vs[p]) * sign >= 0)
					return true;
			}
			return false;
		}

		static bool Same(ContourVertex p, ContourVertex q) {
			return p.Position.X == q.Position.X && p.Position.Y == q.Position.Y;
		}
	}
}
