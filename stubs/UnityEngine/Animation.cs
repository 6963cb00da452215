// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and AnimationCurve (engine not rebuilt):
// nothing moves; a played clip counts as playing for its length in game time (forever when it loops).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public partial class Animation : Behaviour, IEnumerable {
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public bool animatePhysics;
		public AnimationCullingType cullingType;
		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationState current;
		float startedAt;

		public AnimationState this[string name] {
			get {
				AnimationState s = states.Find(x => x.name == name);
				if (s == null && clip != null && clip.name == name) AddClip(clip, name);
				return states.Find(x => x.name == name);
			}
		}
		public int GetClipCount() { return states.Count; }
		public void AddClip(AnimationClip c, string newName) { states.RemoveAll(x => x.name == newName); states.Add(new AnimationState { name = newName, clip = c, wrapMode = c != null ? c.wrapMode : WrapMode.Default }); }
		public void RemoveClip(string clipName) { states.RemoveAll(x => x.name == clipName); }
		public AnimationClip GetClip(string name) { return this[name]?.clip; }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		public bool isPlaying {
			get {
				if (current == null) return false;
				if (!current.enabled) return false;
				WrapMode w = current.wrapMode != WrapMode.Default ? current.wrapMode : wrapMode;
				return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever || Time.time - startedAt < current.length / Mathf.Max(0.01f, Mathf.Abs(current.speed));
			}
		}
		public bool IsPlaying(string name) { return isPlaying && current.name == name; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string name) {
			AnimationState s = this[name];
			if (s == null) return false;
			current = s; s.enabled = true; s.time = 0f; startedAt = Time.time;
			return true;
		}
		public bool Play(string name, PlayMode mode) { return Play(name); }
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name); }
		public AnimationState PlayQueued(string name) { Play(name); return current; }
		public AnimationState PlayQueued(string name, QueueMode queue) { Play(name); return current; }
		public void Blend(string name) {}
		public void Blend(string name, float targetWeight) {}
		public void Stop() { if (current != null) current.enabled = false; current = null; }
		public void Stop(string name) { if (current != null && current.name == name) Stop(); }
		public void Rewind() { startedAt = Time.time; }
		public void Rewind(string name) { Rewind(); }
		public void Sample() {}
	}

	public partial class AnimationState : TrackedReference {
		public string name;
		public AnimationClip clip;
		public bool enabled;
		public float weight = 1f, speed = 1f, time, normalizedSpeed = 1f;
		public WrapMode wrapMode;
		public int layer;
		public AnimationBlendMode blendMode;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
		public void AddMixingTransform(Transform mix) {}
	}

	public partial class TrackedReference {}

	public partial class AnimationClip : Object {
		public float length = 1f;
		public float frameRate = 60f;
		public WrapMode wrapMode;
		public Bounds localBounds;
		public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve) {}
		public void ClearCurves() {}
	}

	public partial struct Keyframe {
		public float time, value, inTangent, outTangent;
		public int tangentMode;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; tangentMode = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; tangentMode = 0; }
	}

	public partial class AnimationCurve {
		public Keyframe[] keys;
		public WrapMode preWrapMode, postWrapMode;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public AnimationCurve() : this(new Keyframe[0]) {}
		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }
		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key) {
			var list = new List<Keyframe>(keys) { key };
			list.Sort((a, b) => a.time.CompareTo(b.time));
			keys = list.ToArray();
			return list.IndexOf(key);
		}
		/// <summary>Cubic Hermite between keys, as Unity evaluates curves.</summary>
		public float Evaluate(float t) {
			if (keys.Length == 0) return 0f;
			if (t <= keys[0].time) return keys[0].value;
			if (t >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			for (int i = 0; i < keys.Length - 1; i++) {
				Keyframe a = keys[i], b = keys[i + 1];
				if (t > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0) return b.value;
				float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
				return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
		public static AnimationCurve Linear(float ts, float vs, float te, float ve) {
			float k = te == ts ? 0 : (ve - vs) / (te - ts);
			return new AnimationCurve(new Keyframe(ts, vs, 0, k), new Keyframe(te, ve, k, 0));
		}
		public static AnimationCurve EaseInOut(float ts, float vs, float te, float ve) { return new AnimationCurve(new Keyframe(ts, vs), new Keyframe(te, ve)); }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend, Additive }
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }
	public enum Space { World = 0, Self = 1 }
}
