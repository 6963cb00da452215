// Stand-in for Unity's Debug (engine not rebuilt): Log and LogWarning print only when env UNITY_LOG=1
// (Log to stdout, warnings to stderr); errors and exceptions always go to stderr. Everything is kept in Host.Logs.
using System;

namespace UnityEngine {
	public static partial class Debug {
		static readonly bool verbose = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
		public static bool isDebugBuild { get { return true; } }

		static void Keep(string line) { lock (Host.Logs) Host.Logs.Add(line); }
		public static void Log(object message) { string s = "" + message; Keep(s); if (verbose) Console.Out.WriteLine(s); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { string s = "Warning: " + message; Keep(s); if (verbose) Console.Error.WriteLine(s); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) {
			string s = "Error: " + message;
			Keep(s);
			lock (Host.Errors) Host.Errors.Add("" + message);
			Console.Error.WriteLine(s);
		}
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { LogError(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void DrawLine(Vector3 start, Vector3 end) {}
		public static void DrawLine(Vector3 start, Vector3 end, Color color) {}
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) {}
		public static void DrawRay(Vector3 start, Vector3 dir) {}
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) {}
		public static void Break() {}
	}
}
