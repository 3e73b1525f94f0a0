// Stand-in for UnityEngine's Physics2D: ray, line and overlap queries against the live colliders'
// world shapes with layer masks, and the fixed step (bodies, push-out from static colliders, and
// the OnTrigger*2D / OnCollision*2D messages); with RaycastHit2D, Collision2D and ContactPoint2D.
using System.Collections.Generic;

namespace UnityEngine {
	public struct RaycastHit2D {
		public Vector2 point, normal;
		public float distance, fraction;
		public Collider2D collider;
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	/// <summary>
	/// Carries only a point and a normal here, while Unity's ContactPoint2D also reports more, such
	/// as the two colliders, the separation and the impulses.
	/// </summary>
	public struct ContactPoint2D {
		public Vector2 point, normal;
	}

	public class Collision2D {
		public Collider2D collider, otherCollider;
		public Rigidbody2D rigidbody, otherRigidbody;
		public ContactPoint2D[] contacts;
		public Vector2 relativeVelocity;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics2D {
		public const int DefaultRaycastLayers = ~4, AllLayers = -1;
		public static Vector2 gravity = new Vector2(0, -9.81f);
		public static bool queriesHitTriggers = true, queriesStartInColliders = true;

		class Pair {
			public bool trigger;
			public Rigidbody2D ra, rb;
			public Vector2 point, normal, va, vb;
		}
		static Dictionary<(Collider2D, Collider2D), Pair> touching = new Dictionary<(Collider2D, Collider2D), Pair>();

		/// <summary>
		/// Unity's Physics2D has no such method. It forgets the remembered contact pairs, so the
		/// next step reports every current contact as Enter and none as Exit. It also puts gravity
		/// and the two query flags back to Unity's defaults.
		/// </summary>
		public static void ResetState() {
			touching.Clear();
			gravity = new Vector2(0, -9.81f);
			queriesHitTriggers = queriesStartInColliders = true;
		}

		static List<Collider2D> Query(int mask) {
			var l = new List<Collider2D>();
			foreach (var c in Object.FindObjectsOfType<Collider2D>())
				if ((mask & 1 << c.gameObject.layer) != 0 && (queriesHitTriggers || !c.isTrigger) && c.Live) l.Add(c);
			return l;
		}

		static int Fill<T>(List<T> l, T[] results) {
			int n = Mathf.Min(l.Count, results.Length);
			l.CopyTo(0, results, 0, n);
			return n;
		}

		static List<RaycastHit2D> Cast(Vector2 o, Vector2 dir, float dist, int mask) {
			var hits = new List<RaycastHit2D>();
			Vector2 d = dir.normalized;
			if (d.sqrMagnitude == 0) return hits;
			foreach (var c in Query(mask)) {
				var s = c.World();
				float t;
				Vector2 n;
				if (s.a.Length == 0) continue;
				if (s.Contains(o)) {
					if (!queriesStartInColliders) continue;
					t = 0;
					n = -d;
				} else if (!s.Near(o, o + d * Mathf.Min(dist, 1e6f), 0) || !s.Raycast(o, d, dist, out t, out n)) continue;
				hits.Add(new RaycastHit2D { point = o + d * t, normal = n, distance = t, fraction = dist > 0 ? t / dist : 0, collider = c });
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			var h = Cast(origin, direction, distance, layerMask);
			return h.Count > 0 ? h[0] : default(RaycastHit2D);
		}

		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			return Fill(Cast(origin, direction, distance, layerMask), results);
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) {
			return Raycast(start, end - start, (end - start).magnitude, layerMask);
		}

		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers) {
			return RaycastNonAlloc(start, end - start, results, (end - start).magnitude, layerMask);
		}

		static List<Collider2D> Overlap(Shape2D q, int mask) {
			var l = new List<Collider2D>();
			foreach (var c in Query(mask))
				if (q.Touches(c.World(), 0, out _, out _)) l.Add(c);
			return l;
		}

		static Shape2D Area(Vector2 a, Vector2 b) {
			Vector2 lo = Vector2.Min(a, b), hi = Vector2.Max(a, b);
			return new Shape2D(new[] { lo, new Vector2(hi.x, lo.y), hi, new Vector2(lo.x, hi.y) }, true, 0);
		}

