// Stand-in for UnityEngine's 2D physics geometry (internal): a collider's shape in world space as
// segments (a point for a circle) with a rounding radius and, for solid polygons, the closed outline.
using System.Collections.Generic;

namespace UnityEngine {
	internal class Shape2D {
		public Vector2[] a, b, poly;
		public float r;
		public Vector2 min, max, c;

		public Shape2D(Vector2[] p, bool closed, float r) {
			int n = p.Length < 2 ? p.Length : closed ? p.Length : p.Length - 1;
			a = new Vector2[n];
			b = new Vector2[n];
			for (int i = 0; i < n; i++) {
				a[i] = p[i];
				b[i] = p[(i + 1) % p.Length];
			}
			poly = closed && p.Length > 2 ? p : null;
			this.r = r;
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = -min;
			foreach (var q in p) {
				min = Vector2.Min(min, q);
				max = Vector2.Max(max, q);
			}
			min -= new Vector2(r, r);
			max += new Vector2(r, r);
			c = (min + max) * 0.5f;
		}

		public static float Cross(Vector2 u, Vector2 v) { return u.x * v.y - u.y * v.x; }
		public static Vector2 Perp(Vector2 u) { return new Vector2(-u.y, u.x); }

		public static Vector2 Closest(Vector2 a, Vector2 b, Vector2 p) {
			Vector2 e = b - a;
			float l = e.sqrMagnitude;
			return l == 0 ? a : a + e * Mathf.Clamp01(Vector2.Dot(p - a, e) / l);
		}

		// Distance between segments p1q1 and p2q2, with the closest points.
		public static float SegDist(Vector2 p1, Vector2 q1, Vector2 p2, Vector2 q2, out Vector2 c1, out Vector2 c2) {
			Vector2 d1 = q1 - p1, d2 = q2 - p2, w = p2 - p1;
			float den = Cross(d1, d2);
			if (den != 0) {
				float s = Cross(w, d2) / den, t = Cross(w, d1) / den;
				if (s >= 0 && s <= 1 && t >= 0 && t <= 1) {
					c1 = c2 = p1 + d1 * s;
					return 0;
				}
			}
			float best = float.MaxValue;
			Vector2 k1 = p1, k2 = p1;
			void Try(Vector2 x, Vector2 y, bool first) {
				float d = (x - y).sqrMagnitude;
				if (d < best) {
					best = d;
					k1 = first ? x : y;
					k2 = first ? y : x;
				}
			}
			Try(p1, Closest(p2, q2, p1), true);
			Try(q1, Closest(p2, q2, q1), true);
			Try(p2, Closest(p1, q1, p2), false);
			Try(q2, Closest(p1, q1, q2), false);
			c1 = k1;
			c2 = k2;
			return Mathf.Sqrt(best);
		}

		public static bool InPoly(Vector2[] poly, Vector2 p) {
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
				if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
					inside = !inside;
			return inside;
		}

		public bool Near(Vector2 p, Vector2 q, float m) {
			return Mathf.Min(p.x, q.x) <= max.x + m && Mathf.Max(p.x, q.x) >= min.x - m && Mathf.Min(p.y, q.y) <= max.y + m && Mathf.Max(p.y, q.y) >= min.y - m;
		}

		public bool Overlaps(Shape2D o, float m) { return o.Near(min, max, m); }

		public float Dist(Vector2 p, out Vector2 q) {
			float best = float.MaxValue;
			q = p;
			for (int i = 0; i < a.Length; i++) {
				Vector2 x = Closest(a[i], b[i], p);
				float d = (x - p).sqrMagnitude;
				if (d < best) {
					best = d;
					q = x;
				}
			}
			return Mathf.Sqrt(best);
		}

		public bool Contains(Vector2 p) {
			return (poly != null && InPoly(poly, p)) || (r > 0 && Dist(p, out _) <= r);
		}

		// Core distance to another shape (segments only, radii not subtracted).
		public float Dist(Shape2D o, float m, out Vector2 pa, out Vector2 pb, out Vector2 eb) {
			float best = float.MaxValue;
			pa = c;
			pb = o.c;
			eb = Vector2.zero;
			for (int i = 0; i < a.Length; i++) {
				if (!o.Near(a[i], b[i], m)) continue;
				for (int j = 0; j < o.a.Length; j++) {
					if (!Near(o.a[j], o.b[j], m)) continue;
					float d = SegDist(a[i], b[i], o.a[j], o.b[j], out Vector2 x, out Vector2 y);
					if (d < best) {
						best = d;
						pa = x;
						pb = y;
						eb = o.b[j] - o.a[j];
						if (d == 0) return 0;
					}
				}
			}
			return best;
		}

