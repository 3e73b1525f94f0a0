// Stand-in for the rest of UnityEngine's rendering side: Light, RenderSettings, Gizmos, Cursor, SystemInfo, SleepTimeout, SystemLanguage, Animation, Animator and ParticleSystem. Plain holders that keep what is set and draw or play nothing.
using UnityEngine.Rendering;
namespace UnityEngine {
	public enum LightType { Spot, Directional, Point, Area }
	public class Light : Behaviour {
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f, range = 10f;
	}

	public static class RenderSettings {
		public static AmbientMode ambientMode;
		public static Color ambientLight;
		public static float ambientIntensity = 1f;
	}

	public static class Gizmos {
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public enum CursorMode { Auto, ForceSoftware }
	public static class Cursor {
		public static bool visible = true;
		internal static Texture2D texture;
		internal static Vector2 hotspot;
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { Cursor.texture = texture; Cursor.hotspot = hotspot; }
	}

	// This desktop runs the stand-in's image effects (which draw nothing).
	public static class SystemInfo {
		public static bool supportsImageEffects => true;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1, SystemSetting = -2;
	}

	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
		Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
		ChineseSimplified, ChineseTraditional, Unknown
	}

	// A blank clip: it lasts a set time and animates nothing.
	public class AnimationClip : Object {
		public float length { get; internal set; } = 1f;
	}

	public class Animation : Behaviour {
		public AnimationClip clip;
		float start;
		bool playing;
		public bool Play() {
			if (clip == null) return false;
			start = Time.time;
			return playing = true;
		}
		public bool isPlaying => playing && Time.time - start < clip.length;
	}

	public class Animator : Behaviour {
		public static int StringToHash(string name) => (int)Crc.Of(System.Text.Encoding.UTF8.GetBytes(name));
	}

	public class ParticleSystem : Component {
		public struct Particle {
			public Vector3 position, velocity;
		}
		Particle[] particles = new Particle[0];
		public int particleCount => particles.Length;
		public int GetParticles(Particle[] buffer) {
			int n = Mathf.Min(buffer.Length, particles.Length);
			System.Array.Copy(particles, buffer, n);
			return n;
		}
		public void SetParticles(Particle[] buffer, int size) {
			Particle[] p = new Particle[size];
			System.Array.Copy(buffer, p, size);
			particles = p;
		}
	}
}

namespace UnityEngine.Animations {
	// Only the namespace is named by the game (a using directive).
	public enum Axis { None = 0, X = 1, Y = 2, Z = 4 }
}

namespace UnityEngine.UI {
	// Only the namespace is named by the game (using directives).
	public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }
}
