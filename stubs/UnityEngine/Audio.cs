// Stand-in for Unity's AudioSource and AudioClip (engine not rebuilt): no sound device;
// a source keeps its play state, which lasts the clip's length in game time (one-shots too).
using System;

namespace UnityEngine {
	public partial class AudioClip : Object {
		float lengthValue;
		public float length { get { return lengthValue; } }
		/// <summary>
		/// This is always true in this stub. In Unity, a streamed or downloaded clip reports false
		/// until it has loaded.
		/// </summary>
		public bool isReadyToPlay { get { return true; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			return new AudioClip { name = name, lengthValue = (float)lengthSamples / Math.Max(1, frequency) };
		}
		/// <summary>Stand-in helper: a silent clip of the given length in seconds.</summary>
		public static AudioClip Create(string name, float lengthSeconds) { return Create(name, (int)(lengthSeconds * 44100), 1, 44100, false, false); }
	}

	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

	public partial class AudioSource : Behaviour {
		public AudioClip clip;
		public float pitch = 1f;
		public bool loop;
		bool playing;
		float startedAt, oneShotsUntil = -1f;

		float ClipLength { get { return clip == null ? 0f : clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)); } }
		public bool isPlaying {
			get {
				if (Time.time < oneShotsUntil) return true;
				if (!playing || clip == null) return false;
				// Playing time is counted in Time.time, so Time.timeScale stretches it, unlike
				// Unity's audio. For example, a 2 s clip at pitch 2 counts as playing for 1 s of
				// game time.
				return loop || Time.time - startedAt < ClipLength;
			}
		}

		public void Play() {
			if (clip == null) return;
			playing = true; startedAt = Time.time;
			lock (Host.PlayedClips) Host.PlayedClips.Add(clip.name);
		}
		public void Stop() { playing = false; oneShotsUntil = -1f; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		public void PlayOneShot(AudioClip c, float volumeScale) {
			if (c == null) return;
			oneShotsUntil = Mathf.Max(oneShotsUntil, Time.time + c.length);
			lock (Host.PlayedClips) Host.PlayedClips.Add(c.name);
		}
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { PlayClipAtPoint(c, position, 1f); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) {
			if (c == null) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var source = go.AddComponent<AudioSource>();
			source.clip = c;
			source.Play();
			Object.Destroy(go, c.length);
		}
	}
}
