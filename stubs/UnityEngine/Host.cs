// Stand-in for what Unity itself does around the scripts (engine not rebuilt): the player loop, scenes and
// prefabs registered by name, screen size, application pause, and a reset between tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine {
	public static class Host {
		public static float FrameDeltaTime = 1f / 30f;
		public static List<string> OpenedURLs = new List<string>();
		/// <summary>Every Debug message (errors prefixed "Error: ", warnings "Warning: ").</summary>
		public static List<string> Logs = new List<string>();
		/// <summary>Every Debug.LogError / exception message.</summary>
		public static List<string> Errors = new List<string>();
		/// <summary>Exceptions thrown by scripts (logged and swallowed as Unity does, unless ThrowExceptions).</summary>
		public static List<Exception> Exceptions = new List<Exception>();
		public static bool ThrowExceptions;
		/// <summary>Names of the clips AudioSources started (Play, PlayOneShot, PlayClipAtPoint).</summary>
		public static List<string> PlayedClips = new List<string>();

		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();

		public static void Reset() {
			Runtime.Clear();
			Scheduler.Clear();
			while (posted.TryDequeue(out _)) {}
			scenes.Clear();
			Resources.assets.Clear();
			PlayerPrefs.DeleteAll();
			FrameDeltaTime = 1f / 30f;
			Time.Reset();
			Screen.Reset();
			Application.loadedLevelName = "";
			OpenedURLs.Clear();
			Logs.Clear();
			Errors.Clear();
			Exceptions.Clear();
			PlayedClips.Clear();
		}

		public static GameObject RegisterPrefab(string name, Func<GameObject> build) {
			GameObject go;
			Runtime.AssetMode++;
			try { go = build(); } finally { Runtime.AssetMode--; }
			Resources.assets[name] = go;
			return go;
		}
		public static void RegisterAsset(string name, Object asset) { Resources.assets[name] = asset; }

		public static void RegisterScene(string name, Action build) {
			scenes.RemoveAll(s => string.Equals(s.Key, name, StringComparison.OrdinalIgnoreCase));
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}
		internal static Action FindScene(string name, out string sceneName, out int index) {
			for (index = 0; index < scenes.Count; index++)
				if (string.Equals(scenes[index].Key, name, StringComparison.OrdinalIgnoreCase)) { sceneName = scenes[index].Key; return scenes[index].Value; }
			sceneName = null;
			index = -1;
			return null;
		}

		/// <summary>Application.LoadLevel(name), then one frame (the level is built at that frame's end).</summary>
		public static void LoadScene(string name) { Application.LoadLevel(name); RunFrame(); }

		/// <summary>Builds objects as a loading scene does: Awake/OnEnable run once build has finished.</summary>
		public static void Build(Action build) { Runtime.Deferred(build); }

		public static void RunFrame() {
			Time.BeginFrame(FrameDeltaTime);
			int n = posted.Count;
			for (int i = 0; i < n && posted.TryDequeue(out Action a); i++) {
				try { a(); } catch (Exception e) { Runtime.ReportException(e); }
			}
			foreach (MonoBehaviour mb in Runtime.behaviours.ToArray())
				if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Messages.CallLifecycle(mb, "Start"); }
			foreach (MonoBehaviour mb in Runtime.behaviours.ToArray())
				if (mb.live && mb.started && !mb.destroyed) Messages.CallLifecycle(mb, "Update");
			Scheduler.TickInvokes();
			Scheduler.Tick(false);
			foreach (MonoBehaviour mb in Runtime.behaviours.ToArray())
				if (mb.live && mb.started && !mb.destroyed) Messages.CallLifecycle(mb, "LateUpdate");
			Scheduler.Tick(true);
			Runtime.ProcessDestroyQueue();
			Runtime.LoadPendingLevel();
		}

		public static void RunFor(float seconds) {
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameDeltaTime - 1e-3));
			for (int i = 0; i < frames; i++) RunFrame();
		}

		public static bool RunUntil(Func<bool> condition, float realTimeoutSeconds = 10f) {
			var clock = Stopwatch.StartNew();
			while (!condition()) {
				if (clock.Elapsed.TotalSeconds > realTimeoutSeconds) return false;
				RunFrame();
				Thread.Sleep(1);
			}
			return true;
		}

		public static void Post(Action action) { if (action != null) posted.Enqueue(action); }

		public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }

		public static void SendApplicationPause(bool paused) {
			foreach (MonoBehaviour mb in Runtime.behaviours.ToArray())
				if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnApplicationPause", paused);
		}
	}
}
