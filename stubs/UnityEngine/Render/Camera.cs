// Stand-in for UnityEngine's Camera: screen/viewport/world conversions for perspective and orthographic cameras, sized from Screen; draws nothing.
namespace UnityEngine {
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour {
		public bool orthographic;
		public float orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public float fieldOfView { get; set; } = 60f;
		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		/// <summary>
		/// This is read-only here, while Unity's Camera.aspect can also be set to override the
		/// ratio from the pixel size.
		/// </summary>
		public float aspect => (float)pixelWidth / pixelHeight;

		public static Camera main {
			get {
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		// Half extents of the view at distance z in front of the camera.
		Vector2 Half(float z) {
			float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 h = Half(l.z);
			return new Vector3(0.5f + 0.5f * l.x / h.x, 0.5f + 0.5f * l.y / h.y, l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v) {
			Vector2 h = Half(v.z);
			return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * h.x, (v.y * 2f - 1f) * h.y, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
		public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
	}

	public static class GeometryUtility {
		// Left, right, bottom, top, near, far; normals point into the frustum.
		public static Plane[] CalculateFrustumPlanes(Camera c) {
			float n = c.nearClipPlane, f = c.farClipPlane;
			Vector3 P(float x, float y, float z) => c.ViewportToWorldPoint(new Vector3(x, y, z));
			Vector3 lbn = P(0, 0, n), ltn = P(0, 1, n), rbn = P(1, 0, n), rtn = P(1, 1, n);
			Vector3 lbf = P(0, 0, f), ltf = P(0, 1, f), rbf = P(1, 0, f), rtf = P(1, 1, f), mid = (lbn + rtf) * 0.5f;
			Plane Q(Vector3 a, Vector3 b, Vector3 d) {
				Plane p = new Plane(a, b, d);
				return p.GetSide(mid) ? p : new Plane(-p.normal, a);
			}
			return new[] { Q(lbn, ltn, lbf), Q(rbn, rtn, rbf), Q(lbn, rbn, lbf), Q(ltn, rtn, ltf), Q(lbn, rbn, ltn), Q(lbf, rbf, ltf) };
		}
	}
}
