// Stand-in for Unity's Application (engine not rebuilt): LoadLevel (done at the end of the frame by the Host)
// and OpenURL (recorded in Host.OpenedURLs and printed).
using System;

namespace UnityEngine {
	public sealed partial class Application {
		public static string loadedLevelName { get; internal set; } = "";

		public static void LoadLevel(string name) { Runtime.pendingLevel = name ?? ""; }

		public static void OpenURL(string url) {
			lock (Host.OpenedURLs) Host.OpenedURLs.Add(url);
			Console.WriteLine("OpenURL: " + url);
		}
	}
}
