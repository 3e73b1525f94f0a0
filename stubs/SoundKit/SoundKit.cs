// Stand-in for SoundKit: plays clips through AudioSources on one kept object; positional sounds fade with
// the distance to the listener and pan with the horizontal offset; music fades in and out.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundKit : MonoBehaviour {
	static SoundKit _instance;
	readonly List<SKSound> playing = new List<SKSound>();
	public SKSound backgroundSound;

	public static SoundKit instance {
		get {
			if (_instance == null) {
				var go = new GameObject("SoundKit");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<SoundKit>();
			}
			return _instance;
		}
	}

	void Awake() { _instance = this; }

	public SKSound playSound(AudioClip audioClip, float volume = 1f, float pitch = 1f, float pan = 0f) {
		var sound = new SKSound(gameObject.AddComponent<AudioSource>(), volume);
		sound.audioSource.clip = audioClip;
		sound.audioSource.pitch = pitch;
		sound.audioSource.panStereo = pan;
		sound.audioSource.Play();
		playing.Add(sound);
		return sound;
	}

	public SKSound playSoundLooped(AudioClip audioClip) {
		SKSound sound = playSound(audioClip);
		sound.setLoop(true);
		return sound;
	}

	public void playBackgroundMusic(AudioClip audioClip, bool loop, bool fadeOutCurrent, bool fadeIn, float fadeOutDuration, float fadeInDuration) {
		if (backgroundSound != null)
			StartCoroutine(Fade(backgroundSound, 0f, fadeOutCurrent ? fadeOutDuration : 0f));
		backgroundSound = playSound(audioClip, fadeIn ? 0f : 1f);
		backgroundSound.setLoop(loop);
		if (fadeIn)
			StartCoroutine(Fade(backgroundSound, 1f, fadeInDuration));
	}

	// Fading to zero stops the sound.
	IEnumerator Fade(SKSound sound, float to, float duration) {
		float from = sound.volume;
		for (float t = 0; t < duration; t += Time.unscaledDeltaTime) {
			sound.audioSource.volume = sound.volume = Mathf.Lerp(from, to, t / duration);
			yield return null;
		}
		sound.audioSource.volume = sound.volume = to;
		if (to == 0f)
			sound.stop();
	}

	void Update() {
		for (int i = playing.Count - 1; i >= 0; i--) {
			SKSound s = playing[i];
			if (s.tracked != null && s.listener != null)
				s.UpdatePositionalAudio(s.tracked.position, s.listener.position);
			if (!s.audioSource.isPlaying) {
				Destroy(s.audioSource);
				playing.RemoveAt(i);
			}
		}
	}

	public class SKSound {
		public static float LISTENER_INNER_RADIUS = 20f, LISTENER_OUTER_RADIUS = 200f, PAN_WIDTH = 200f;
		public AudioSource audioSource;
		public float volume;
		public Transform tracked, listener;

		public SKSound(AudioSource audioSource, float volume) {
			this.audioSource = audioSource;
			this.volume = audioSource.volume = volume;
		}

		public void setLoop(bool loop) { audioSource.loop = loop; }

		public void setTracked(Transform target, Transform listener) {
			tracked = target;
			this.listener = listener;
			UpdatePositionalAudio(target.position, listener.position);
		}

		// Full volume within the inner radius, silent beyond the outer one, linear between.
		public void UpdatePositionalAudio(Vector3 worldPosition, Vector3 listenerPosition) {
			float dist = Vector2.Distance(worldPosition, listenerPosition);
			audioSource.volume = volume * (1f - Mathf.InverseLerp(LISTENER_INNER_RADIUS, LISTENER_OUTER_RADIUS, dist));
			audioSource.panStereo = Mathf.Clamp((worldPosition.x - listenerPosition.x) / PAN_WIDTH, -1f, 1f);
		}

		public void stop() { audioSource.Stop(); }
	}
}
