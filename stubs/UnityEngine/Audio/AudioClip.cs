// Stand-in for UnityEngine's AudioClip: silent sample data of a set size; a blank clip lasts one second.
namespace UnityEngine {
	public class AudioClip : Object {
		int s = 44100, f = 44100, ch = 1;
		public int samples => s;
		public int frequency => f;
		public int channels => ch;
		public float length => (float)s / f;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, s = lengthSamples, ch = channels, f = frequency };
		}
	}
}
