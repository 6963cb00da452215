// Part of the stand-in for Unity's engine core (engine not rebuilt): finds script methods by name through
// reflection (public and non-public, inherited too) for lifecycle calls, SendMessage and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Messages {
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] Methods(Type type, string name) {
			lock (cache) {
				if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(Flags)) {
						if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
						MethodInfo b = m.GetBaseDefinition();
						if (list.Exists(x => x.GetBaseDefinition() == b)) continue;
						list.Add(m);
					}
				return cache[(type, name)] = list.ToArray();
			}
		}

		/// <summary>The overload Unity would call: one taking the value, else none; with no value, none, else one taking null.</summary>
		internal static MethodInfo FindMethod(Type type, string name, object value, bool hasValue) {
			MethodInfo none = null, takes = null, takesNull = null;
			foreach (MethodInfo m in Methods(type, name)) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { none = none ?? m; continue; }
				Type pt = ps[0].ParameterType;
				if (value != null && pt.IsInstanceOfType(value)) { if (takes == null || pt == value.GetType()) takes = m; }
				else if (value == null && !pt.IsValueType) takesNull = takesNull ?? m;
			}
			if (value != null) return takes ?? none;
			return none ?? takesNull;
		}

		internal static object Call(MonoBehaviour target, MethodInfo m, object value) {
			try {
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
			} catch (Exception e) {
				Runtime.ReportException(e);
				return null;
			}
		}

		internal static void CallLifecycle(MonoBehaviour mb, string name) {
			MethodInfo m = null;
			foreach (MethodInfo x in Methods(mb.GetType(), name)) if (x.GetParameters().Length == 0) { m = x; break; }
			if (m == null) return;
			object r = Call(mb, m, null);
			if (r is IEnumerator e && name == "Start") Scheduler.Start(mb, e);
		}

		/// <summary>Calls name(value) on one script; true when it has the method.</summary>
		internal static bool Send(MonoBehaviour mb, string name, object value) {
			MethodInfo m = FindMethod(mb.GetType(), name, value, value != null);
			if (m == null) return false;
			object r = Call(mb, m, value);
			if (r is IEnumerator e) Scheduler.Start(mb, e);
			return true;
		}

		internal static bool SendToObject(GameObject go, string name, object value) {
			if (go == null || (!go.isAsset && !go.activeInHierarchy)) return false;
			bool got = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) got |= Send(mb, name, value);
			return got;
		}
	}
}
