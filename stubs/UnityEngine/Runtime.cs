// Part of the stand-in for Unity's engine core (engine not rebuilt): the scene's object list, the lifecycle
// (Awake, OnEnable, OnDisable, OnDestroy as Unity orders them), destruction and level loading.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Runtime {
		internal static int AssetMode;   // >0 while Host.RegisterPrefab's build runs: objects made are assets
		internal static int DeferDepth;  // >0 while a scene is built: Awake/OnEnable wait until it is complete
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static string pendingLevel;

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static GameObject[] SceneObjects() { return objects.ToArray(); }

		internal static IEnumerable<Object> AllSceneObjects(Type type) {
			foreach (GameObject go in SceneObjects()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void ComponentAdded(Component c) {
			if (c.isAsset) return;
			if (c is MonoBehaviour mb) { behaviours.Add(mb); Refresh(mb); }
		}

		internal static void Refresh(Behaviour b) {
			if (b is MonoBehaviour mb) RefreshBehaviour(mb);
		}

		static void RefreshBehaviour(MonoBehaviour mb) {
			if (mb.isAsset || mb.destroyed || DeferDepth > 0 || mb.gameObject == null) return;
			bool active = mb.gameObject.activeInHierarchy;
			if (active && !mb.awoken) {
				mb.awoken = true;
				Messages.CallLifecycle(mb, "Awake");
				if (mb.destroyed) return;
				active = mb.gameObject.activeInHierarchy;
			}
			bool live = active && mb.enabledValue;
			if (live != mb.live) {
				mb.live = live;
				Messages.CallLifecycle(mb, live ? "OnEnable" : "OnDisable");
			}
			if (!active) Scheduler.StopAll(mb);
		}

		internal static void RefreshHierarchy(GameObject go) {
			if (go == null || go.isAsset || DeferDepth > 0) return;
			foreach (Transform t in go.transform.SelfAndDescendants())
				foreach (Component c in t.gameObject.components.ToArray())
					if (c is MonoBehaviour mb) RefreshBehaviour(mb);
		}

		internal static void RefreshAll() {
			foreach (GameObject go in SceneObjects())
				if (!go.destroyed)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb) RefreshBehaviour(mb);
		}

		/// <summary>Runs build with Awake/OnEnable held back until it has finished (as a scene loads).</summary>
		internal static void Deferred(Action build) {
			DeferDepth++;
			try { build(); }
			catch (Exception e) { ReportException(e); }
			finally { DeferDepth--; }
			if (DeferDepth == 0) RefreshAll();
		}

		// destruction
		internal static void QueueDestroy(Object obj, float time) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, time)); }

		internal static void ProcessDestroyQueue() {
			var due = new List<Object>();
			for (int i = 0; i < destroyQueue.Count; i++)
				if (destroyQueue[i].Value <= Time.time + 1e-5f) { due.Add(destroyQueue[i].Key); destroyQueue.RemoveAt(i--); }
			foreach (Object o in due) Object.DestroyImmediate(o);
		}

		static void Disable(MonoBehaviour mb) {
			if (mb.live) { mb.live = false; Messages.CallLifecycle(mb, "OnDisable"); }
		}

		internal static void DestroyGameObject(GameObject go) {
			if (go.destroyed) return;
			var all = new List<Transform>(go.transform.SelfAndDescendants());
			if (!go.isAsset) {
				foreach (Transform t in all) foreach (Component c in t.gameObject.components.ToArray()) if (c is MonoBehaviour mb) Disable(mb);
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) { mb.awoken = false; Messages.CallLifecycle(mb, "OnDestroy"); }
			}
			go.transform.DetachSilently();
			foreach (Transform t in all) {
				GameObject g = t.gameObject;
				foreach (Component c in g.components) {
					c.destroyed = true;
					if (c is MonoBehaviour mb) { Scheduler.StopAll(mb); Scheduler.CancelInvoke(mb, null); behaviours.Remove(mb); }
				}
				g.destroyed = true;
				objects.Remove(g);
			}
		}

		internal static void DestroyComponent(Component c) {
			if (c.destroyed) return;
			if (c is MonoBehaviour mb && !mb.isAsset) {
				Disable(mb);
				if (mb.awoken) { mb.awoken = false; Messages.CallLifecycle(mb, "OnDestroy"); }
				Scheduler.StopAll(mb);
				Scheduler.CancelInvoke(mb, null);
				behaviours.Remove(mb);
			}
			c.destroyed = true;
			c.gameObject?.components.Remove(c);
		}

		// level loading (at the end of the frame)
		internal static void LoadPendingLevel() {
			if (pendingLevel == null) return;
			string name = pendingLevel;
			pendingLevel = null;
			// The current roots are destroyed before the level is looked up, so a name the Host
			// does not know leaves an empty scene and only a warning, unlike Unity, which logs an
			// error and keeps the current scene.
			foreach (GameObject go in SceneObjects())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) Object.DestroyImmediate(go);
			int index;
			Action build = Host.FindScene(name, out string sceneName, out index);
			Application.loadedLevelName = sceneName ?? name;
			Time.timeSinceLevelLoad = 0f;
			if (build == null) { Debug.LogWarning("Level '" + name + "' is not registered with the Host: nothing built"); return; }
			Deferred(build);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.live) Messages.Send(mb, "OnLevelWasLoaded", index);
		}

		internal static void Clear() {
			foreach (GameObject go in SceneObjects())
				if (!go.destroyed && go.transform.parent == null) {
					try { Object.DestroyImmediate(go); } catch (Exception e) { ReportException(e); }
				}
			objects.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			pendingLevel = null;
			AssetMode = 0;
			DeferDepth = 0;
		}

		// helpers
		internal static void ReportException(Exception e) {
			if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
			Debug.LogException(e);
			Host.Exceptions.Add(e);
			// With Host.ThrowExceptions set, the exception is rethrown with its first stack trace,
			// unlike Unity, which only logs an exception thrown from a script and carries on.
			if (Host.ThrowExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
		}
	}
}
