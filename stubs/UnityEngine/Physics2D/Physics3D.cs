// Stand-in for UnityEngine's 3D Collider, BoxCollider and Collision that the code names: plain
// holders (the game's physics is 2D; nothing raises 3D contacts).
namespace UnityEngine {
	public class Collider : Component {
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
	}

	public class Collision {
		public Vector3 relativeVelocity;
	}
}