		// Whether the shapes touch within tol; normal points from o to this.
		public bool Touches(Shape2D o, float tol, out Vector2 point, out Vector2 normal) {
			point = normal = Vector2.zero;
			if (a.Length == 0 || o.a.Length == 0 || !Overlaps(o, tol)) return false;
			float d = Dist(o, r + o.r + tol, out Vector2 pa, out Vector2 pb, out Vector2 eb);
			if (d > r + o.r + tol && !(o.poly != null && InPoly(o.poly, a[0])) && !(poly != null && InPoly(poly, o.a[0]))) return false;
			bool sep = d > 1e-5f && d < float.MaxValue;
			normal = sep ? (pa - pb) / d : eb != Vector2.zero ? Perp(eb).normalized : (c - o.c).normalized;
			if (!sep && Vector2.Dot(normal, c - pb) < 0) normal = -normal;
			if (normal == Vector2.zero) normal = Vector2.up;
			point = sep ? pb + normal * o.r : c;
			return true;
		}

		public bool Raycast(Vector2 o, Vector2 d, float maxDist, out float tHit, out Vector2 nHit) {
			float t = maxDist, tt = 0;
			Vector2 n = Vector2.zero, nn = Vector2.zero;
			bool hit = false;
			bool Seg(Vector2 p, Vector2 q) {
				Vector2 e = q - p, w = p - o;
				float den = Cross(d, e);
				if (den == 0) return false;
				tt = Cross(w, e) / den;
				float u = Cross(w, d) / den;
				if (tt < 0 || u < 0 || u > 1) return false;
				nn = Perp(e).normalized;
				if (Vector2.Dot(nn, d) > 0) nn = -nn;
				return true;
			}
			bool Circle(Vector2 p) {
				Vector2 m = o - p;
				float bb = Vector2.Dot(m, d), disc = bb * bb - m.sqrMagnitude + r * r;
				if (disc < 0) return false;
				tt = -bb - Mathf.Sqrt(disc);
				nn = (o + d * tt - p) / r;
				return tt >= 0;
			}
			void Take(bool ok) {
				if (ok && tt <= t) {
					t = tt;
					n = nn;
					hit = true;
				}
			}
			Vector2 end = o + d * Mathf.Min(maxDist, 1e6f), lo = Vector2.Min(o, end), hi = Vector2.Max(o, end);
			for (int i = 0; i < a.Length; i++) {
				if (Mathf.Min(a[i].x, b[i].x) > hi.x + r || Mathf.Max(a[i].x, b[i].x) < lo.x - r || Mathf.Min(a[i].y, b[i].y) > hi.y + r || Mathf.Max(a[i].y, b[i].y) < lo.y - r) continue;
				if (r == 0) Take(Seg(a[i], b[i]));
				else {
					Vector2 s = Perp(b[i] - a[i]).normalized * r;
					if (s != Vector2.zero) {
						Take(Seg(a[i] + s, b[i] + s));
						Take(Seg(a[i] - s, b[i] - s));
					}
					Take(Circle(a[i]));
					Take(Circle(b[i]));
				}
			}
			tHit = t;
			nHit = n;
			return hit;
		}

		// Minimum push (n * depth) of convex polygon p out of the rounded segment a-b.
		public static bool Sat(Vector2[] p, Vector2 a, Vector2 b, float r, out Vector2 n, out float depth) {
			n = Vector2.zero;
			depth = float.MaxValue;
			var axes = new List<Vector2> { Perp(b - a) };
			for (int i = 0; i < p.Length; i++) {
				axes.Add(Perp(p[(i + 1) % p.Length] - p[i]));
				if (r > 0) {
					axes.Add(p[i] - a);
					axes.Add(p[i] - b);
				}
			}
			foreach (var ax0 in axes) {
				if (ax0 == Vector2.zero) continue;
				Vector2 ax = ax0.normalized;
				float minP = float.MaxValue, maxP = float.MinValue;
				foreach (var q in p) {
					float v = Vector2.Dot(q, ax);
					minP = Mathf.Min(minP, v);
					maxP = Mathf.Max(maxP, v);
				}
				float da = Vector2.Dot(a, ax), db = Vector2.Dot(b, ax);
				float o1 = maxP - Mathf.Min(da, db) + r, o2 = Mathf.Max(da, db) + r - minP;
				if (o1 <= 0 || o2 <= 0) return false;
				if (Mathf.Min(o1, o2) < depth) {
					depth = Mathf.Min(o1, o2);
					n = o1 < o2 ? -ax : ax;
				}
			}
			return true;
		}
	}
}
