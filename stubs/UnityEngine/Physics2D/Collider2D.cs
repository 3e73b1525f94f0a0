// Stand-in for UnityEngine's Collider2D and its Box/Circle/Capsule/Polygon/Edge shapes: real
// shapes in world space (the object's position, rotation and lossyScale) for queries and contacts.
namespace UnityEngine {
	public abstract class Collider2D : Behaviour {
		public bool isTrigger;
		public PhysicsMaterial2D sharedMaterial;
		Vector2 _offset;
		Shape2D shape;
		Vector3 kp, ks;
		Quaternion kr;
		protected bool dirty = true;

		public Vector2 offset { get { return _offset; } set { _offset = value; dirty = true; } }
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		public Bounds bounds {
			get {
				var s = World();
				return new Bounds(new Vector3(s.c.x, s.c.y, transform.position.z), s.max - s.min);
			}
		}

		public bool OverlapPoint(Vector2 point) { return Live && World().Contains(point); }

		internal bool Live {
			get {
				var rb = attachedRigidbody;
				return enabled && gameObject.activeInHierarchy && (rb == null || rb.simulated);
			}
		}

		internal Shape2D World() {
			var t = transform;
			Vector3 p = t.position, s = t.lossyScale;
			Quaternion r = t.rotation;
			if (dirty || shape == null || !p.Equals(kp) || !s.Equals(ks) || !r.Equals(kr)) {
				shape = Build(t);
				kp = p;
				ks = s;
				kr = r;
				dirty = false;
			}
			return shape;
		}

		internal Vector2[] Points(Transform t, Vector2[] local) {
			var w = new Vector2[local.Length];
			for (int i = 0; i < local.Length; i++) w[i] = t.TransformPoint(local[i] + _offset);
			return w;
		}

		internal abstract Shape2D Build(Transform t);
	}

	public class CircleCollider2D : Collider2D {
		float _radius = 0.5f;
		public float radius { get { return _radius; } set { _radius = value; dirty = true; } }
		internal override Shape2D Build(Transform t) {
			Vector3 s = t.lossyScale;
			return new Shape2D(Points(t, new Vector2[1]), false, _radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
		}
	}

	public class BoxCollider2D : Collider2D {
		Vector2 _size = Vector2.one;
		public Vector2 size { get { return _size; } set { _size = value; dirty = true; } }
		internal override Shape2D Build(Transform t) {
			float x = _size.x / 2, y = _size.y / 2;
			return new Shape2D(Points(t, new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) }), true, 0);
		}
	}

	public enum CapsuleDirection2D { Vertical, Horizontal }

	public class CapsuleCollider2D : Collider2D {
		Vector2 _size = new Vector2(0.5f, 1f);
		CapsuleDirection2D _direction;
		public Vector2 size { get { return _size; } set { _size = value; dirty = true; } }
		public CapsuleDirection2D direction { get { return _direction; } set { _direction = value; dirty = true; } }
		internal override Shape2D Build(Transform t) {
			Vector3 s = t.lossyScale;
			float w = Mathf.Abs(_size.x * s.x) / 2, h = Mathf.Abs(_size.y * s.y) / 2;
			bool v = _direction == CapsuleDirection2D.Vertical;
			float r = v ? w : h, half = Mathf.Max(0, (v ? h : w) - r);
			Vector2 c = Points(t, new Vector2[1])[0], axis = t.rotation * (v ? Vector3.up : Vector3.right) * half;
			return new Shape2D(new[] { c - axis, c + axis }, false, r);
		}
	}

	public class PolygonCollider2D : Collider2D {
		Vector2[] _points = new Vector2[0];
		public Vector2[] points { get { return (Vector2[])_points.Clone(); } set { _points = (Vector2[])value.Clone(); dirty = true; } }
		internal override Shape2D Build(Transform t) { return new Shape2D(Points(t, _points), true, 0); }
	}

	public class EdgeCollider2D : Collider2D {
		Vector2[] _points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
		public Vector2[] points { get { return (Vector2[])_points.Clone(); } set { _points = (Vector2[])value.Clone(); dirty = true; } }
		internal override Shape2D Build(Transform t) { return new Shape2D(Points(t, _points), false, 0); }
	}
}
