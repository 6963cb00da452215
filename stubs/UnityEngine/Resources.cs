// Stand-in for Unity's Resources and TextAsset (engine not rebuilt): Load gives the assets the Host registered,
// else a text file under the Resources folder beside the program (AppContext.BaseDirectory/Resources/<name>.txt).
using System;
using System.Collections.Generic;
using System.IO;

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
	}

	public partial class TextAsset : Object {
		readonly byte[] data;
		internal TextAsset(byte[] data) { this.data = data; }
		public string text { get { return WWW.DecodeText(data); } }
		public override string ToString() { return text; }
	}
}
