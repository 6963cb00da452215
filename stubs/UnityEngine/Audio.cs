// Stand-in for Unity's AudioSource, AudioClip and AudioListener (engine not rebuilt): no sound device;
// a source keeps its play state, which lasts the clip's length in game time (one-shots too).
using System;

namespace UnityEngine {
	public partial class AudioClip : Object {
		float lengthValue;
		public float length { get { return lengthValue; } }
		public int samples { get; private set; }
		public int frequency { get; private set; } = 44100;
		public int channels { get; private set; } = 1;
		public bool isReadyToPlay { get { return true; } }
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			return new AudioClip { name = name, samples = lengthSamples, channels = Math.Max(1, channels), frequency = Math.Max(1, frequency), lengthValue = (float)lengthSamples / Math.Max(1, frequency) };
		}
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return Create(name, lengthSamples, channels, frequency, false, stream); }
		/// <summary>Stand-in helper: a silent clip of the given length in seconds.</summary>
		public static AudioClip Create(string name, float lengthSeconds) { return Create(name, (int)(lengthSeconds * 44100), 1, 44100, false, false); }
		public bool SetData(float[] data, int offsetSamples) { return true; }
		public bool GetData(float[] data, int offsetSamples) { Array.Clear(data, 0, data.Length); return true; }
	}

	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public partial class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute, loop, bypassEffects, ignoreListenerVolume, ignoreListenerPause;
		public bool playOnAwake = true;
		public float panLevel = 1f, pan, spread, dopplerLevel = 1f, minDistance = 1f, maxDistance = 500f;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		bool playing, paused;
		float startedAt, pausedAt, oneShotsUntil = -1f;

		float ClipLength { get { return clip == null ? 0f : clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)); } }
		public bool isPlaying {
			get {
				if (Time.time < oneShotsUntil) return true;
				if (!playing || paused || clip == null) return false;
				return loop || Time.time - startedAt < ClipLength;
			}
		}
		public float time {
			get {
				if (!playing || clip == null || clip.length <= 0f) return 0f;
				float t = ((paused ? pausedAt : Time.time) - startedAt) * pitch;
				return loop ? t % clip.length : Mathf.Min(t, clip.length);
			}
			set { startedAt = Time.time - value / Mathf.Max(0.01f, pitch); }
		}
		public int timeSamples { get { return clip == null ? 0 : (int)(time * clip.frequency); } set { if (clip != null) time = (float)value / clip.frequency; } }

		public void Play() {
			if (clip == null) return;
			playing = true; paused = false; startedAt = Time.time;
			lock (Host.PlayedClips) Host.PlayedClips.Add(clip.name);
		}
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); startedAt += delay; }
		public void Stop() { playing = false; paused = false; oneShotsUntil = -1f; }
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
		public void UnPause() { if (paused) { paused = false; startedAt += Time.time - pausedAt; } }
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
			source.volume = volume;
			source.Play();
			Object.Destroy(go, c.length);
		}
	}

	public partial class AudioListener : Behaviour {
		public static float volume = 1f;
		public static bool pause;
	}
}
