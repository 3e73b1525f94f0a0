// Stand-in for UnityEngine's AudioSource: keeps its settings; a playing source's time runs with the engine's unscaled
// frame time times pitch (audio ignores Time.timeScale) against its clip's length, and a non-looping source stops at the end.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine {
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioSource : Behaviour {
		static readonly List<AudioSource> live = new List<AudioSource>();
		static AudioSource() { EngineHost.preUpdate += Tick; }

		AudioClip c;
		[System.NonSerialized] bool playing, paused;
		[System.NonSerialized] float pos;
		public float volume = 1f, pitch = 1f, spatialBlend, dopplerLevel = 1f, spread, panStereo, minDistance = 1f, maxDistance = 500f, reverbZoneMix = 1f;
		public bool loop, mute, spatialize, playOnAwake = true, bypassEffects, bypassListenerEffects, bypassReverbZones, ignoreListenerPause, ignoreListenerVolume;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		public AudioMixerGroup outputAudioMixerGroup;

		// A new clip stops the old one, as in the engine.
		public AudioClip clip { get => c; set { if (c != value) Stop(); c = value; } }
		public bool isPlaying => playing && !paused;
		public float time { get => pos; set => pos = c == null ? 0f : Mathf.Clamp(value, 0f, c.length); }

		// Play starts from the set time (0 after a stop or an end); called while playing it restarts.
		public void Play() {
			if (c == null) return;
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (isPlaying) pos = 0f;
			playing = true; paused = false;
			if (!live.Contains(this)) live.Add(this);
		}
		public void Stop() { playing = paused = false; pos = 0f; }
		public void Pause() { paused = playing; }
		public void UnPause() { paused = false; }

		void OnEnable() { if (playOnAwake) Play(); }
		void OnDisable() { Stop(); }

		static void Tick() {
			for (int i = live.Count - 1; i >= 0; i--) {
				var s = live[i];
				if (!s || !s.playing) { live.RemoveAt(i); continue; }
				if (s.paused || AudioListener.pause && !s.ignoreListenerPause) continue;
				float len = s.c.length;
				s.pos += Time.unscaledDeltaTime * s.pitch;
				if (s.pos < len && s.pos >= 0f) continue;
				if (s.loop) s.pos = Mathf.Repeat(s.pos, len);
				else s.Stop();
			}
		}
	}
}
