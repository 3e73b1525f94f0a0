// Stand-in for UnityEngine's AudioListener and the low- and high-pass filter components: plain holders of their settings.
namespace UnityEngine {
	public class AudioListener : Behaviour {
		// Pauses every source that does not ignore the listener's pause.
		public static bool pause;
	}

	public class AudioLowPassFilter : Behaviour {
		public float cutoffFrequency = 5000f, lowpassResonanceQ = 1f;
	}

	public class AudioHighPassFilter : Behaviour {
		public float cutoffFrequency = 5000f, highpassResonanceQ = 1f;
	}
}
