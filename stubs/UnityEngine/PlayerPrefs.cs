// Stand-in for Unity's PlayerPrefs (engine not rebuilt): in memory, with Unity's defaults (0, 0f, "").
using System.Collections.Generic;

namespace UnityEngine {
	public sealed partial class PlayerPrefs {
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { lock (values) values[key] = value; }
		public static void SetFloat(string key, float value) { lock (values) values[key] = value; }
		public static void SetString(string key, string value) { lock (values) values[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { lock (values) return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { lock (values) return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void DeleteKey(string key) { lock (values) values.Remove(key); }
		public static void DeleteAll() { lock (values) values.Clear(); }
	}
}
