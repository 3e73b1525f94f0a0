// Stand-in for UnityEngine's Material and Shader: a material keeps the values set on it by property id; shaders only map names to stable ids.
using System.Collections.Generic;
namespace UnityEngine {
	public class Shader : Object {
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		/// <summary>
		/// Always true here, while Unity reports whether the shader can run on the current GPU.
		/// </summary>
		public bool isSupported => true;
		public static int PropertyToID(string name) {
			lock (ids) {
				if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
				return id;
			}
		}
	}

	public class Material : Object {
		Dictionary<int, object> props = new Dictionary<int, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; props = new Dictionary<int, object>(source.props); name = source.name; }

		object Get(int id) => props.TryGetValue(id, out object v) ? v : null;
		void Set(int id, object v) { props[id] = v; }
		/// <summary>
		/// True only once a value has been set on this material, while Unity answers whether the
		/// shader declares the property.
		/// </summary>
		public bool HasProperty(string name) => props.ContainsKey(Shader.PropertyToID(name));
		public void SetTexture(int id, Texture t) => Set(id, t);
		public void SetTexture(string name, Texture t) => Set(Shader.PropertyToID(name), t);
		public Texture GetTexture(int id) => Get(id) as Texture;
		public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
		public void SetVector(int id, Vector4 v) => Set(id, v);
		public Vector4 GetVector(int id) => Get(id) is Vector4 v ? v : Vector4.zero;
		public void SetColor(int id, Color c) => Set(id, c);
		public Color GetColor(int id) => Get(id) is Color c ? c : default;
		public void SetMatrix(int id, Matrix4x4 m) => Set(id, m);
		/// <summary>
		/// Always true here, while Unity returns false for a pass the shader lacks.
		/// </summary>
		public bool SetPass(int pass) => true;

		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		// Scale and offset of the main texture live in its "_MainTex_ST" vector (xy scale, zw offset).
		Vector4 ST { get => Get(Shader.PropertyToID("_MainTex_ST")) is Vector4 v ? v : new Vector4(1, 1, 0, 0); set => Set(Shader.PropertyToID("_MainTex_ST"), value); }
		public Vector2 mainTextureOffset { get => new Vector2(ST.z, ST.w); set { Vector4 s = ST; ST = new Vector4(s.x, s.y, value.x, value.y); } }
		public Vector2 mainTextureScale { get => new Vector2(ST.x, ST.y); set { Vector4 s = ST; ST = new Vector4(value.x, value.y, s.z, s.w); } }
	}
}
