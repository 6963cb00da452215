// Stand-in for Unity's UnityEngine.Object (engine not rebuilt): names, destroy with Unity's "fake null",
// Instantiate (copies a hierarchy and remaps references inside it), DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public partial class Object {
		static int nextId;
		int instanceId = ++nextId;
		string objectName = "";
		internal bool destroyed;
		internal bool isAsset = Runtime.AssetMode > 0;

		public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !this); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (IsNull(obj)) return;
			Runtime.QueueDestroy(obj, Time.time + t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so an asset is destroyed anyway, unlike
		/// Unity, which refuses to destroy an asset with an error unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) {
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target) {
			if (IsNull(target)) return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }

		public static Object FindObjectOfType(Type type) {
			foreach (Object o in Runtime.AllSceneObjects(type)) return o;
			return null;
		}
		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Runtime.AllSceneObjects(type)).ToArray(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object {
			var list = new List<T>();
			foreach (Object o in Runtime.AllSceneObjects(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}
}

namespace UnityEngine {
	public partial class Object {
		/// <summary>A copy of a non-GameObject asset (texture, clip, material) with its own identity.</summary>
		internal Object CloneAsset() {
			var o = (Object)MemberwiseClone();
			o.instanceId = ++nextId;
			o.isAsset = Runtime.AssetMode > 0;
			o.name = name + "(Clone)";
			return o;
		}
	}
}
