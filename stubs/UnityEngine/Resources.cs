// Stand-in for Unity's Resources and TextAsset (engine not rebuilt): Load gives the assets the Host registered,
// else a text file under the Resources folder beside the program (AppContext.BaseDirectory/Resources/<name>.txt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	public sealed partial class Resources {
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] textExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm" };

		public static Object Load(string path) {
			if (string.IsNullOrEmpty(path)) return null;
			if (assets.TryGetValue(path, out Object found) && found) return found;
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string ext in textExtensions) {
				string file = Path.Combine(folder, path.Replace('/', Path.DirectorySeparatorChar) + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}
		public static Object Load(string path, Type systemTypeInstance) {
			Object o = Load(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object[] LoadAll(string path) {
			var list = new List<Object>();
			string prefix = path.TrimEnd('/') + "/";
			foreach (var pair in assets) if (path.Length == 0 || pair.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) list.Add(pair.Value);
			return list.ToArray();
		}
		public static void UnloadAsset(Object assetToUnload) {}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public partial class TextAsset : Object {
		readonly byte[] data;
		public TextAsset() : this(new byte[0]) {}
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) {}
		internal TextAsset(byte[] data) { this.data = data; }
		public string text { get { return WWW.DecodeText(data); } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return text; }
	}
}
