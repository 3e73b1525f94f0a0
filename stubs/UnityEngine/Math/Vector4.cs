// Stand-in for UnityEngine's Vector4: four-component vector (shader parameters, matrix columns).
using System.Globalization;

namespace UnityEngine {
	public struct Vector4 {
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Vector4 zero => new Vector4(0, 0, 0, 0);
		public override string ToString() {
			var c = CultureInfo.InvariantCulture;
			return "(" + x.ToString("F2", c) + ", " + y.ToString("F2", c) + ", " + z.ToString("F2", c) + ", " + w.ToString("F2", c) + ")";
		}
	}
}
