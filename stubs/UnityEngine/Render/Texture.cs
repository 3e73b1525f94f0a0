// Stand-in for UnityEngine's Texture, Texture2D, RenderTexture and Graphics: textures keep their size and pixels (blank until set); Texture2D encodes a real PNG; Graphics draws nothing.
using System.IO;
using System.IO.Compression;
namespace UnityEngine {
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf }

	public class Texture : Object {
		public int width, height;
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture {
		Color32[] px;
		public Texture2D(int width, int height) { this.width = width; this.height = height; px = new Color32[width * height]; }

		public byte[] EncodeToPNG() {
			MemoryStream o = new MemoryStream(), raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				for (int y = height - 1; y >= 0; y--) {
					z.WriteByte(0);
					for (int x = 0; x < width; x++) { Color32 c = px[y * width + x]; z.Write(new[] { c.r, c.g, c.b, c.a }); }
				}
			void Int(MemoryStream s, uint v) => s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
			void Chunk(string type, byte[] data) {
				MemoryStream b = new MemoryStream();
				b.Write(System.Text.Encoding.ASCII.GetBytes(type)); b.Write(data);
				Int(o, (uint)data.Length); o.Write(b.ToArray()); Int(o, Crc.Of(b.ToArray()));
			}
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			MemoryStream h = new MemoryStream();
			Int(h, (uint)width); Int(h, (uint)height); h.Write(new byte[] { 8, 6, 0, 0, 0 });
			Chunk("IHDR", h.ToArray()); Chunk("IDAT", raw.ToArray()); Chunk("IEND", new byte[0]);
			return o.ToArray();
		}
	}

	public class RenderTexture : Texture {
		public int depth;
		public RenderTextureFormat format;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
		public void Release() { }
	}

	/// <summary>
	/// Blit and DrawMeshNow do nothing here, unlike Unity, where Blit copies source into dest and
	/// DrawMeshNow draws the mesh at once.
	/// </summary>
	public static class Graphics {
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
	}

	static class Crc {
		internal static uint Of(byte[] b) {
			uint c = 0xFFFFFFFF;
			foreach (byte x in b) { c ^= x; for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320u & (uint)-(int)(c & 1)); }
			return ~c;
		}
	}
}
