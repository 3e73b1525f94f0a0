// Stand-in for UnityEngine's LayerMask: a layer bit mask; layer names come from a table the host may set.
namespace UnityEngine {
	public struct LayerMask {
		public static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };
		int m_Mask;
		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
		public static int NameToLayer(string name) => System.Array.IndexOf(layerNames, name);
	}
}
