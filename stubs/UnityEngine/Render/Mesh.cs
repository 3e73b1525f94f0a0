// Stand-in for UnityEngine's Mesh: keeps real vertex data, sub-mesh triangles and bounds (arrays are copied in and out, as the engine does).
using System;
namespace UnityEngine {
	public class Mesh : Object {
		Vector3[] v = new Vector3[0], n = new Vector3[0];
		Vector4[] tg = new Vector4[0];
		Vector2[] u = new Vector2[0], u2 = new Vector2[0], u3 = new Vector2[0], u4 = new Vector2[0];
		Color32[] c = new Color32[0];
		int[][] subs = { new int[0] };
		public Bounds bounds;
		internal bool dynamic;

		static T[] Cp<T>(T[] a) => (T[])a.Clone();
		T[] Fit<T>(T[] a) { if (a.Length > 0 && a.Length != v.Length) Array.Resize(ref a, v.Length); return a; }

		public Vector3[] vertices {
			get => Cp(v);
			set {
				bool first = v.Length == 0;
				v = Cp(value);
				n = Fit(n); tg = Fit(tg); u = Fit(u); u2 = Fit(u2); u3 = Fit(u3); u4 = Fit(u4); c = Fit(c);
				if (first) RecalculateBounds();
			}
		}
		public int vertexCount => v.Length;
		public Vector3[] normals { get => Cp(n); set => n = Cp(value); }
		public Vector4[] tangents { get => Cp(tg); set => tg = Cp(value); }
		public Vector2[] uv { get => Cp(u); set => u = Cp(value); }
		public Vector2[] uv2 { get => Cp(u2); set => u2 = Cp(value); }
		public Vector2[] uv3 { get => Cp(u3); set => u3 = Cp(value); }
		public Vector2[] uv4 { get => Cp(u4); set => u4 = Cp(value); }
		public Color32[] colors32 { get => Cp(c); set => c = Cp(value); }
		public Color[] colors { get => Array.ConvertAll(c, x => (Color)x); set => c = Array.ConvertAll(value, x => (Color32)x); }

		public int subMeshCount {
			get => subs.Length;
			set { int[][] s = subs; Array.Resize(ref s, value); for (int i = 0; i < value; i++) s[i] = s[i] ?? new int[0]; subs = s; }
		}
		public int[] triangles {
			get { int[] all = new int[0]; foreach (int[] s in subs) { int l = all.Length; Array.Resize(ref all, l + s.Length); s.CopyTo(all, l); } return all; }
			// No index is checked against the vertex count, while Unity rejects triangles that
			// reference vertices out of range.
			set { subs = new[] { Cp(value) }; RecalculateBounds(); }
		}
		public int[] GetTriangles(int submesh) => Cp(subs[submesh]);
		public int[] GetIndices(int submesh) => Cp(subs[submesh]);
		public void SetTriangles(int[] tris, int submesh) { int[][] s = Cp(subs); s[submesh] = Cp(tris); subs = s; RecalculateBounds(); }

		public void RecalculateBounds() {
			Bounds b = new Bounds(v.Length > 0 ? v[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 p in v) b.Encapsulate(p);
			bounds = b;
		}
		/// <summary>
		/// keepVertexLayout is ignored here, while in Unity it decides whether the vertex attribute
		/// layout survives the clear.
		/// </summary>
		public void Clear(bool keepVertexLayout = true) {
			v = new Vector3[0]; n = v; tg = new Vector4[0]; u = new Vector2[0]; u2 = u; u3 = u; u4 = u; c = new Color32[0];
			subs = new int[subs.Length][];
			for (int i = 0; i < subs.Length; i++) subs[i] = new int[0];
			bounds = default;
		}
		public void MarkDynamic() { dynamic = true; }
	}
}
