// Stand-in for UnityEngine's Rigidbody2D, PhysicsMaterial2D and their enums: the body integrates
// gravity, forces, drag, velocity and angular velocity (degrees per second) into its Transform.
namespace UnityEngine {
	public enum ForceMode2D { Force, Impulse }
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	[System.Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

	public class PhysicsMaterial2D : Object {
		public float friction = 0.4f, bounciness;
	}

	public class Rigidbody2D : Component {
		public RigidbodyType2D bodyType;
		public bool simulated = true;
		public float mass = 1f, drag, angularDrag = 0.05f, gravityScale = 1f, angularVelocity;
		public Vector2 velocity;
		public RigidbodyConstraints2D constraints;
		internal Vector2 force, stepVelocity;
		internal float torque;

		public bool isKinematic {
			get { return bodyType == RigidbodyType2D.Kinematic; }
			set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) {
			if (bodyType != RigidbodyType2D.Dynamic) return;
			if (mode == ForceMode2D.Impulse) velocity += force / mass;
			else this.force += force;
		}

		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force) {
			if (bodyType != RigidbodyType2D.Dynamic) return;
			if (mode == ForceMode2D.Impulse) angularVelocity += torque / Inertia() * Mathf.Rad2Deg;
			else this.torque += torque;
		}

		// Rotational inertia from the attached colliders: a disc for a circle, else a box of the bounds.
		internal float Inertia() {
			// Keeps the largest value from any one collider about its own bounds, instead of
			// combining all colliders about the centre of mass. Bodies with several or offset
			// colliders therefore get an inertia that differs from Unity's.
			float k = 0;
			foreach (var c in GetComponentsInChildren<Collider2D>()) {
				if (c.attachedRigidbody != this) continue;
				var s = c.World();
				Vector2 e = (s.max - s.min) / 2;
				k = Mathf.Max(k, s.poly == null && s.a.Length == 1 && s.a[0] == s.b[0] ? s.r * s.r / 2 : e.sqrMagnitude / 3);
			}
			return mass * Mathf.Max(k, 1e-4f);
		}

		internal void Integrate(float dt) {
			if (bodyType == RigidbodyType2D.Dynamic) {
				velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
				if (torque != 0) angularVelocity += torque / Inertia() * Mathf.Rad2Deg * dt;
				velocity *= 1f / (1f + dt * drag);
				angularVelocity *= 1f / (1f + dt * angularDrag);
			}
			force = Vector2.zero;
			torque = 0;
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocity.y = 0;
			if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) angularVelocity = 0;
			if (angularVelocity != 0) transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
			stepVelocity = velocity;
		}
	}
}
