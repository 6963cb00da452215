// Stand-in for Unity's Application (engine not rebuilt): LoadLevel (done at the end of the frame by the Host),
// OpenURL (recorded in Host.OpenedURLs and printed), platform and paths.
using System;
using System.IO;

namespace UnityEngine {
	public sealed partial class Application {
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static bool isLoadingLevel { get; internal set; }
		public static int levelCount { get { return Host.SceneCount; } }
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool runInBackground;
		public static int targetFrameRate = -1;
		public static string version = "1.0";
		public static string bundleIdentifier = "com.example.quiz";
		public static string unityVersion { get { return "4.6.0f3"; } }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string persistentDataPath { get { return Path.Combine(Path.GetTempPath(), "engine-standin-data"); } }
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }
		public static bool quitRequested { get; internal set; }

		public static void LoadLevel(string name) { Runtime.pendingLevel = name ?? ""; }
		public static void LoadLevel(int index) { LoadLevel(Host.SceneName(index)); }
		public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(); }
		public static AsyncOperation LoadLevelAsync(int index) { LoadLevel(index); return new AsyncOperation(); }

		public static void OpenURL(string url) {
			lock (Host.OpenedURLs) Host.OpenedURLs.Add(url);
			Console.WriteLine("OpenURL: " + url);
		}
		public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
		public static void ExternalCall(string functionName, params object[] args) {}
		public static bool CanStreamedLevelBeLoaded(string name) { return Host.FindScene(name, out _, out _) != null; }
	}

	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13, FlashPlayer = 15,
		WP8Player = 20, MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, BlackBerryPlayer = 22
	}
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown, Hungarian = Hugarian
	}
}