		static Collider2D First(List<Collider2D> l) { return l.Count > 0 ? l[0] : null; }

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) { return First(Overlap(new Shape2D(new[] { point }, false, 0), layerMask)); }
		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(Overlap(new Shape2D(new[] { point }, false, 0), layerMask), results); }
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) { return First(Overlap(new Shape2D(new[] { point }, false, radius), layerMask)); }
		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(Overlap(new Shape2D(new[] { point }, false, radius), layerMask), results); }
		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers) { return First(Overlap(Area(pointA, pointB), layerMask)); }
		public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(Overlap(Area(pointA, pointB), layerMask), results); }

		/// <summary>
		/// In Unity, Simulate returns a bool that tells whether the step ran. This stub returns
		/// nothing.
		/// </summary>
		public static void Simulate(float step) {
			var cols = new List<Collider2D>();
			var rbs = new List<Rigidbody2D>();
			foreach (var c in Object.FindObjectsOfType<Collider2D>()) {
				if (!c.Live) continue;
				cols.Add(c);
				rbs.Add(c.attachedRigidbody);
			}
			foreach (var body in Object.FindObjectsOfType<Rigidbody2D>()) {
				if (!body.simulated || body.bodyType == RigidbodyType2D.Static) continue;
				body.Integrate(step);
				var own = new List<Collider2D>();
				float size = float.MaxValue;
				for (int i = 0; i < cols.Count; i++) {
					if (rbs[i] != body || cols[i].isTrigger || body.bodyType != RigidbodyType2D.Dynamic) continue;
					own.Add(cols[i]);
					var s = cols[i].World();
					size = Mathf.Min(size, s.r > 0 ? s.r : Mathf.Min(s.max.x - s.min.x, s.max.y - s.min.y) / 2);
				}
				int n = own.Count == 0 ? 1 : Mathf.Clamp(Mathf.CeilToInt(body.velocity.magnitude * step / Mathf.Max(size / 2, 1e-3f)), 1, 16);
				for (int k = 0; k < 2 * n; k++) {
					if (k % 2 == 1) body.transform.position += (Vector3)(body.velocity * (step / n));
					// A dynamic body is pushed only out of non-trigger colliders that have no body
					// or a non-dynamic body. Two dynamic bodies therefore pass through each other
					// here and only get messages, whereas Unity resolves contacts between dynamic
					// bodies.
					foreach (var a in own)
						for (int i = 0; i < cols.Count; i++)
							if (rbs[i] != body && !cols[i].isTrigger && (rbs[i] == null || rbs[i].bodyType != RigidbodyType2D.Dynamic)) Solve(body, a, cols[i], k % 2 == 0 ? 0.01f : 0, step / n);
				}
			}
			Messages(cols, rbs);
		}

		// Pushes the body's collider ca out of the static collider cb along the contact normals; with a
		// slop (before the body moves), takes the velocity that would close more than the gap within dt.
		static void Solve(Rigidbody2D body, Collider2D ca, Collider2D cb, float slop, float dt) {
			Shape2D sa = ca.World(), sb = cb.World();
			if (sa.a.Length == 0 || sb.a.Length == 0 || !sa.Overlaps(sb, slop)) return;
			PhysicsMaterial2D ma = ca.sharedMaterial, mb = cb.sharedMaterial;
			float mu = Mathf.Sqrt((ma != null ? ma.friction : 0.4f) * (mb != null ? mb.friction : 0.4f));
			float e = Mathf.Max(ma != null ? ma.bounciness : 0, mb != null ? mb.bounciness : 0), rr = sa.r + sb.r;
			if (slop == 0 && sb.poly != null && Shape2D.InPoly(sb.poly, sa.c)) {
				sb.Dist(sa.c, out Vector2 q);
				Vector2 n = (q - sa.c).normalized;
				Push(body, q - sa.c + n * (rr + 1e-3f), n, mu, e, 0);
				sa = ca.World();
			}
			for (int j = 0; j < sb.a.Length; j++) {
				if (!sa.Near(sb.a[j], sb.b[j], sb.r + slop)) continue;
				if (sa.poly != null) {
					if (Shape2D.Sat(sa.poly, sb.a[j], sb.b[j], sb.r + slop, out Vector2 n, out float depth)) {
						Push(body, n * (depth - slop), n, mu, e, Mathf.Max(0, slop - depth) / dt);
						sa = ca.World();
					}
					continue;
				}
				for (int i = 0; i < sa.a.Length; i++) {
					float d = Shape2D.SegDist(sa.a[i], sa.b[i], sb.a[j], sb.b[j], out Vector2 pa, out Vector2 pb);
					if (d >= rr + slop) continue;
					Vector2 n = d > 1e-5f ? (pa - pb) / d : Shape2D.Perp(sb.b[j] - sb.a[j]).normalized;
					if (d <= 1e-5f && (sb.poly != null ? Shape2D.InPoly(sb.poly, pb + n * 1e-3f) : Vector2.Dot(n, body.velocity) > 0)) n = -n;
					Push(body, n * (rr - d), n, mu, e, slop > 0 ? Mathf.Max(0, d - rr) / dt : 0);
					sa = ca.World();
				}
			}
		}

		// Moves the body and takes away its velocity into the surface (with friction and bounce).
		static void Push(Rigidbody2D body, Vector2 delta, Vector2 n, float mu, float e, float gapSpeed) {
			if (Vector2.Dot(delta, n) > 0) body.transform.position += (Vector3)delta;
			Vector2 v = body.velocity;
			float v0 = Vector2.Dot(v, n), vn = v0 + gapSpeed;
			if (vn >= 0) return;
			Vector2 vt = v - n * v0;
			float m = vt.magnitude;
			if (m > 0) vt *= 1 - Mathf.Min(1, mu * -vn / m);
			body.velocity = vt + n * (v0 < -1 && e > 0 ? -v0 * e : -gapSpeed);
		}

		static void Messages(List<Collider2D> cols, List<Rigidbody2D> rbs) {
			var now = new Dictionary<(Collider2D, Collider2D), Pair>();
			for (int i = 0; i < cols.Count; i++) {
				if (rbs[i] == null) continue;
				for (int j = 0; j < cols.Count; j++) {
					if (j == i || (rbs[j] != null && j < i) || rbs[j] == rbs[i]) continue;
					Collider2D a = cols[i], b = cols[j];
					Rigidbody2D ra = rbs[i], rb = rbs[j];
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && ra.bodyType != RigidbodyType2D.Dynamic && (rb == null || rb.bodyType != RigidbodyType2D.Dynamic)) continue;
					if (!a.World().Touches(b.World(), trigger ? 0 : 0.01f, out Vector2 p, out Vector2 n)) continue;
					if (a.GetInstanceID() > b.GetInstanceID()) {
						(a, b, ra, rb) = (b, a, rb, ra);
						n = -n;
					}
					now[(a, b)] = new Pair { trigger = trigger, ra = ra, rb = rb, point = p, normal = n, va = ra != null ? ra.stepVelocity : Vector2.zero, vb = rb != null ? rb.stepVelocity : Vector2.zero };
				}
			}
			var old = touching;
			touching = now;
			foreach (var kv in now) Send(kv.Key.Item1, kv.Key.Item2, kv.Value, old.Remove(kv.Key) ? "Stay" : "Enter");
			foreach (var kv in old) Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit");
		}

		static void Send(Collider2D a, Collider2D b, Pair t, string kind) {
			string m = "On" + (t.trigger ? "Trigger" : "Collision") + kind + "2D";
			ContactPoint2D[] Contacts(Vector2 n) { return kind == "Exit" ? new ContactPoint2D[0] : new[] { new ContactPoint2D { point = t.point, normal = n } }; }
			Deliver(a, t.ra, m, t.trigger ? b : (object)new Collision2D { collider = b, otherCollider = a, rigidbody = t.rb, otherRigidbody = t.ra, contacts = Contacts(t.normal), relativeVelocity = t.vb - t.va });
			Deliver(b, t.rb, m, t.trigger ? a : (object)new Collision2D { collider = a, otherCollider = b, rigidbody = t.ra, otherRigidbody = t.rb, contacts = Contacts(-t.normal), relativeVelocity = t.va - t.vb });
		}

		static void Deliver(Collider2D self, Rigidbody2D body, string m, object arg) {
			if (self == null) return;
			self.gameObject.SendMessage(m, arg, SendMessageOptions.DontRequireReceiver);
			if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(m, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
