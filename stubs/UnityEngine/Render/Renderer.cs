// Stand-in for UnityEngine's Renderer, MeshRenderer, MeshFilter and LineRenderer: plain holders of what is set; bounds come from the mesh and transform; nothing is drawn.
using UnityEngine.Rendering;
namespace UnityEngine {
	public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

	public class Renderer : Component {
		Material[] mats = new Material[1];
		[System.NonSerialized] Material inst;
		public bool enabled { get; set; } = true;
		public int sortingOrder, sortingLayerID;
		/// <summary>
		/// Kept apart from sortingLayerID here; Unity keeps the two in step.
		/// </summary>
		public string sortingLayerName = "Default";
		public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
		public ReflectionProbeUsage reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
		public MotionVectorGenerationMode motionVectorGenerationMode;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public bool receiveShadows = true;

		public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }
		public Material sharedMaterial {
			get => mats.Length > 0 ? mats[0] : null;
			set { Material[] m = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1]; m[0] = value; mats = m; }
		}
		// The first read gives this renderer its own copy of the shared material, as the engine does.
		public Material material {
			get { if (sharedMaterial != null && sharedMaterial != inst) sharedMaterial = inst = new Material(sharedMaterial); return sharedMaterial; }
			set => sharedMaterial = inst = value;
		}

		public Bounds bounds {
			get {
				MeshFilter mf = GetComponent<MeshFilter>();
				Transform t = transform;
				if (mf == null || mf.sharedMesh == null) return new Bounds(t.position, Vector3.zero);
				Bounds m = mf.sharedMesh.bounds, b = new Bounds(t.TransformPoint(m.min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? m.min.x : m.max.x, (i & 2) == 0 ? m.min.y : m.max.y, (i & 4) == 0 ? m.min.z : m.max.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component {
		public Mesh sharedMesh;
	}

	public class LineRenderer : Renderer {
		/// <summary>
		/// Setting this does not resize the stored points, unlike Unity; only SetVertexCount and
		/// SetPositions do.
		/// </summary>
		public int positionCount;
		public float startWidth = 1f, endWidth = 1f;
		Vector3[] points = new Vector3[0];
		public void SetVertexCount(int count) { positionCount = count; System.Array.Resize(ref points, count); }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetPositions(Vector3[] positions) { Vector3[] p = new Vector3[positionCount]; System.Array.Copy(positions, p, Mathf.Min(positionCount, positions.Length)); points = p; }
		public Vector3 GetPosition(int index) => points[index];
	}
}

namespace UnityEngine.Rendering {
	public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2 }
	public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}
