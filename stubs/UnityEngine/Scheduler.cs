// Part of the stand-in for Unity's engine core (engine not rebuilt): runs coroutines (yield null,
// WaitForSeconds, WWW, nested IEnumerator / Coroutine, WaitForEndOfFrame) and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	internal static class Scheduler {
		static readonly List<Coroutine> running = new List<Coroutine>();
		sealed class Pending { public MonoBehaviour target; public string method; public float due, repeat; }
		static readonly List<Pending> invokes = new List<Pending>();

		internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine) {
			if (routine == null) return null;
			if (mb.destroyed || (!mb.isAsset && !mb.gameObject.activeInHierarchy)) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = mb };
			c.stack.Push(routine);
			running.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c) {
			c.stepFrame = Time.frameCount;
			c.waitFor = null;
			while (!c.done) {
				IEnumerator e = c.stack.Peek();
				bool moved;
				try { moved = e.MoveNext(); }
				catch (Exception ex) { Finish(c); Runtime.ReportException(ex); return; }
				if (c.done) return;
				if (!moved) {
					c.stack.Pop();
					if (c.stack.Count == 0) Finish(c);
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
				c.waitFor = y;
				if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				return;
			}
		}

		static void Finish(Coroutine c) { c.done = true; running.Remove(c); }

		static bool Ready(Coroutine c, bool endOfFrame) {
			object y = c.waitFor;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || c.stepFrame == Time.frameCount) return false;
			if (y == null) return true;
			if (y is WaitForSeconds) return Time.time + 1e-5f >= c.resumeAt;
			if (y is WWW www) return www.isDone;
			if (y is Coroutine other) return other.done;
			if (y is AsyncOperation op) return op.isDone;
			return true;
		}

		/// <summary>Resumes every coroutine whose wait is over (after Update, or at the end of the frame).</summary>
		internal static void Tick(bool endOfFrame) {
			foreach (Coroutine c in running.ToArray()) {
				if (c.done) continue;
				if (c.owner.destroyed) { Finish(c); continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
		}

		internal static void StopAll(MonoBehaviour mb) { StopWhere(c => ReferenceEquals(c.owner, mb)); }
		static void StopWhere(Predicate<Coroutine> match) {
			foreach (Coroutine c in running.ToArray()) if (match(c)) Finish(c);
		}

		internal static void Invoke(MonoBehaviour mb, string method, float time, float repeat) {
			invokes.Add(new Pending { target = mb, method = method, due = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method) {
			invokes.RemoveAll(p => ReferenceEquals(p.target, mb) && (method == null || p.method == method));
		}
		internal static void TickInvokes() {
			foreach (Pending p in invokes.ToArray()) {
				if (!invokes.Contains(p) || p.due > Time.time + 1e-5f) continue;
				if (p.target.destroyed) { invokes.Remove(p); continue; }
				if (p.repeat > 0f) p.due += p.repeat; else invokes.Remove(p);
				if (!Messages.Send(p.target, p.method, null))
					Debug.LogError("Trying to Invoke method: " + p.target.GetType().Name + "." + p.method + " couldn't be called.");
			}
		}

		internal static void Clear() { running.Clear(); invokes.Clear(); }
	}
}
