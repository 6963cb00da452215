// Part of the stand-in for Unity's Object.Instantiate (engine not rebuilt): copies a hierarchy with its
// components and their fields, pointing references inside the copy (also inside lists and arrays) at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Cloner {
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.CloneAsset();

			bool toScene = Runtime.AssetMode == 0;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var copies = new List<GameObject>();
			GameObject root;
			Runtime.AssetMode++;
			try {
				root = CopyTree(source.transform, map, copies);
				foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			} finally { Runtime.AssetMode--; }

			root.name = source.name + "(Clone)";
			if (position.HasValue) root.transform.localPosition = position.Value;
			if (rotation.HasValue) root.transform.localRotation = rotation.Value;
			if (!position.HasValue) {
				root.transform.localPosition = source.transform.position;
				root.transform.localRotation = source.transform.rotation;
			}
			root.transform.localScale = source.transform.localScale;
			if (toScene) {
				foreach (GameObject go in copies) {
					go.isAsset = false;
					Runtime.Register(go);
					foreach (Component c in go.components) {
						c.isAsset = false;
						if (c is MonoBehaviour mb) Runtime.behaviours.Add(mb);
					}
				}
				Runtime.RefreshHierarchy(root);
			}
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(Transform src, Dictionary<Object, Object> map, List<GameObject> copies) {
			GameObject from = src.gameObject;
			var go = new GameObject(from.name);
			copies.Add(go);
			go.layer = from.layer;
			go.tag = from.tag;
			go.activeSelfValue = from.activeSelfValue;
			map[from] = go;
			map[src] = go.transform;
			go.transform.localPosition = src.localPosition;
			go.transform.localRotation = src.localRotation;
			go.transform.localScale = src.localScale;
			foreach (Component c in from.components) {
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(go);
				if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.children.ToArray()) CopyTree(child, map, copies).transform.parent = go.transform;
			return go;
		}

		static bool IsEngineBase(Type t) {
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object);
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags)) {
					// This copies every field not marked NonSerialized except delegates, private
					// ones too. Unity's Instantiate copies only serialized fields, so a private
					// field there keeps its initial value rather than the original's.
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object r) ? r : o;
			if (v is Array a && !a.GetType().GetElementType().IsValueType) {
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is Array va) return va.Clone();
			Type type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v) list.Add(Remap(item, map));
				return list;
			}
			// Other objects, such as a Dictionary, are shared with the original. Unity deep-copies
			// serializable classes and does not copy a Dictionary.
			return v;
		}
	}
}
